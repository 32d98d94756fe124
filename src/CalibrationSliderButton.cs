/*
 * Repeats a delay step on the CalibrationSlider every frame while the pointer is held on this
 * control; the increase flag picks the direction.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CalibrationSliderButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    private bool isDown;
    public bool increase = true;

    private void Update() {
        if (!isDown) return;
        // Pausing cancels the hold, so the delay does not keep changing after unpausing until the
        // button is pressed again.
        if (LevelController.Instance.IsPaused) {
            isDown = false;
            return;
        }

        if (increase) {
            CalibrationSlider.Instance.IncreaseDelay();
        } else {
            CalibrationSlider.Instance.DecreaseDelay();
        }
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {
        isDown = true;
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData) {
        isDown = false;
    }
}
