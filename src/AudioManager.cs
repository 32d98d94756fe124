/*
 * Loads a fixed list of MP3 clips from streaming assets into one AudioSource per name, keeps them
 * in a name-keyed dictionary, and plays, loops, fades, pauses or stops them by name. The first
 * instance to wake survives scene loads and starts the loading coroutine. Any later instance
 * passes its backgroundMusic flag to that survivor and destroys itself. The background track
 * starts once loading finishes, and again whenever a later instance asks for it, unless system
 * sound is muted. Playback calls that index the dictionary directly need their clip to be loaded
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

//AudioManager class (Singleton: there can only be one)
public class AudioManager : MonoBehaviour {
    //Singleton instance
    public static AudioManager Instance;

    //Effects constants
    public static string BACKGROUND_TRACK = "background_track";
    public static string CASH_REGISTER = "cash_register";
    public static string BUTTON_CLICK = "button";
    public static string BOOING = "booing";
    public static string CALIBRATION = "calibration";
    public static string COIN = "coin";
    public static string ERROR = "error";
    public static string MULTIPLIER = "multiplier";
    public static string PURCHASED = "purchased";
    public static string SCRATCH = "scratch";
    public static string SPECIAL_READY = "special_ready";
    public static string SPECIAL = "special";
    public static string STAR_1 = "star1";
    public static string STAR_2 = "star2";
    public static string STAR_3 = "star3";
    public static string STAR_4 = "star4";
    public static string STAR_5 = "star5";
    public static string BIP_1 = "bip1";
    public static string BIP_2 = "bip2";
    public static string BIP_3 = "bip3";
    public static string SWITCH_ON_OFF = "switch";

    /// <summary>
    /// Set only after every clip in audioNames has loaded; until then background music requests are
    /// ignored, and IsPlaying is false for names not yet loaded.
    /// </summary>
    private bool isReady;
    
    //Flag if background music is on or off
    public bool backgroundMusic = true;
    
    //System sound is muted?
    public bool IsSystemSoundMuted {
        // A missing key reads as 0, so sound counts as not muted until the setter stores 1.
        get { return PlayerPrefs.GetInt("system_sounds") == 1; }
        set { PlayerPrefs.SetInt("system_sounds", (value) ? 1 : 0); }
    }

    //Effects names
    private List<string> audioNames = new List<string>();

    //Effects data
    private Dictionary<string, AudioLevel> dicSources = new Dictionary<string, AudioLevel>();


    // Use this for initialization
    private void Awake() {

        // The first instance becomes the persistent one; later instances only forward their
        // settings to it before being destroyed.
        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
            FillAudioNames();
            StartCoroutine(LoadAudioSources());
        } else {
            //Copy variables to old instance
            Instance.backgroundMusic = backgroundMusic;
            // Runs on the new instance but checks the survivor's ready state; because the flag was
            // copied just above, both instances agree on whether music should play.
            PlayBackgroundMusicIfNeeded();
            // While loading is still in progress nothing is stopped here; the survivor checks its
            // copied flag itself when loading ends.
            if (!backgroundMusic && Instance.isReady) {
                Instance.StopAudio(BACKGROUND_TRACK);
            }
            //Destroy self
            Destroy(this.gameObject);
        }
    }

    public void StopBackgroundMusic() {
        // Goes through Instance, so the call reaches the persistent sources even when made on a
        // duplicate.
        Instance.StopAudio(BACKGROUND_TRACK);
    }

    /// <summary>
    /// Defines which clips LoadAudioSources fetches, and in what order; each name must be unique
    /// because it becomes a dictionary key added with Add, which throws on a duplicate.
    /// </summary>
    private void FillAudioNames() {
        audioNames.Add(BACKGROUND_TRACK);
        audioNames.Add(CASH_REGISTER);
        audioNames.Add(BUTTON_CLICK);
        audioNames.Add(BOOING);
        audioNames.Add(COIN);
        audioNames.Add(ERROR);
        audioNames.Add(MULTIPLIER);
        audioNames.Add(PURCHASED);
        audioNames.Add(SCRATCH);
        audioNames.Add(SPECIAL_READY);
        audioNames.Add(SPECIAL);
        audioNames.Add(STAR_1);
        audioNames.Add(STAR_2);
        audioNames.Add(STAR_3);
        audioNames.Add(STAR_4);
        audioNames.Add(STAR_5);
        audioNames.Add(BIP_1);
        audioNames.Add(BIP_2);
        audioNames.Add(BIP_3);
        audioNames.Add(SWITCH_ON_OFF);
    }
    
    /// <summary>
    /// Does nothing while muted or before loading ends; otherwise it starts the looping track only
    /// if it is not already playing, so repeated calls never restart it.
    /// </summary>
    public void PlayBackgroundMusicIfNeeded() {
        if (IsSystemSoundMuted || !Instance.isReady) return;
        if (backgroundMusic && !Instance.IsPlaying(BACKGROUND_TRACK)) {
            Instance.PlayMusic(BACKGROUND_TRACK);
        }
    }

    //Load effect from streamming assets
    private IEnumerator LoadAudioSources() {

        // Clips load one after another: each iteration waits for its request before the next
        // begins, so isReady is set only after the last clip.
        foreach (string audioName in audioNames) {
            string path = string.Empty;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                path = "file://" + System.IO.Path.Combine(Application.streamingAssetsPath, "AudiosSystem/" + audioName + ".mp3");
            } else if (Application.platform == RuntimePlatform.Android) {
                path = System.IO.Path.Combine(Application.streamingAssetsPath, "AudiosSystem/" + audioName + ".mp3");
            } else {
                path = "file://" + Application.streamingAssetsPath + "/AudiosSystem/" + audioName + ".mp3";
            }

            var request = new WWW(path);
            // Yielding the request resumes the coroutine only once the download has finished.
            yield return request;


            // Each name gets its own AudioSource component on this GameObject, so different
            // effects can play at the same time.
            AudioLevel currentSource = new AudioLevel() { source = this.gameObject.AddComponent<AudioSource>() };
            currentSource.name = audioName;
            dicSources.Add(audioName, currentSource);

            // Requests a 2D clip that streams its data instead of decoding it all up front.
            AudioClip loadedAudio = request.GetAudioClip(false, true);

            dicSources[audioName].source.clip = loadedAudio;
        }

        // Reached only after the whole list has loaded.
        OnAudioSourcesLoaded();
    }

    //Called when all effect are loaded
    private void OnAudioSourcesLoaded() {
        //Set loaded to true
        isReady = true;

        //Play background music if needed
        PlayBackgroundMusicIfNeeded();
    }

    //Return if an effect is currently playing
    public bool IsPlaying(string audioName) {
        // Unknown names, and names not loaded yet, report false instead of throwing, which lets
        // StopAudio and FadeOut be called at any time.
        return dicSources.ContainsKey(audioName) && dicSources[audioName].source.isPlaying;
    }

    //Play a music effect on loop
    public void PlayMusic(string audioName) {
        // Requires the clip to be loaded, because the indexer throws KeyNotFoundException for a
        // missing name; music loops until StopAudio or FadeOut clears the flag.
        dicSources[audioName].source.loop = true;
        dicSources[audioName].source.Play();
    }

    //Play an effect unless system sound is muted
    public void PlayEffect(string audioName, bool looping = false) {
        // Mute state is read from PlayerPrefs on each call, so toggling it affects the next effect
        // without a reload.
        if (IsSystemSoundMuted) return;
        ForcePlayEffect(audioName, looping);
    }

    //Play an effect even if system sound is muted
    public void ForcePlayEffect(string audioName, bool looping = false, bool shouldRestartTime = false) {
        // Loop is set on every call, so a source played looping once stops looping the next time
        // it is played with the default argument.
        dicSources[audioName].source.loop = looping;
        dicSources[audioName].source.Play();
        // After Play has started the source, the position is put back to zero so the clip is heard
        // from its beginning.
        if (shouldRestartTime) {
            dicSources[audioName].source.time = 0;
        }
    }

    /// <summary>
    /// Fades the volume from its current value to 0 over one second with a sine ease, then stops
    /// the source and restores volume to 1 so later plays are audible; sources not currently
    /// playing are left alone.
    /// </summary>
    public void FadeOut(string audioName) {
        if (!IsPlaying(audioName)) return;
        var source = dicSources[audioName].source;
        DOTween.To(()=>source.volume, val=> {source.volume = val;}, 0, 1).SetEase(Ease.InOutSine).OnComplete(()=>{
            source.loop = false;
            source.Stop();
            source.volume = 1;
        });
    }

    public void PauseEffect(string audioName) {
        // Pause keeps the playback position; the name must already be loaded.
        dicSources[audioName].source.Pause();
    }

    //Stop an effect
    public void StopAudio(string audioName) {
        // A name that is not loaded or not playing is ignored.
        if (!IsPlaying(audioName)) {
            return;
        }
        dicSources[audioName].source.loop = false;
        dicSources[audioName].source.Stop();
    }
}

//Class to store audioname and audiosource
[System.Serializable]
public class AudioLevel {
    //Source
    public AudioSource source;

    //Name
    public string name;
}
