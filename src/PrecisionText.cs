/*
 * Shows a floating feedback label over a track column for hits, perfect hits, misses and
 * calibration hints, using two TextMeshPro texts and DOTween. The public methods set colors and
 * text. They then call PrepareForShow, through Show when a score is printed, which moves the label
 * to the column and queues the completion. Last comes AnimateHit or AnimateMiss, which pick a
 * height and speed for Animate. Queued completions all run, and are then cleared, when a scale
 * sequence finishes.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class PrecisionText : MonoBehaviour
{
    public TextMeshPro precisionText;
    public TextMeshPro scoreText;

    public Color hitColor = Color.white;
    public Color hitNothingColor = Color.red;
    public Color missColor = Color.yellow;
    public Color perfectColor = Color.blue;

    public Transform container;

    TweenCallback onShowFinishCallback;

    public void ShowPerfectHit(int columnIndex, int score, TweenCallback completion = null)
    {
        // While the special is active, perfect hits use the plain hit color instead of the perfect
        // color.
        var color = SpecialManager.Instance.isSpecialActivated ? hitColor : perfectColor;

        precisionText.color = color;
        scoreText.color = color;

        Show(columnIndex, score, completion);
        AnimateHit();
    }

    public void ShowPerfectHit(int columnIndex, string text, string subtext, TweenCallback completion = null)
    {
        var color = SpecialManager.Instance.isSpecialActivated ? hitColor : perfectColor;

        precisionText.color = color;
        precisionText.text = text;

        scoreText.color = color;
        scoreText.text = subtext;

        PrepareForShow(columnIndex, completion);
        AnimateHit();
    }

    public void ShowHit(int columnIndex, int score, TweenCallback completion = null)
    {
        // A score of zero counts as a hit; only negative scores get hitNothingColor.
        if(score >= 0)
        {
            precisionText.color = hitColor;
            scoreText.color = hitColor;
        }
        else
        {
            precisionText.color = hitNothingColor;
            scoreText.color = hitNothingColor;
        }

        Show(columnIndex, score, completion);
        AnimateHit();
    }

    public void ShowCalibrationFeedback(int column, int sign, TweenCallback completion)
    {
        precisionText.color = hitColor;
        scoreText.color = hitColor;
        scoreText.text = string.Empty;

        string key;
        // A zero sign falls through to the "too late" text.
        if (sign > 0)
        {
            key = "app_calibration_too_early";
        }
        else
        {
            key = "app_calibration_too_late";
        }

        precisionText.text = LanguageManager.GetTranslatedText(key).ToUpper();

        PrepareForShow(column, completion);
        AnimateHit();
    }

    public void ShowMiss(int columnIndex, int score, TweenCallback completion = null)
    {
        precisionText.color = missColor;
        scoreText.color = missColor;

        Show(columnIndex, score, completion);
        AnimateMiss();
    }

    void PrepareForShow(int columnIndex, TweenCallback completion)
    {
        var column = FeedbackManager.Instance.Columns[columnIndex];

        transform.localPosition = column.localPosition;
        // Callbacks are combined with +=, so those from overlapping shows all run when the first
        // running sequence completes.
        onShowFinishCallback += completion;
    }

    void Show(int columnIndex, int score, TweenCallback completion)
    {
        PrepareForShow(columnIndex, completion);
        // Only positive scores get "+ ", so -30 reads "- 30" and 0 reads "- 0".
        scoreText.text = (score > 0 ? "+ " : "- ") + Mathf.Abs(score);
    }

    // ---- ANIMATION METHODS ----

    void AnimateMiss()
    {
        const float posY = -5.52f;
        const float speed = 1F;
        Animate(posY, speed);
    }

    void AnimateHit()
    {
        // Hits float to a height tied to the perfect area's top edge; misses use a fixed low
        // position.
        float posY = PerfectArea.Instance.topOffset + 0.85f;

        const float speed = 1.4F;
        Animate(posY, speed);
    }

    void Animate(float posY, float speed = 1F)
    {
        // Durations are divided by speed: at 1.4, animSpeed is about 0.714 and the 0.3 s fade-in
        // takes about 0.21 s.
        float animSpeed = 1F / speed;

        // Starting from zero scale makes the container pop in from nothing.
        container.localScale = Vector3.zero;
        container.localPosition = Vector3.up * posY;

        // Both fade sequences last 0.9 × animSpeed, the same as the scale sequence, so the texts
        // fade out as the scaling ends.
        Sequence seq_pt = DOTween.Sequence();
        seq_pt.Append(precisionText.DOFade(1F, 0.3F * animSpeed));
        seq_pt.AppendInterval(0.2F * animSpeed);
        seq_pt.Append(precisionText.DOFade(0F, 0.4F * animSpeed));

        Sequence seq_st = DOTween.Sequence();
        seq_st.Append(scoreText.DOFade(1F, 0.3F * animSpeed));
        seq_st.AppendInterval(0.2F * animSpeed);
        seq_st.Append(scoreText.DOFade(0F, 0.4F * animSpeed));


        Sequence seq = DOTween.Sequence();
        seq.Append(container.DOScale(1F, 0.4F * animSpeed).SetEase(Ease.OutBack));
        seq.Append(container.DOScale(0.8F, 0.5F * animSpeed).SetEase(Ease.InCubic));
        // Only the scale sequence reports completion; the fades end at the same time.
        seq.OnComplete(OnShowAnimationFinish);
    }

    void OnShowAnimationFinish()
    {
        if (onShowFinishCallback != null)
        {
            onShowFinishCallback();
        }

        // Clearing after the call keeps a callback from running on a later animation.
        onShowFinishCallback = null;
    }
}
