/*
 * Serializable tile of a level, placed by beat, position and column.
 */
using UnityEngine;

[System.Serializable]
public class TileData {
    public string color;
    public int column;
    public int position;
    public int beat;
    public float time;
    public bool isCoin;

    public void CalculateTime(float bpm) {
        // Beats are 1-based and positions are eighths of a beat. For example, at bpm 120, beat 3
        // and position 4, the time is 0.5 × (2 + 0.5) = 1.25 s.
        this.time = 60 / bpm * ((beat - 1) + position / 8f);
    }
}
