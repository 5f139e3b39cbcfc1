/*
 * One layer of the level editor's grid: its orientation, size in cells, cell scale, optional
 * chunk size, and the tiles painted on it. Tiles record their cell, position, instance, brush,
 * auto-tiled orientation index, variation and type, with free lists of extra values.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileMap : MonoBehaviour
{
    public enum Orientation { Horizontal, Frontal }
    public Orientation tileMapOrientation;

    public int horizontalSize;
    public int verticalSize;
    public float tileScale = 1;
    /// <summary>
    /// Cells per chunk side; 0 keeps every tile straight under the layer.
    /// </summary>
    public int chunkSize;

    public List<Tile> tileList = new List<Tile>();

    [System.Serializable]
    public class Tile
    {
        /// <summary>
        /// A Single tile is unique per prefab on its layer, as the spawn point is.
        /// </summary>
        public enum TileType { Block, Single }

        public int column;
        public int row;
        public Vector3 tilePosition;
        public GameObject brushInstanceName;
        public int tileBrushIndex;
        public int tileBrushOrientationIndex;
        public int tileBrushVariationIndex;
        public TileType tileType;

        public List<int> priderexInt;
        public List<float> priderexFloat;
        public List<string> priderexString;
        public List<bool> priderexBool;
    }
}
