/*
 * Tracks a charge meter for a timed special mode. Increment fills progress up to 1, which plays a
 * ready sound and shows the button. Activate, called from the button or the Jump input, burns the
 * bar for specialDuration and runs OnSpecialStart; the burn's completion calls OnSpecialFinish.
 * Both of these toggle pad highlighting, the shadow, the background and the combo text, then
 * invoke the optional callbacks.
 */
using UnityEngine;
using DG.Tweening;

public class SpecialManager : MonoBehaviour {

  public static SpecialManager Instance;

  public TweenCallback onSpecialStart;
  public TweenCallback onSpecialFinish;

  [HideInInspector]
  public bool isSpecialActivated;

  public float specialDuration = 7;

  public SpecialButton button;
  public SpecialBackground background;
  public SpecialProgress progressBar;

  // PRIVATE
  [HideInInspector]
  float progress;

  int activationCount = 0;

  public int ActivationCount {
    get {
      return activationCount;
    }
  }

  void Awake () {
    Instance = this;
  }

  void Start () {
    LevelController.Instance.onGameOver += OnGameOver;
    progress = 0;
    OnProgressUpdate();
  }

  public void Increment(float amount)
  {
    // Charge does not accumulate while the special is running.
    if (isSpecialActivated) { return; }

    progress += amount;
    OnProgressUpdate();
  }

  void Update () {
    if (progressBar.isCompleted && Input.GetButtonDown("Jump")) {
      Activate();
    }
  }

  void OnProgressUpdate()
  {
    progress = Mathf.Clamp(progress, 0F, 1F);
    var isCompleted = progress >= 1;

    // The ready sound plays only on the transition to full, not on every later increment.
    if (!progressBar.isCompleted && isCompleted) {
      AudioManager.Instance.ForcePlayEffect(AudioManager.SPECIAL_READY, false, false);
    }

    progressBar.isCompleted = isCompleted;
    progressBar.Progress = progress;

    if(progressBar.isCompleted)
    {
        button.Show();
    }
  }

  public void Activate()
  {
    if(isSpecialActivated || LevelController.Instance.IsInputLocked) { return; }
    
    // Burn is given the duration minus 0.1 seconds and calls OnSpecialFinish when it ends.
    progressBar.Burn(specialDuration-0.1F, OnSpecialFinish);
    progress = 0F;

    OnSpecialStart();
  }

  void OnSpecialStart()
  {
    // Counts activations, exposed through ActivationCount.
    activationCount++;
    isSpecialActivated = true;

    PadsManager.Instance.HighlightPads = true;
    SpecialShadow.Instance.Hide();
    background.Show(null);

    button.Hide();

    PerfectComboText.Instance.UpdateMultiplierText();
    PerfectComboText.Instance.UpdateVisibility();

    // callback
    if (onSpecialStart != null) {
      onSpecialStart();
    }
  }

  void OnSpecialFinish()
  {
    isSpecialActivated = false;

    PadsManager.Instance.HighlightPads = false;
    SpecialShadow.Instance.Show();
    background.Hide();

    PerfectComboText.Instance.UpdateMultiplierText();
    PerfectComboText.Instance.UpdateVisibility();
    
    // callback
    if (onSpecialFinish != null) {
      onSpecialFinish();
    }
  }

    void OnDestroy()
    {
        // Checked for null before unsubscribing, since the level controller may already be gone
        // during teardown.
        if(LevelController.Instance != null)
        {
            LevelController.Instance.onGameOver -= OnGameOver;
        }

        // Clear Singleton
        if(Instance == this)
        {
            Instance = null;
        }
    }

    void OnGameOver(bool success)
    {
        AudioManager.Instance.FadeOut(AudioManager.SPECIAL);
    }
}
