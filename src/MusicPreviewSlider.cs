/*
 * Previews the current kit's music as two layered tracks, back and front, on two AudioSources
 * created at Start, with a position slider and a pulsing play/stop button. The controls stay
 * disabled until both clips arrive from the kit's async loaders; whichever finishes last enables
 * them. While playing, Update moves the slider from the back track's time and stops playback when
 * the track ends. Dragging the slider seeks both tracks to the same time, keeping the layers
 * aligned.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class MusicPreviewSlider : MonoBehaviour
{
    public Sprite playSprite;
    public Sprite stopSprite;

    public Button previewButton;
    public Slider slider;

    bool isPlaying;
    float sliderSetValue; // To know if was the slider or the music who changed

    Sequence buttonAnimation;

    AudioSource backSource;
    AudioSource frontSource;

    public bool IsInteractable {
        get {
            return previewButton.interactable;
        }
        set {
            previewButton.interactable = value;
            slider.interactable = value;
        }
    }

    void Start()
    {
        previewButton.image.sprite = playSprite;

        backSource = gameObject.AddComponent<AudioSource>();
        backSource.playOnAwake = false;

        frontSource = gameObject.AddComponent<AudioSource>();
        frontSource.playOnAwake = false;

        IsInteractable = false;

        Kit kit = MainManager.Instance.CurrentKit;
        StartCoroutine(kit.LoadMusicAsync(Kit.MusicLayer.Back, SetBackClip));
        StartCoroutine(kit.LoadMusicAsync(Kit.MusicLayer.Front, SetFrontClip));
    }

    void Update()
    {
        if (!isPlaying)
            return;

        var backTime = backSource.time;
        // Normalized to 0–1; for example, 15 s into a 60 s clip gives 0.25.
        backTime = backTime / backSource.clip.length;

        sliderSetValue = backTime;

        slider.value = backTime;

        // Playback that reaches the end resets the button and slider through Stop.
        if (!backSource.isPlaying)
        {
            Stop();
        }
    }

    public void TogglePlay()
    {
        if (isPlaying)
            Stop();
        else
            Play();
    }

    public void OnSliderDrag()
    {
        // Ignores changes equal to the value Update just wrote, so only user drags seek.
        if (Mathf.Approximately(slider.value, sliderSetValue))
            return;
        
        var clampTime = Mathf.Clamp(slider.value, 0, 1);
        // Maps the slider fraction to seconds; 0.5 on a 60 s clip seeks both sources to 30 s.
        var time = Mathf.Lerp(0, backSource.clip.length, clampTime);

        backSource.time = time;
        frontSource.time = time;
    }

    public void Play()
    {
        isPlaying = true;

        var image = previewButton.image;
        var trans = Color.white;
        trans.a = 0.4f;

        image.sprite = stopSprite;

        // Loops forever: fade to 40% alpha over 0.4 s, back over 0.4 s, then a 0.3 s pause, a 1.1
        // s cycle.
        var seq = DOTween.Sequence();
        seq.Append(image.DOColor(trans, 0.4f).SetEase(Ease.InOutCubic));
        seq.Append(image.DOColor(Color.white, 0.4f).SetEase(Ease.InOutCubic));
        seq.AppendInterval(0.3f);
        seq.SetLoops(-1);

        buttonAnimation = seq;

        backSource.Play();
        frontSource.Play();
    }

    public void Stop()
    {
        isPlaying = false;

        // The tween is killed before the colour is reset, because a running sequence would keep
        // overwriting it.
        if (buttonAnimation != null)
        {
            buttonAnimation.Kill();
            buttonAnimation = null;
        }

        previewButton.image.color = Color.white;
        previewButton.image.sprite = playSprite;
        slider.value = 0;

        backSource.Stop();
        frontSource.Stop();
    }

    public void SetBackClip(AudioClip clip)
    {
        backSource.clip = clip;

        CheckAudioClipsLoad();
    }

    public void SetFrontClip(AudioClip clip)
    {
        frontSource.clip = clip;

        CheckAudioClipsLoad();
    }

    void CheckAudioClipsLoad()
    {
        // Whichever callback arrives second finds both clips set and enables the controls.
        if (frontSource.clip != null && backSource.clip != null)
            OnAudioClipsLoad();
    }

    void OnAudioClipsLoad()
    {
        IsInteractable = true;
    }
}
