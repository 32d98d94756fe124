/*
 * Spawns, expires and grades the pads of a level. Load takes the tile list. Each unlocked frame,
 * Update spawns pads for tiles due within SPAWN_AHEAD seconds and retires pads more than
 * HIT_WINDOW past their time as misses. OnPressColumn grades the nearest pad in the pressed column
 * by its distance from perfect time. The resulting score and counts feed LevelController's game
 * over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PadsManager : MonoBehaviour
{
	public const float PERFECT_WINDOW = 0.08f; // Seconds around the perfect time graded perfect
	public const float HIT_WINDOW = 0.2f; // Seconds around the perfect time within which a press hits
	public const float SPAWN_AHEAD = 2f; // Seconds a pad appears before its perfect time
	public const int PERFECT_POINTS = 10;
	public const int HIT_POINTS = 5;
	public const int HIT_NOTHING_POINTS = -5;
	public const float SPECIAL_PER_PERFECT = 0.1f;

	public static PadsManager Instance;

	public float referencePadSize = 1.5f;
	public float padScale = 1f;
	public float padSpeed = 5f;
	public TrackColumn[] columns;
	public PrecisionText precisionText;

	public Action<Pad> onPadStart;
	public Action<Pad> onPadFinish;

	List<TileData> tiles = new List<TileData>();
	List<Pad> pads = new List<Pad>();
	int nextTile;
	int gradedCount;
	bool highlightPads;

	public int Score { get; private set; }
	public int PerfectCount { get; private set; }
	public int HitCount { get; private set; }
	public int MissCount { get; private set; }
	public int CoinCount { get; private set; }

	public bool HighlightPads {
		get { return highlightPads; }
		set {
			highlightPads = value;
			pads.ForEach(x => x.highlighted = value);
		}
	}

	public bool AllPadsDone {
		// Only true once tiles were loaded, all of them spawned and every pad finished; it stays
		// false for an empty tile list.
		get { return tiles.Count > 0 && nextTile >= tiles.Count && pads.Count == 0; }
	}

	public float PerfectRatio {
		// Coin tiles are not graded. For example, 20 tiles with 4 coins and 8 perfects give 8/16 =
		// 0.5, and no graded tiles give 0.
		get { return gradedCount > 0 ? PerfectCount / (float)gradedCount : 0; }
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this) {
			Instance = null;
		}
	}

	public void Load(LevelData data)
	{
		tiles = data.tiles;
		gradedCount = tiles.Count(x => !x.isCoin);
	}

	void Update()
	{
		var level = LevelController.Instance;
		if (level.IsInputLocked) {
			return;
		}

		// Tiles are taken in list order, so they must be sorted by time, because a later tile
		// stops the loop. With delay 0 at LevelTime 10, a tile at 11.9 spawns and one at 12.1
		// waits.
		while (nextTile < tiles.Count && tiles[nextTile].time + level.MusicDelay - level.LevelTime <= SPAWN_AHEAD) {
			SpawnPad(tiles[nextTile++]);
		}

		// ToList copies the late pads first, since FinishPad removes them from pads during the
		// loop.
		foreach (var pad in pads.Where(x => x.TimeToPerfect < -HIT_WINDOW).ToList()) {
			if (!pad.tile.isCoin && !level.IsCalibrating) {
				MissCount++;
				precisionText.ShowMiss(pad.tile.column, 0);
			}
			FinishPad(pad);
		}
	}

	void SpawnPad(TileData tile)
	{
		var pad = new GameObject("Pad").AddComponent<Pad>();
		pad.tile = tile;
		pad.highlighted = highlightPads;
		pad.transform.SetParent(columns[tile.column].transform);
		pads.Add(pad);

		if (onPadStart != null) {
			onPadStart(pad);
		}
	}

	void FinishPad(Pad pad)
	{
		pads.Remove(pad);
		if (onPadFinish != null) {
			onPadFinish(pad);
		}
		Destroy(pad.gameObject);
	}

	int Points(int points)
	{
		// Points double while the special is active, so a perfect then gives 20.
		return SpecialManager.Instance.isSpecialActivated ? points * 2 : points;
	}

	public void OnPressColumn(int column)
	{
		var pad = pads.Where(x => x.tile.column == column).OrderBy(x => Mathf.Abs(x.TimeToPerfect)).FirstOrDefault();

		// A press with no pad within HIT_WINDOW subtracts 5 points, except while calibrating.
		if (pad == null || Mathf.Abs(pad.TimeToPerfect) > HIT_WINDOW) {
			if (!LevelController.Instance.IsCalibrating) {
				Score += HIT_NOTHING_POINTS;
				precisionText.ShowHit(column, HIT_NOTHING_POINTS);
			}
			return;
		}

		pad.Press();

		if (pad.tile.isCoin) {
			CoinCount++;
			CoinsController.Instance.AddCoins(1);
			AudioManager.Instance.PlayEffect(AudioManager.COIN);
		} else if (LevelController.Instance.IsCalibrating) {
			precisionText.ShowCalibrationFeedback(column, pad.TimeToPerfect > 0 ? 1 : -1, null);
		} else if (Mathf.Abs(pad.TimeToPerfect) <= PERFECT_WINDOW) {
			int points = Points(PERFECT_POINTS);
			Score += points;
			PerfectCount++;
			precisionText.ShowPerfectHit(column, points);
			SpecialManager.Instance.Increment(SPECIAL_PER_PERFECT);
		} else {
			int points = Points(HIT_POINTS);
			Score += points;
			HitCount++;
			precisionText.ShowHit(column, points);
		}

		FinishPad(pad);
	}
}
