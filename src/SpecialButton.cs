/*
 * Slides the special-ability button in or out with a 0.6 second eased tween, and keeps it hidden
 * while the level is calibrating.
 */
using UnityEngine;
using DG.Tweening;

public class SpecialButton : MonoBehaviour
{
    void Start()
    {
        // Hide button when in calibration mode
        if(LevelController.Instance.IsCalibrating)
        {
            gameObject.SetActive(false);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);

        RectTransform rt = transform as RectTransform;
        rt.DOAnchorPosY(166, 0.6F).SetEase(Ease.OutCubic);
    }

    public void Hide()
    {
        RectTransform rt = transform as RectTransform;
        rt.DOAnchorPosY(-160, 0.6F)
        .SetEase(Ease.OutCubic).OnComplete(()=>
        {
            // Deactivation waits for the slide-out to finish so the motion stays visible.
            gameObject.SetActive(false);
        });
    }
}
