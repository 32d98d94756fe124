/*
 * Shows one sprite from a sequence on the attached Image, picked by an integer progress value;
 * setting Progress or editing the component in the Inspector refreshes it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageProgress : MonoBehaviour {

    [SerializeField]
    [Range(0, 5)]
    int progress;

    public int Progress {
        get {
            return progress;
        }
        set {
            this.progress = value;
            UpdateImage();
        }
    }

    public Sprite[] sequence = new Sprite[0];

    void UpdateImage() {
        if (sequence.Length == 0) return;
        // Out-of-range values show the nearest end sprite.
        int index = Mathf.Clamp(progress, 0, sequence.Length - 1);
        Image image = GetComponent<Image>();
        image.sprite = sequence[index];
    }

    void OnValidate() {
        UpdateImage();
    }
}
