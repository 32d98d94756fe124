/*
 * Serializable wrapper holding a level's list of tiles.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelData
{
    public List<TileData> tiles;
}
