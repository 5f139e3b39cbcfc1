/*
 * The level editor's brushes, each a list of orientations holding the prefabs painted for that
 * auto-tile index, with the brush and tile type in use.
 */
using System.Collections.Generic;
using UnityEngine;

public class BrushManager : MonoBehaviour
{
    [System.Serializable]
    public class Brush
    {
        public List<TileOrientation> brushOrientationIndexList = new List<TileOrientation>();
    }

    public List<Brush> brushList = new List<Brush>();
    public int activeBrush;
    public TileMap.Tile.TileType activeTileType;
}
