/*
 * Draws a special meter by sliding a foreground bar sideways, its x position lerped from progress
 * every frame. Setting Progress tweens toward the clamped value over 0.4 s. Burn drains progress
 * linearly over a given time while particles and a sound play, then calls its completion. Pause
 * and resume events from LevelController pause and restart a running burn, and OnDestroy removes
 * those handlers. Because of ExecuteInEditMode, Update also runs in the editor.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SpecialProgress : MonoBehaviour
{
    public static SpecialProgress Instance;

    public RectTransform foreground;
    public ParticleSystem particles;
    public bool isCompleted;

    [SerializeField, Range(0, 1)]
    float progress;

    public float Progress
    {
        get { return progress; }
        set
        {
            // The value is not set at once; the getter returns the value as it animates.
            SetProgressAnimated(value);
        }
    }

    float burnSpeed;
    float canvasWidth;
    Action burnCompletion;
    bool isBurning;
    bool isBurningPaused;
    const string tweenID = "SpecialProgress";

    [SerializeField]
    float hiddenOffset = 16f;

    [SerializeField]
    float filledOffset = 20f;

    void Start()
    {
        progress = 0;
        AdjustBarSize();

        if(LevelController.Instance != null)
        {
            LevelController.Instance.onPause += OnGamePause;
            LevelController.Instance.onResume += OnGameResume;

            // Hide special while calibrating
            if(LevelController.Instance.IsCalibrating)
            {
                // The meter is hidden while calibrating.
                gameObject.SetActive(false);
            }
        }
    }

    void OnGamePause()
    {
        // Pause and resume only matter while a burn is running.
        if(!isBurning) { return; }

        isBurningPaused = true;
        particles.Pause();

        AudioManager.Instance.PauseEffect(AudioManager.SPECIAL);
    }

    void OnGameResume()
    {
        if(!isBurning) { return; }

        isBurningPaused = false;
        particles.Play();

        AudioManager.Instance.ForcePlayEffect(AudioManager.SPECIAL, false, false);
    }

    void Update()
    {
        UpdateProgress();
        UpdateBurn();
    }

    void UpdateBurn()
    {
        if(!isBurning || isBurningPaused || LevelController.Instance.IsPaused) { return; }

        // This writes the field and the local at once; a 5 s burn gives burnSpeed 0.2, so a full
        // bar empties after 5 s.
        float progress = this.progress -= burnSpeed * Time.deltaTime;

        // When the bar goes below zero, it is set to 0 and particles stop. The completion runs,
        // and only then is the burn state cleared.
        if(progress < 0)
        {
            this.progress = 0;
            particles.Stop();

            if(burnCompletion != null)
            {
                burnCompletion();
            }

            isBurning = false;
            burnCompletion = null;
            return;
        }
        
        this.progress = progress;
    }

    public void Burn(float duration, Action onComplete)
    {
        AudioManager.Instance.ForcePlayEffect(AudioManager.SPECIAL, false, true);
        particles.Play();
        // Completing the fill tween snaps progress to its target before draining, so the tween
        // cannot fight the burn.
        DOTween.Kill(tweenID, true);

        isCompleted = false;
        // A zero duration gives an infinite speed, which empties the bar on the first frame.
        burnSpeed = 1F / duration;
        burnCompletion = onComplete;
        isBurning = true;
    }

    void SetProgressAnimated(float progress)
    {
        float target = Mathf.Clamp(progress, 0F, 1F);

        // Killing without completing lets the new tween start from wherever the current value is.
        DOTween.Kill(tweenID);
        DOTween.To(
            () => this.progress,
            (val) => this.progress = val,
            target,
            0.4F).SetEase(Ease.OutCubic).SetId(tweenID);
    }

    void UpdateProgress()
    {
        if(foreground == null) { return; }

        Vector2 pos = foreground.anchoredPosition;
        // Until isCompleted is set, a full bar overshoots the canvas width. With width 750,
        // filledOffset 20 and hiddenOffset 16, progress 0 gives x −16 and progress 1 gives x 770.
        float offset = canvasWidth + (isCompleted ? 0F : filledOffset);
        pos.x = Mathf.Lerp(-hiddenOffset, offset, progress);
        foreground.anchoredPosition = pos;
    }

    void AdjustBarSize()
    {
        Canvas canvas = GetComponentInParent<Canvas>();
        RectTransform rt = canvas.GetComponent<RectTransform>();
        Vector2 size = foreground.sizeDelta;
        // The bar is at least 750 wide even on narrower canvases.
        size.x = Mathf.Max(750, rt.sizeDelta.x);
        foreground.sizeDelta = size;
        canvasWidth = rt.sizeDelta.x;
    }

    void OnDestroy()
    {
        if(LevelController.Instance == null) { return; }
        LevelController.Instance.onPause -= OnGamePause;
        LevelController.Instance.onResume -= OnGameResume;
    }
}
