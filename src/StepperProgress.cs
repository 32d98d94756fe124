/*
 * Shows a stepped progress bar made of two horizontally filled Images. The foreground fills from
 * the left and the background from the right, so together they cover the bar. The meeting point is
 * enabledCount / total, mapped between pixel margins of this RectTransform. Update detects changes
 * to enabledCount and tweens them in play mode, while Inspector edits and edit mode set the fills
 * directly.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class StepperProgress : MonoBehaviour {
    public Image background;
    public Image foreground;
    public int leftMargin;
    public int rightMargin;
    [Range(0, 10)]
    public int enabledCount = 1;
    public int total = 5;
    private TweenerCore<float, float, FloatOptions> animation;
    
    /// <summary>
    /// Starts at -1 so that the first Update sees a change for any count in the Inspector range.
    /// </summary>
    private int _oldEnabledCount = -1;
    private float progress {
        get {
            // E.g. 2 of 5 gives 0.4.
            return (float) enabledCount / total;
        }
    }

    void Start() {
        ConfigureImages();
        UpdateProgress(false);
    }

    private void ConfigureImages() {
        ConfigureImage(foreground, true);
        ConfigureImage(background, false);
    }

    private void ConfigureImage(Image image, bool startFromleft) {
        if (image == null){
            return;
        }

        image.type = Image.Type.Filled;
        image.fillMethod = Image.FillMethod.Horizontal;
        image.fillOrigin = startFromleft ? (int) Image.OriginHorizontal.Left : (int) Image.OriginHorizontal.Right;
    }

    void OnValidate() {
        ConfigureImages();
        UpdateProgress(false);
    }

    void Update() {
        if (enabledCount != _oldEnabledCount) {
            _oldEnabledCount = enabledCount;
            UpdateProgress(true);
        }
    }

    void UpdateProgress(bool animated = true) {
        if (background == null || foreground == null){
            return;
        }
        // Kills any running tween so that two tweens do not both drive the fill amounts.
        if (animation != null) {
            animation.Kill();
            animation = null;
        }

        RectTransform rt = GetComponent<RectTransform>();
        float maxWidth = rt.rect.width;
        // E.g. width 200 with margins 10 and 20 maps to the range 0.05-0.9, and progress 0.4 gives
        // 0.05 + 0.4 × 0.85 = 0.39; Lerp clamps counts above total to the right margin.
        float initialMarginNormalized = leftMargin / maxWidth;
        float finalMarginNormalized = 1f - (rightMargin / maxWidth);
        float normalizedProgress = Mathf.Lerp(initialMarginNormalized, finalMarginNormalized, progress);

        if (Application.isPlaying && animated) {
            AnimateProgress(normalizedProgress);
        } else {
            foreground.fillAmount = normalizedProgress;
            // The background takes the complement, so both images end at the same point.
            background.fillAmount = 1f - normalizedProgress;
        }
    }

    void AnimateProgress(float progress) {
        // Starts from the current foreground fill, so an interrupted tween continues from where it
        // stopped.
        animation = DOTween.To(
            () => foreground.fillAmount,
            val => {
                foreground.fillAmount = val;
                background.fillAmount = 1f - val;
            },
            progress,
            0.3f
        ).SetEase(Ease.OutCubic);
        animation.Play();
    }


}
