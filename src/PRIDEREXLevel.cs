/*
 * The JSON shape of a saved level: its metadata, and each layer with its tiles, under the field
 * names that LevelEditor's SerializeLevelPRIDEREX writes and DeserializeLevelPRIDEREX reads.
 */
using System.Collections.Generic;

/// <summary>
/// Each field name, spellings such as tileBrushIndexSerilized included, is the key a saved level
/// uses, so renaming one leaves that value unread in files already written.
/// </summary>
public class PRIDEREXLevel
{
    public string levelNameSerialized;
    public string levelDescriptionSerialized;
    public string levelScreenshotSerialized;
    public string levelDateSerialized;
    public string levelVersionSerialized;
    public string levelMetadataSerialized;
    public string levelTagSerialized;
    public string levelChangenoteSerialized;
    public string levelAuthorSerialized;
    public string levelItemIDSerialized;

    /// <summary>
    /// One entry per editor layer; a new instance starts with an empty list rather than null.
    /// </summary>
    public List<TileMapSerialized> tileMapsListSerialize = new List<TileMapSerialized>();

    public class TileMapSerialized
    {
        public string tileMapNameSerialized;
        /// <summary>
        /// Orientation is held as text rather than as TileMap.Orientation, and position as three
        /// floats rather than a Vector3.
        /// </summary>
        public string tileMapOrientationSerialized;
        public float tileMapPositionX;
        public float tileMapPositionY;
        public float tileMapPositionZ;
        public int horizontalSizeSerialized;
        public int verticalSizeSerialized;
        public float tileScaleSerialized;
        public List<TileSerialized> tileList = new List<TileSerialized>();
    }

    public class TileSerialized
    {
        public string tileTypeSerialized;
        /// <summary>
        /// TileMap.Tile holds the placed GameObject in this slot; the serialized tile keeps only a
        /// string.
        /// </summary>
        public string brushInstanceName;
        public int column;
        public int row;
        public float tilePositionX;
        public float tilePositionY;
        public float tilePositionZ;
        public int tileBrushIndexSerilized;
        public int tileBrushOrientationIndexSerialized;
        public int tileBrushVariationIndexSerialized;
        /// <summary>
        /// The four extra-value lists start empty and match TileMap.Tile's priderexInt,
        /// priderexFloat, priderexString and priderexBool by type.
        /// </summary>
        public List<int> priderexIntSerialized = new List<int>();
        public List<float> priderexFloatSerialized = new List<float>();
        public List<string> priderexStringSerialized = new List<string>();
        public List<bool> priderexBoolSerialized = new List<bool>();
    }
}
