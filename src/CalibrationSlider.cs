/*
 * Holds the audio delay the player calibrates and shows it on a slider and a millisecond label.
 * Every change is saved in PlayerPrefs and makes LevelController recalculate music timing. While
 * pads are active it listens to their presses and moves a second suggestion slider to the average
 * offset of the last five presses. Start needs the PadsManager and LevelController instances to
 * exist already.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CalibrationSlider : MonoBehaviour {
    public static CalibrationSlider Instance;
    public Slider slider;
    public Slider sugestionSlider;
    public TextMeshProUGUI delayLabel;
    [Range(0, 0.4f)]
    public float delay;
    public float minDelay;
    public float maxDelay = 0.4f;
    public float increaseAmount = 0.01f;
    public float editorDefault;
    public float androidDefault = 0.285f;
    public float iOSDefault = 0.285f;
    /// <summary>
    /// Rolling window of at most five recent offsets, oldest first.
    /// </summary>
    private List<float> lastDelays = new List<float>();

    public float DefaultDeviceDelay {
        get { 
            return androidDefault;
        }
    }

    void Awake() {
        Instance = this;
    }

    // Use this for initialization
    void Start() {
        PadsManager.Instance.onPadStart += OnPadStart;
        PadsManager.Instance.onPadFinish += OnPadFinish;

        float initialDelay;
        if (PlayerPrefs.HasKey("calibration")) {
            initialDelay = PlayerPrefs.GetFloat("calibration");
        } else {
            initialDelay = DefaultDeviceDelay;
        }

        sugestionSlider.value = CalculateSliderValue(initialDelay);
        SetDelay(initialDelay);
    }

    private void OnPadStart(Pad pad) {
        pad.onPress += OnPressPad;
    }

    private void OnPadFinish(Pad pad) {
        pad.onPress -= OnPressPad;
    }

    private float CalculateSliderValue(float delay) {
        // Maps a delay onto 0..1 across the allowed range; with minDelay 0 and maxDelay 0.4, a
        // delay of 0.1 gives 0.25, and values outside the range clamp to 0 or 1.
        float value = (delay - minDelay) / (maxDelay - minDelay);
        return Mathf.Clamp01(value);
    }

    private void OnPressPad(Pad pad) {
        float deltaTime = delay - pad.TimeToPerfect;
        // Dropping the oldest entry before adding keeps the window at five, so the suggestion
        // follows recent presses.
        if (lastDelays.Count >= 5) {
            lastDelays.RemoveAt(0);
        }
        lastDelays.Add(deltaTime);

        float average = lastDelays.Average();
        sugestionSlider.value = CalculateSliderValue(average);
    }

    public void RestoreDelayToDefault() {
        SetDelay(DefaultDeviceDelay);
    }

    /// <summary>
    /// UpdateSlider clamps the field before it is saved, so the stored value lies between minDelay
    /// and maxDelay.
    /// </summary>
    public void SetDelay(float delay) {
        this.delay = delay;
        UpdateSlider();
        PlayerPrefs.SetFloat("calibration", this.delay);
        LevelController.Instance.RecalculateMusicDelay();
    }

    public void IncreaseDelay() {
        // Scaled by frame time, so holding the button changes the delay by increaseAmount per
        // second: 0.01 seconds, shown as 10 ms.
        SetDelay(delay + increaseAmount * Time.deltaTime);
    }

    public void DecreaseDelay() {
        SetDelay(delay - increaseAmount * Time.deltaTime);
    }

    private void UpdateSlider() {
        delay = Mathf.Clamp(delay, minDelay, maxDelay);
        slider.value = CalculateSliderValue(delay);

        if (delayLabel != null) {
            // Whole milliseconds, rounded down: 0.25 shows as 250ms.
            delayLabel.text = Mathf.FloorToInt(delay * 1000) + "ms";
        }
    }

    void OnDestroy() {
        Instance = null;
    }
}
