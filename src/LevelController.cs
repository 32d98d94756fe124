/*
 * Runs one play of a kit. Start picks the kit, hands its speed and level data to PadsManager,
 * loads both music layers and plays them together; only then does isPlaying let Update advance
 * LevelTime. Update ends the level once PadsManager reports all pads done. GameOver records bests,
 * analytics and, when logged in, a score upload, then calls onGameOver. Pause and Resume stop and
 * restart both sources.
 */
using System;
using System.Collections;
using UnityEngine;

public class LevelController : MonoBehaviour
{
	public static LevelController Instance;

	public bool IsCalibrating;
	public string builtInKit; // When set, the level plays this kit from StreamingAssets (Calibration, Tutorial)
	public AudioSource backSource;
	public AudioSource frontSource;

	public Action<bool> onGameOver;
	public Action onPause;
	public Action onResume;

	Kit kit;
	bool isPlaying;

	public bool IsPaused { get; private set; }
	public bool IsGameOver { get; private set; }
	public float MusicDelay { get; private set; }
	public float LevelTime { get; private set; }

	public bool IsInputLocked {
		// Input is locked before the music starts, while paused and after game over; PadsManager
		// neither spawns nor grades then.
		get { return IsPaused || IsGameOver || !isPlaying; }
	}

	void Awake()
	{
		Instance = this;
		RecalculateMusicDelay();
	}

	IEnumerator Start()
	{
		kit = string.IsNullOrEmpty(builtInKit) ? MainManager.Instance.CurrentKit : Kit.LoadFromStreamingAssets(builtInKit);
		PadsManager.Instance.padSpeed = kit.Speed;

		if (IsCalibrating) {
			Analytics.GameCalibrate();
		} else {
			MainManager.Instance.KitStartCount++;
			Analytics.KitStart(kit);
		}

		PadsManager.Instance.Load(kit.LoadLevelData(!IsCalibrating));

		yield return kit.LoadMusicAsync(Kit.MusicLayer.Back, clip => { backSource.clip = clip; });
		yield return kit.LoadMusicAsync(Kit.MusicLayer.Front, clip => { frontSource.clip = clip; });

		backSource.Play();
		frontSource.Play();
		isPlaying = true;
	}

	void Update()
	{
		if (!isPlaying || IsPaused || IsGameOver) {
			return;
		}

		// LevelTime counts only unpaused play, so pad timing follows the paused music rather than
		// wall time.
		LevelTime += Time.deltaTime;

		if (PadsManager.Instance.AllPadsDone) {
			GameOver();
		}
	}

	public void Pause()
	{
		if (IsPaused || IsGameOver) {
			return;
		}
		IsPaused = true;
		backSource.Pause();
		frontSource.Pause();

		if (onPause != null) {
			onPause();
		}
	}

	public void Resume()
	{
		if (!IsPaused) {
			return;
		}
		IsPaused = false;
		backSource.Play();
		frontSource.Play();

		if (onResume != null) {
			onResume();
		}
	}

	public void RecalculateMusicDelay()
	{
		// The saved calibration offset, 0 when none is stored, shifts every tile's perfect time in
		// Pad and PadsManager.
		MusicDelay = PlayerPrefs.GetFloat("calibration");
	}

	void GameOver()
	{
		IsGameOver = true;
		var pads = PadsManager.Instance;
		float ratio = pads.PerfectRatio;

		if (!IsCalibrating) {
			if (pads.Score > kit.HighestScore) {
				kit.HighestScore = pads.Score;
			}
			if (ratio > kit.BestPerfectRatio) {
				kit.BestPerfectRatio = ratio;
			}

			// Stars scale the perfect ratio onto 0 to 5: a ratio of 0.6 gives 3 stars and 1 gives
			// 5.
			int stars = Mathf.RoundToInt(Mathf.Lerp(0, 5, ratio));
			Analytics.KitEnd(kit, true, stars, pads.CoinCount, pads.PerfectCount + pads.HitCount, false, SpecialManager.Instance.ActivationCount);

			if (LoginManager.Instance.IsLoggedIn) {
				StartCoroutine(API.SendScore(kit.Id, pads.Score, ratio));
			}
		}

		if (onGameOver != null) {
			onGameOver(true);
		}
	}

	void OnDestroy()
	{
		// Leaving the level before game over counts as a cancel, except while calibrating.
		if (kit != null && !IsGameOver && !IsCalibrating) {
			Analytics.KitCancel(kit);
		}
		if (Instance == this) {
			Instance = null;
		}
	}
}
