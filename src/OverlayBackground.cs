/*
 * Fades a black Image in to the configured opacity and back out to transparent, keeping it
 * disabled while hidden.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class OverlayBackground : MonoBehaviour
{
    Image image;
    [Range(0, 1)]
    public float opacity = 0.7f;

    void Awake()
    {
        image = GetComponent<Image>();
        image.color = new Color(0, 0, 0, 0);
        image.enabled = false;
    }

    public void Show()
    {
        image.enabled = true;

        image.DOColor(new Color(0, 0, 0, opacity), 0.5f).SetEase(Ease.OutCirc);
    }
    public void Hide()
    {
        // The image is disabled only once the fade-out completes, so it stays visible during the
        // tween.
        image.DOColor(new Color(0, 0, 0, 0), 0.4f).SetEase(Ease.InCirc).OnComplete(() => {
            image.enabled = false;
        });
    }
}
