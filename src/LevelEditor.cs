/*
 * Lets the player paint and erase tiles on a set of TileMap layers, and saves and loads those
 * layers as level files. Each frame, Update turns the mouse position into a grid cell on the
 * active layer. In Paint mode the left button calls PaintTile and the right button calls
 * EraseTile. Both then re-run AutoTile on the 3x3 block around the cell; it recomputes each
 * neighbour's 8-bit mask in ChangeTileEightBit and swaps its GameObject through UpdateTile.
 * SerializeLevelPRIDEREX and DeserializeLevelPRIDEREX turn every layer in tileMapsList into JSON
 * and back, and Save, OnLoadLevel and the LoadGetPath helpers keep that text as level.json under
 * streaming assets folders. The level metadata fields are shared state: the save dialog fills
 * them, serialization writes them out, loading overwrites them, and play test or exit store a
 * PlayTest snapshot that OnSceneLoaded reloads.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class LevelEditor : MonoBehaviour
{

	/// <summary>
	/// World point under the mouse, recomputed every Update from Camera.main and read by the paint
	/// and erase branches.
	/// </summary>
	public Vector3 levelEditorMousePosition;

	/// <summary>
	/// Layer that painting, erasing, auto-tiling and the cell maths work on; the Set...Brush and
	/// Set...Layer methods switch it between tileMapsList[0] and tileMapsList[1].
	/// </summary>
	public TileMap activeTileMap;
	public BrushManager brushManager;

	//Grid parameters
	public float offsetX;
	/// <summary>
	/// World position of activeTileMap, copied again every Update so that cell maths stays correct
	/// if the layer moves; a cell's index is measured from this origin.
	/// </summary>
	public float offsetZ;
	public float offsetY;

	//Level manipulation items
	private PRIDEREXLevel levelInstance;

	//Save/Load game objects
	public GameObject dialogSave;
	public GameObject dialogLoad;
	public GameObject LoadLevelsContent;
	public GameObject LoadLevelsContentGroup;

    //Help
    public GameObject levelEditorHelp;

	/// <summary>
	/// Destroyed when a level is loaded from the load dialog.
	/// </summary>
	private GameObject spawnPointSprite;

	//TEXT
	private Text ColumnNumberText;
	private Text RowNumberText;

	/// <summary>
	/// Folder names under userlevels, filled in Start and refreshed each time the load dialog is
	/// populated.
	/// </summary>
	private string[] LevelsList;

	/// <summary>
	/// Name shown in levelNameText each frame; while it is empty the publish button stays hidden.
	/// </summary>
	public string currentLevelName;

	public InputField levelSaveNameField;
	public InputField levelSaveDescritpionField;
	public InputField levelSaveMetadataField;
	public Dropdown levelSaveTagField;
	public InputField levelSaveChangenoteField;
	public Text levelSaveAuthorField;
	public Text levelNameText;
	public Text levelSaveItemIDField;

	//Mouse cursor
	public CursorMode cursorMode = CursorMode.Auto;
	public Vector2 hotSpot = Vector2.zero;
	public int cursorId;

	public Texture2D cursorDrawTile;
	public Texture2D cursorDefault;
	public Texture2D cursorEraseTile;
	public Texture2D cursorDrawRectTile;

	public GameObject mainCam;
	public GameObject shotCam;
	public GameObject mainCanvas;

	public string levelNameToLoad;

	public Text editorModeText;

	/// <summary>
	/// Only Paint lets mouse buttons change tiles; the dialogs switch to Idle while open and back
	/// to Paint when closed.
	/// </summary>
	public enum EditorModeState { Paint, Idle, Erase };
	public EditorModeState editorModeState;

	//Steam
	public GameObject publishButton;

	public GameObject messageBoxPanel;
	public Text messageBoxText;

	public string levelName;
	public string levelDescription;
	public string levelScreenshot;
	public string levelDate;
	public string levelVersion;
	public string levelMetadata;
	public string levelTag;
	public string levelChangenote;
	public string levelAuthor;
	public string levelItemID;

	/// <summary>
	/// Every layer that is saved and offset; index 0 and index 1 are the two layers the brush
	/// setters select.
	/// </summary>
	public List<TileMap> tileMapsList;

	public LevelPublishInfo levelPublishInfo;

    /// <summary>
    /// Lookup from neighbour mask values to compact indices, built in Start and read through
    /// RemoveRedundancy.
    /// </summary>
    Dictionary<int, int> dictionary;

    /// <summary>
    /// Snapshot of the level's title, description, tag, metadata, changenote and item ID, filled by
    /// PrepareLevelPublishInfo.
    /// </summary>
    public class LevelPublishInfo
    {
        public string title;
        public string description;
        public string tag;
        public string metadata;
        public string changenote;
        public string itemID;
    }

    // Use this for initialization
    void Start()
	{
        // The index table is built before anything else so RemoveRedundancy can be called as soon
        // as the component starts.
        CreateIndexDictionary();
        

		brushManager = GetComponent<BrushManager>();

		offsetX = activeTileMap.gameObject.transform.position.x;
		offsetZ = activeTileMap.gameObject.transform.position.z;
		offsetY = activeTileMap.gameObject.transform.position.y;

		levelInstance = new PRIDEREXLevel();

		// The text objects and the user level list exist only in the editor scene, so other scenes
		// skip the lookups.
		if (SceneManager.GetActiveScene().name == "level_editor")
		{
			ColumnNumberText = GameObject.Find("TextColumnNumber").GetComponent<Text>();
			RowNumberText = GameObject.Find("TextRowNumber").GetComponent<Text>();

			//Locate possible profiles from user directory
			LevelsList = GetLevels(Application.streamingAssetsPath + "/userlevels/");

		}
	}

	void Update()
	{
		offsetX = activeTileMap.gameObject.transform.position.x;
		offsetZ = activeTileMap.gameObject.transform.position.z;
		offsetY = activeTileMap.gameObject.transform.position.y;

		//Mouse/Touch position on Screen
		levelEditorMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

		if (Input.GetMouseButton(0))
		{
			if (editorModeState == EditorModeState.Paint)
			{
				if (activeTileMap.tileMapOrientation == TileMap.Orientation.Horizontal)
				{
					float paintX = levelEditorMousePosition.x;
					float paintZ = levelEditorMousePosition.z;

					// Floor on x and Ceil on z give a column of 0 or more and a row of 0 or less,
					// because rows run toward negative z. Example with the origin at 0: mouse
					// (3.7, -2.3) gives indices 3 and -2, which pass when horizontalSize*tileScale
					// > 3 and verticalSize*tileScale > 2.
					float tempPaintIndexX = Mathf.Floor((paintX - offsetX));
					float tempPaintIndexZ = Mathf.Ceil((paintZ - offsetZ));

					if (tempPaintIndexX < (activeTileMap.horizontalSize * activeTileMap.tileScale) && tempPaintIndexZ > (-activeTileMap.verticalSize * activeTileMap.tileScale) && tempPaintIndexX >= 0 && tempPaintIndexZ <= 0)
					{
						PaintTile(paintX, paintZ, 0, true);
					}
				}
				// Frontal layers use the y axis in place of z, with the same bounds test.
				if (activeTileMap.tileMapOrientation == TileMap.Orientation.Frontal)
				{
					float paintX = levelEditorMousePosition.x;
					float paintY = levelEditorMousePosition.y;

					float tempPaintIndexX = Mathf.Floor((paintX - offsetX));
					float tempPaintIndexY = Mathf.Ceil((paintY - offsetY));

					if (tempPaintIndexX < (activeTileMap.horizontalSize * activeTileMap.tileScale) && tempPaintIndexY > (-activeTileMap.verticalSize * activeTileMap.tileScale) && tempPaintIndexX >= 0 && tempPaintIndexY <= 0)
					{
						PaintTile(paintX, paintY, 0, true);
					}
				}
			}
		}

		// The right button erases with the same cell test, but only while the mode is Paint; the
		// Erase state is not checked here.
		if (Input.GetMouseButton(1))
		{
			if (editorModeState == EditorModeState.Paint)
			{
				if (activeTileMap.tileMapOrientation == TileMap.Orientation.Horizontal)
				{
					float paintX = levelEditorMousePosition.x;
					float paintZ = levelEditorMousePosition.z;

					float tempPaintIndexX = Mathf.Floor((paintX - offsetX));
					float tempPaintIndexZ = Mathf.Ceil((paintZ - offsetZ));

					if (tempPaintIndexX < (activeTileMap.horizontalSize * activeTileMap.tileScale) && tempPaintIndexZ > (-activeTileMap.verticalSize * activeTileMap.tileScale) && tempPaintIndexX >= 0 && tempPaintIndexZ <= 0)
					{
						EraseTile(paintX, paintZ, 0, true);
					}
				}
				if (activeTileMap.tileMapOrientation == TileMap.Orientation.Frontal)
				{
					float paintX = levelEditorMousePosition.x;
					float paintY = levelEditorMousePosition.y;

					float tempPaintIndexX = Mathf.Floor((paintX - offsetX));
					float tempPaintIndexY = Mathf.Ceil((paintY - offsetY));

					if (tempPaintIndexX < (activeTileMap.horizontalSize * activeTileMap.tileScale) && tempPaintIndexY > (-activeTileMap.verticalSize * activeTileMap.tileScale) && tempPaintIndexX >= 0 && tempPaintIndexY <= 0)
					{
						EraseTile(paintX, paintY, 0, true);
					}
				}
			}
		}

		levelNameText.text = currentLevelName;

		editorModeText.text = editorModeState.ToString();


		// Publishing stays hidden until the level has a name.
		if (levelNameText.text == "")
		{
			publishButton.SetActive(false);
		}
		else
		{
			publishButton.SetActive(true);
		}

	}

	/// <summary>
	/// Places one tile of the active brush at the cell under (_paintX, _paintZ); for Frontal layers
	/// the second coordinate is y. _index picks the brush orientation, and when several variations
	/// exist one is chosen at random. When no orientation matches, the first variation of the first
	/// orientation is used. The new tile replaces any tile already in that cell. The tile is added
	/// to tileList and auto-tiled only when doAutoTile is true, so a false call leaves an instance
	/// the list does not track.
	/// </summary>
	public void PaintTile(float _paintX, float _paintZ, int _index, bool doAutoTile)
	{

		GameObject tempTilePrefab = null;

		GameObject tempTilePrefabInstance = null;

		int tempTileBrushVariationIndex = 0;

		foreach (TileOrientation t in brushManager.brushList[brushManager.activeBrush].brushOrientationIndexList)
		{
			if (t.brushOrientationIndex == _index)
			{
				if (t.brushVariationList.Count > 1)
				{
					tempTileBrushVariationIndex = UnityEngine.Random.Range(0, t.brushVariationList.Count);
				}
				else
				{
					tempTileBrushVariationIndex = 0;
				}

				tempTilePrefab = t.brushVariationList[tempTileBrushVariationIndex];
			}
		}

		if (tempTilePrefab == null)
		{
			tempTilePrefab = brushManager.brushList[brushManager.activeBrush].brushOrientationIndexList[0].brushVariationList[0];
		}

		if (activeTileMap.tileMapOrientation == TileMap.Orientation.Horizontal)
		{
			// Snaps to the centre of the cell: with tileScale 1 and the origin at 0, x 3.7 gives
			// 3.5 and z -2.3 gives -2.5, so the column is 3 and the row is 2.
			tempTilePrefabInstance = Instantiate(tempTilePrefab, new Vector3(offsetX + (Mathf.Floor(_paintX / activeTileMap.tileScale - offsetX) * activeTileMap.tileScale) + (0.5f * activeTileMap.tileScale), 0, offsetZ + (Mathf.Floor(_paintZ / activeTileMap.tileScale - offsetZ) * activeTileMap.tileScale) + (0.5f * activeTileMap.tileScale)), tempTilePrefab.transform.rotation);
		}
		if (activeTileMap.tileMapOrientation == TileMap.Orientation.Frontal)
		{
			tempTilePrefabInstance = Instantiate(tempTilePrefab, new Vector3(offsetX + (Mathf.Floor(_paintX / activeTileMap.tileScale - offsetX) * activeTileMap.tileScale) + (0.5f * activeTileMap.tileScale), offsetY + (Mathf.Floor(_paintZ / activeTileMap.tileScale - offsetY) * activeTileMap.tileScale) + (0.5f * activeTileMap.tileScale), 0), tempTilePrefab.transform.rotation);
		}

		// The instance takes the prefab's name, which the lookups for Single tiles and spawn_point
		// rely on.
		tempTilePrefabInstance.transform.SetParent(activeTileMap.transform);
		tempTilePrefabInstance.name = tempTilePrefab.name;

		TileMap.Tile tempTile = new TileMap.Tile();

		tempTile.column = CalculateColumn(tempTilePrefabInstance);
		tempTile.row = CalculateRow(tempTilePrefabInstance);

		// With chunking on, tiles are grouped under child objects named chunk_<c>_<r> of the
		// layer; a missing chunk is created at the layer's position and rotation.
		if (activeTileMap.chunkSize > 0)
		{
			string _chunkName = CalculateChunk(tempTile.column, tempTile.row);

			if (GameObject.Find(activeTileMap.gameObject.name + "/" + _chunkName) != null)
			{
				tempTilePrefabInstance.transform.SetParent(GameObject.Find(activeTileMap.gameObject.name + "/" + _chunkName).transform);
			}
			else
			{
				GameObject chunkGameObject = new GameObject()
				{
					transform =
					{
						position = activeTileMap.gameObject.transform.position,
						rotation = activeTileMap.gameObject.transform.rotation
					},
					name = _chunkName
				};

				chunkGameObject.transform.SetParent(activeTileMap.gameObject.transform);
				tempTilePrefabInstance.transform.SetParent(chunkGameObject.transform);
			}
		}


		TileMap.Tile tileGridTest = null;
		TileMap.Tile gateSpawnPointTest = null;

		// This scan runs before the new tile is added, so it finds only older tiles: the one in
		// the same cell, and for Single brushes any Single tile from the same prefab. The second
		// case keeps one instance of each Single prefab, so painting a spawn point moves it.
		foreach (TileMap.Tile t in activeTileMap.tileList)
		{
			if (tempTile.column == t.column && tempTile.row == t.row)
			{
				tileGridTest = t;
			}

			if (brushManager.activeTileType == TileMap.Tile.TileType.Single && t.tileType == TileMap.Tile.TileType.Single)
			{
				if (tempTilePrefabInstance.name == t.brushInstanceName.name)
				{
					gateSpawnPointTest = t;
				}

			}

		}

		if (tileGridTest != null)
		{
			DestroyImmediate(tileGridTest.brushInstanceName);
			activeTileMap.tileList.Remove(tileGridTest);
		}

		if (gateSpawnPointTest != null)
		{
			DestroyImmediate(gateSpawnPointTest.brushInstanceName);
			activeTileMap.tileList.Remove(gateSpawnPointTest);		
		}

		// Stored data describes the new instance; orientation index 0 is a starting value that
		// AutoTile overwrites from the neighbours.
		tempTile.tilePosition = tempTilePrefabInstance.transform.position;
		tempTile.brushInstanceName = tempTilePrefabInstance;
		tempTile.tileBrushIndex = brushManager.activeBrush;
		tempTile.tileType = brushManager.activeTileType;
		tempTile.tileBrushOrientationIndex = _index;
		tempTile.tileBrushVariationIndex = tempTileBrushVariationIndex;

		if (doAutoTile == true)
		{
			OnAddTile(tempTile);
		}
	}

	/// <summary>
	/// Removes the tracked tile in the cell under the point and, when doAutoTile is set,
	/// re-auto-tiles its neighbours so their edges close up. The cell centre is computed in whole
	/// units, and a throwaway GameObject carries it into CalculateColumn and CalculateRow. That
	/// object is destroyed at the end whether or not a tile was found. An empty cell changes
	/// nothing.
	/// </summary>
	public void EraseTile(float _paintX, float _paintZ, int _index, bool doAutoTile)
	{
		GameObject tempErasePosition = new GameObject();

		if (activeTileMap.tileMapOrientation == TileMap.Orientation.Horizontal)
		{
			tempErasePosition.transform.position = new Vector3(offsetX + (Mathf.Floor(_paintX - offsetX)) + 0.5f, 0, offsetZ + (Mathf.Floor(_paintZ - offsetZ)) + 0.5f);
		}
		if (activeTileMap.tileMapOrientation == TileMap.Orientation.Frontal)
		{
			tempErasePosition.transform.position = new Vector3(offsetX + (Mathf.Floor(_paintX - offsetX)) + 0.5f, offsetY + (Mathf.Floor(_paintZ - offsetY)) + 0.5f, 0);
		}

		int _column = CalculateColumn(tempErasePosition);
		int _row = CalculateRow(tempErasePosition);

		TileMap.Tile tileGridTest = null;

		foreach (TileMap.Tile t in activeTileMap.tileList)
		{
			if (_column == t.column && _row == t.row)
			{
				tileGridTest = t;
			}
		}

		if (tileGridTest != null)
		{
			DestroyImmediate(tileGridTest.brushInstanceName);
			activeTileMap.tileList.Remove(tileGridTest);
			if (doAutoTile == true)
			{
				AutoTile(tileGridTest.column, tileGridTest.row);
			}
		}

		DestroyImmediate(tempErasePosition);
	}

	/// <summary>
	/// Rebuilds a tile's GameObject for orientation _index with the tile's own brush, and updates
	/// the tile in place: column, row, position, instance and orientation index. It does not
	/// destroy the previous instance; ChangeTileEightBit does that after this returns. Unlike
	/// PaintTile, it skips an orientation that has no variations and falls back to the brush's
	/// first prefab.
	/// </summary>
	public void UpdateTile(float _paintX, float _paintZ, int _index, TileMap.Tile tempTile)
	{
		GameObject tempTilePrefabInstance = null;
		int brushIndex = tempTile.tileBrushIndex;

		GameObject tempTilePrefab = null;

		int tempTileBrushVariationIndex = 0;

		foreach (TileOrientation t in brushManager.brushList[brushIndex].brushOrientationIndexList)
		{
			if (t.brushOrientationIndex == _index)
			{
				if (t.brushVariationList.Count > 1)
				{
					tempTileBrushVariationIndex = UnityEngine.Random.Range(0, t.brushVariationList.Count);
				}
				else
				{
					tempTileBrushVariationIndex = 0;
				}

				if(t.brushVariationList.Count > 0)
				{
					tempTilePrefab = t.brushVariationList[tempTileBrushVariationIndex];
				}
			}
		}

		if (tempTilePrefab == null)
		{
			tempTilePrefab = brushManager.brushList[brushIndex].brushOrientationIndexList[0].brushVariationList[0];
		}

		if (activeTileMap.tileMapOrientation == TileMap.Orientation.Horizontal)
		{
			tempTilePrefabInstance = Instantiate(tempTilePrefab, new Vector3(offsetX + (Mathf.Floor(_paintX - offsetX)) + 0.5f, 0, offsetZ + (Mathf.Floor(_paintZ - offsetZ)) + 0.5f), tempTilePrefab.transform.rotation);
		}
		if (activeTileMap.tileMapOrientation == TileMap.Orientation.Frontal)
		{
			tempTilePrefabInstance = Instantiate(tempTilePrefab, new Vector3(offsetX + (Mathf.Floor(_paintX - offsetX)) + 0.5f, offsetY + (Mathf.Floor(_paintZ - offsetY)) + 0.5f, 0), tempTilePrefab.transform.rotation);
		}

		tempTilePrefabInstance.transform.SetParent(activeTileMap.transform);
		tempTilePrefabInstance.name = tempTilePrefab.name;

		tempTile.column = CalculateColumn(tempTilePrefabInstance);
		tempTile.row = CalculateRow(tempTilePrefabInstance);

		if (activeTileMap.chunkSize > 0)
		{
			string chunkName = CalculateChunk(tempTile.column, tempTile.row);

			if (GameObject.Find(activeTileMap.gameObject.name + "/" + chunkName) != null)
			{
				tempTilePrefabInstance.transform.SetParent(GameObject.Find(activeTileMap.gameObject.name + "/" + chunkName).transform);
			}
			else
			{
				GameObject chunkGameObject = new GameObject()
				{
					transform =
					{
						position = activeTileMap.gameObject.transform.position,
						rotation = activeTileMap.gameObject.transform.rotation
					},
					name = chunkName
				};

				chunkGameObject.transform.SetParent(activeTileMap.gameObject.transform);
				tempTilePrefabInstance.transform.SetParent(chunkGameObject.transform);

			}

		}

		tempTile.tilePosition = tempTilePrefabInstance.transform.position;
		tempTile.brushInstanceName = tempTilePrefabInstance;
		tempTile.tileBrushOrientationIndex = _index;

	}

	/// <summary>
	/// Registers the tile and then auto-tiles the 3x3 block around it. The tile must be in tileList
	/// first, or its own cell would read as empty to its neighbours.
	/// </summary>
	public void OnAddTile(TileMap.Tile tempTile)
	{
		activeTileMap.tileList.Add(tempTile);

		AutoTile(tempTile.column, tempTile.row);
	}

	/// <summary>
	/// Runs ChangeTileEightBit on every tile whose column and row lie within one of the given cell,
	/// the centre included. Example: for cell (3,2), tiles in columns 2 to 4 and rows 1 to 3 are
	/// rebuilt.
	/// </summary>
	public void AutoTile(int _column, int _row)
	{
		foreach (TileMap.Tile t in activeTileMap.tileList)
		{
			if ((t.column >= _column - 1 && t.column <= _column + 1) && (t.row >= _row - 1 && t.row <= _row + 1))
			{
				ChangeTileEightBit(t);
			}
		}
	}

	/// <summary>
	/// Builds a mask from the eight neighbours that hold the same brush and rebuilds the tile with
	/// that mask as its orientation index. Edges weigh 2 (up), 8 (left), 16 (right) and 64 (down);
	/// corners weigh 1, 4, 32 and 128.
	/// </summary>
	public void ChangeTileEightBit(TileMap.Tile _tile)
	{

		int bitUp, bitDown, bitLeft, bitRight;

		int _column = _tile.column;
		int _row = _tile.row;

		// The current instance is kept here because UpdateTile replaces the tile's reference;
		// destroying it afterwards removes the old object without touching the new one.
		GameObject tempTilePrefabInstance = _tile.brushInstanceName;


		//START - Original 8-BIT AUTOTILE
		bitUp = CheckIfFree(_column, _row - 1, _tile.tileBrushIndex);
		bitDown = CheckIfFree(_column, _row + 1, _tile.tileBrushIndex);
		bitLeft = CheckIfFree(_column - 1, _row, _tile.tileBrushIndex);
		bitRight = CheckIfFree(_column + 1, _row, _tile.tileBrushIndex);

		// Integer division by 3 leaves 1 only when the diagonal and both edges beside it are
		// filled. For example 1+1+0 gives 0, so a corner counts only if the tile is closed on both
		// of its sides.
		int topLeft = Mathf.FloorToInt((CheckIfFree(_column - 1, _row - 1, _tile.tileBrushIndex) + bitLeft + bitUp) / 3);   //top-left
		int topRight = Mathf.FloorToInt((CheckIfFree(_column + 1, _row - 1, _tile.tileBrushIndex) + bitUp + bitRight) / 3);   //top-right
		int downLeft = Mathf.FloorToInt((CheckIfFree(_column - 1, _row + 1, _tile.tileBrushIndex) + bitDown + bitLeft) / 3);   //down-left
		int downRight = Mathf.FloorToInt((CheckIfFree(_column + 1, _row + 1, _tile.tileBrushIndex) + bitDown + bitRight) / 3);   //down-right

		// Example: neighbours only above and to the right, with the top-right diagonal filled,
		// give 2 + 4 + 16 = 22; all eight filled give 255, and none give 0.
		int finalBit = topLeft + (2 * bitUp) + (4 * topRight) + (8 * bitLeft)
					+ (16 * bitRight) + (32 * downLeft) + (64 * bitDown) + (128 * downRight);
		//END - Original 8-BIT AUTOTILE

		if (activeTileMap.tileMapOrientation == TileMap.Orientation.Horizontal)
		{
			UpdateTile(_tile.brushInstanceName.transform.position.x, _tile.brushInstanceName.transform.position.z, finalBit, _tile);
		}
		if (activeTileMap.tileMapOrientation == TileMap.Orientation.Frontal)
		{
			UpdateTile(_tile.brushInstanceName.transform.position.x, _tile.brushInstanceName.transform.position.y, finalBit, _tile);
		}

		DestroyImmediate(tempTilePrefabInstance);

	}

	/// <summary>
	/// Returns 1 when some tile in the active layer holds this column and row with the same brush
	/// index, and 0 otherwise, including cells outside the grid. Tiles of other brushes count as
	/// empty, so different brushes never join edges.
	/// </summary>
	public int CheckIfFree(int column, int row, int _brushIndex)
	{
		bool flag = false;

		foreach (TileMap.Tile t in activeTileMap.tileList)
		{
			if (t.column == column && t.row == row && t.tileBrushIndex == _brushIndex)
			{
				flag = true;
			}
		}

		if (flag == true)
		{
			return 1;
		}

		return 0;
	}

	/// <summary>
	/// Divides the distance from the layer origin by tileScale and truncates its absolute value, so
	/// x 3.5 with origin 0 and scale 1 gives column 3.
	/// </summary>
	public int CalculateColumn(GameObject tilePrefab)
	{
		return (int)Mathf.Abs((tilePrefab.transform.position.x - offsetX) / activeTileMap.tileScale);
	}

	/// <summary>
	/// Rows use z on Horizontal layers and y on Frontal ones; the absolute value turns the negative
	/// downward offset into a positive row, so -2.5 gives row 2.
	/// </summary>
	public int CalculateRow(GameObject tilePrefab)
	{
		if (activeTileMap.tileMapOrientation == TileMap.Orientation.Horizontal)
		{
			return (int)Mathf.Abs((tilePrefab.transform.position.z - offsetZ) / activeTileMap.tileScale);
		}

		if (activeTileMap.tileMapOrientation == TileMap.Orientation.Frontal)
		{
			return (int)Mathf.Abs((tilePrefab.transform.position.y - offsetY) / activeTileMap.tileScale);
		}

		return 0;
	}

	/// <summary>
	/// Integer division groups cells into square chunks; with chunkSize 8, cell (10,3) gives
	/// chunk_1_0.
	/// </summary>
	public string CalculateChunk(int _column, int _row)
	{

		int chunkColumn = Mathf.FloorToInt(_column / activeTileMap.chunkSize);
		int chunkRow = Mathf.FloorToInt(_row / activeTileMap.chunkSize);

		return "chunk_" + chunkColumn.ToString() + "_" + chunkRow.ToString();

	}

	public void CreateIndexDictionary() {
		dictionary = new Dictionary<int, int>();
		dictionary.Add(254, 45);
		dictionary.Add(90, 22);
		dictionary.Add(22, 7);
		dictionary.Add(0, 47);
		dictionary.Add(10, 3);
		dictionary.Add(2, 1);
		dictionary.Add(94, 24);
		dictionary.Add(120, 29);
		dictionary.Add(11, 4);
		dictionary.Add(208, 34);
		dictionary.Add(107, 28);
		dictionary.Add(82, 19);
		dictionary.Add(216, 37);
		dictionary.Add(86, 20);
		dictionary.Add(223, 41);
		dictionary.Add(214, 36);
		dictionary.Add(104, 26);
		dictionary.Add(222, 40);
		dictionary.Add(74, 16);
		dictionary.Add(18, 6);
		dictionary.Add(8, 2);
		dictionary.Add(248, 42);
		dictionary.Add(255, 46);
		dictionary.Add(127, 33);
		dictionary.Add(123, 31);
		dictionary.Add(66, 14);
		dictionary.Add(16, 5);
		dictionary.Add(219, 39);
		dictionary.Add(75, 17);
		dictionary.Add(80, 18);
		dictionary.Add(122, 30);
		dictionary.Add(30, 11);
		dictionary.Add(126, 32);
		dictionary.Add(31, 12);
		dictionary.Add(250, 43);
		dictionary.Add(88, 21);
		dictionary.Add(64, 13);
		dictionary.Add(95, 25);
		dictionary.Add(251, 44);
		dictionary.Add(91, 23);
		dictionary.Add(24, 8);
		dictionary.Add(27, 10);
		dictionary.Add(218, 38);
		dictionary.Add(72, 15);
		dictionary.Add(106, 27);
		dictionary.Add(26, 9);
		dictionary.Add(210, 35);
	}

	/// <summary>
	/// Returns the stored index for a mask, or 0 for a value the table lacks.
	/// </summary>
	public int RemoveRedundancy(int _inputIndex) {
		int outputIndex;
		if (dictionary.TryGetValue(_inputIndex, out outputIndex)) {
			return outputIndex;
		}
		return 0;
	}

	public void ChangeTileFourBit(TileMap.Tile _tile)
	{
	}

	public void OnDrawGizmos()
	{
		Vector3 cameraPosition = Camera.current.transform.position;
		Gizmos.color = Color.red;
	}

	/// <summary>
	/// Loads a level JSON string: it copies the metadata into the editor fields, then rebuilds each
	/// serialized layer. A layer whose name matches an object in tileMapsList is cleared and
	/// refilled. Any other name gets a new GameObject with a TileMap component. The local
	/// activeTileMap shadows the field, so the layer being edited does not change. Layer position,
	/// orientation, size and scale are not read back, and tiles are parented straight to the layer
	/// with no chunk objects.
	/// </summary>
	public void DeserializeLevelPRIDEREX(string json)
    {

		PRIDEREXLevel phedlevelobj = JsonConvert.DeserializeObject<PRIDEREXLevel>(json);

		levelDescription = phedlevelobj.levelDescriptionSerialized;
		levelName = phedlevelobj.levelNameSerialized;
		levelMetadata = phedlevelobj.levelMetadataSerialized;
		levelTag = phedlevelobj.levelTagSerialized;
		levelChangenote = phedlevelobj.levelChangenoteSerialized;
		levelAuthor = phedlevelobj.levelAuthorSerialized;
		levelItemID = phedlevelobj.levelItemIDSerialized;

		foreach (PRIDEREXLevel.TileMapSerialized tileMap in phedlevelobj.tileMapsListSerialize)
		{

			if (tileMapsList.Exists(x => x.gameObject.name == tileMap.tileMapNameSerialized))
			{
				TileMap activeTileMap = tileMapsList.Find(x => x.gameObject.name == tileMap.tileMapNameSerialized);

				OnClearTiles(activeTileMap);

				foreach (PRIDEREXLevel.TileSerialized lvlTile in tileMap.tileList)
				{
					// Each prefab is loaded from Resources under tiles/ by its saved object name,
					// then the instance replaces that prefab reference in brushInstanceName.
					// Enum.Parse throws on an unknown tile type name.
					TileMap.Tile temptile = new TileMap.Tile()
					{
						tileBrushIndex = lvlTile.tileBrushIndexSerilized,
						tileBrushOrientationIndex = lvlTile.tileBrushOrientationIndexSerialized,
						tileBrushVariationIndex = lvlTile.tileBrushVariationIndexSerialized,
						tilePosition = new Vector3(lvlTile.tilePositionX, lvlTile.tilePositionY, lvlTile.tilePositionZ),
						tileType = (TileMap.Tile.TileType)Enum.Parse(typeof(TileMap.Tile.TileType), lvlTile.tileTypeSerialized),
						row = lvlTile.row,
						column = lvlTile.column,
						brushInstanceName = Resources.Load<GameObject>("tiles/" + lvlTile.brushInstanceName)
					};

					activeTileMap.tileList.Add(temptile);

					GameObject tempTilePrefabInstance = Instantiate(temptile.brushInstanceName, temptile.tilePosition, temptile.brushInstanceName.transform.rotation);
					tempTilePrefabInstance.name = temptile.brushInstanceName.name;
					temptile.brushInstanceName = tempTilePrefabInstance;
					tempTilePrefabInstance.transform.SetParent(activeTileMap.gameObject.transform);

				}

			}
			else
			{

				GameObject newTileMap = new GameObject();
				newTileMap.name = tileMap.tileMapNameSerialized;
				newTileMap.AddComponent<TileMap>();

				foreach (PRIDEREXLevel.TileSerialized lvlTile in tileMap.tileList)
				{
					TileMap.Tile temptile = new TileMap.Tile()
					{
						tileBrushIndex = lvlTile.tileBrushIndexSerilized,
						tileBrushOrientationIndex = lvlTile.tileBrushOrientationIndexSerialized,
						tileBrushVariationIndex = lvlTile.tileBrushVariationIndexSerialized,
						tilePosition = new Vector3(lvlTile.tilePositionX, lvlTile.tilePositionY, lvlTile.tilePositionZ),
						tileType = (TileMap.Tile.TileType)Enum.Parse(typeof(TileMap.Tile.TileType), lvlTile.tileTypeSerialized),
						row = lvlTile.row,
						column = lvlTile.column,
						brushInstanceName = Resources.Load<GameObject>("tiles/" + lvlTile.brushInstanceName)
					};

					newTileMap.GetComponent<TileMap>().tileList.Add(temptile);

					GameObject tempTilePrefabInstance = Instantiate(temptile.brushInstanceName, temptile.tilePosition, temptile.brushInstanceName.transform.rotation);
					tempTilePrefabInstance.name = temptile.brushInstanceName.name;
					temptile.brushInstanceName = tempTilePrefabInstance;
					tempTilePrefabInstance.transform.SetParent(newTileMap.transform);

				}
			}
		}

	}

	/// <summary>
	/// Builds a new PRIDEREXLevel from the metadata fields and every layer in tileMapsList, and
	/// returns it as JSON. levelDate is set to today. Each tile keeps its instance name so
	/// DeserializeLevelPRIDEREX can find the prefab under tiles/.
	/// </summary>
	public string SerializeLevelPRIDEREX()
	{

		levelInstance = new PRIDEREXLevel();

		levelDate = DateTime.Today.ToString();



		levelInstance.levelNameSerialized = levelName;
		levelInstance.levelDescriptionSerialized = levelDescription;
		levelInstance.levelScreenshotSerialized = levelScreenshot;
		levelInstance.levelDateSerialized = levelDate;
		levelInstance.levelVersionSerialized = levelVersion;

		levelInstance.levelMetadataSerialized = levelMetadata;
		levelInstance.levelTagSerialized = levelTag;
		levelInstance.levelChangenoteSerialized = levelChangenote;
		levelInstance.levelAuthorSerialized = levelAuthor;
		levelInstance.levelItemIDSerialized = levelItemID;



		foreach (TileMap activeTileMap in tileMapsList)
		{

			PRIDEREXLevel.TileMapSerialized tileMapTemp = new PRIDEREXLevel.TileMapSerialized();

			foreach (TileMap.Tile t in activeTileMap.tileList)
			{
				PRIDEREXLevel.TileSerialized tempTileSerialized = new PRIDEREXLevel.TileSerialized();
				tempTileSerialized.tileTypeSerialized = t.tileType.ToString();
				tempTileSerialized.brushInstanceName = t.brushInstanceName.name;
				tempTileSerialized.column = t.column;
				tempTileSerialized.row = t.row;
				tempTileSerialized.tilePositionX = t.tilePosition.x;
				tempTileSerialized.tilePositionY = t.tilePosition.y;
				tempTileSerialized.tilePositionZ = t.tilePosition.z;
				tempTileSerialized.tileBrushIndexSerilized = t.tileBrushIndex;
				tempTileSerialized.tileBrushOrientationIndexSerialized = t.tileBrushOrientationIndex;
				tempTileSerialized.tileBrushVariationIndexSerialized = t.tileBrushVariationIndex;

				// The extra per-tile value lists are copied only when present and non-empty.
				if(t.priderexInt != null && t.priderexInt.Count > 0)
                {
					tempTileSerialized.priderexIntSerialized.AddRange(t.priderexInt);
				}

				if (t.priderexFloat != null && t.priderexFloat.Count > 0)
				{
					tempTileSerialized.priderexFloatSerialized.AddRange(t.priderexFloat);
				}

				if (t.priderexString != null && t.priderexString.Count > 0)
				{
					tempTileSerialized.priderexStringSerialized.AddRange(t.priderexString);
				}

				if (t.priderexBool != null && t.priderexBool.Count > 0)
				{
					tempTileSerialized.priderexBoolSerialized.AddRange(t.priderexBool);
				}

				tileMapTemp.tileList.Add(tempTileSerialized);

			}

			tileMapTemp.tileMapPositionX = activeTileMap.gameObject.transform.position.x;
			tileMapTemp.tileMapPositionY = activeTileMap.gameObject.transform.position.y;
			tileMapTemp.tileMapPositionZ = activeTileMap.gameObject.transform.position.z;
			tileMapTemp.tileMapNameSerialized = activeTileMap.gameObject.name;

			tileMapTemp.tileMapOrientationSerialized = activeTileMap.tileMapOrientation.ToString();

			tileMapTemp.horizontalSizeSerialized = activeTileMap.horizontalSize;
			tileMapTemp.verticalSizeSerialized = activeTileMap.verticalSize;
			tileMapTemp.tileScaleSerialized = activeTileMap.tileScale;

			levelInstance.tileMapsListSerialize.Add(tileMapTemp);
		}

		return JsonConvert.SerializeObject(levelInstance);

	}

	/// <summary>
	/// Shifts every layer one column left only if no tile in any layer sits in column 0. With no
	/// tiles at all, the minimum stays int.MaxValue, the test passes and the shift changes nothing.
	/// </summary>
	public void ClickOffsetLevelLeft()
	{

		int tileMinColumn = int.MaxValue;

		foreach (TileMap activeTileMap in tileMapsList)
		{
			foreach (TileMap.Tile t in activeTileMap.tileList)
			{
				if (t.column < tileMinColumn)
				{
					tileMinColumn = t.column;
				}
			}
		}

		if ((tileMinColumn - 1) >= 0)
		{
			OnOffsetTileMap(-1, 0, "all");
		}

	}

	public void ClickOffsetLevelRight()
	{
		int tileMaxColumn = int.MinValue;

		foreach (TileMap activeTileMap in tileMapsList)
		{

			foreach (TileMap.Tile t in activeTileMap.tileList)
			{

				if (t.column > tileMaxColumn)
				{
					tileMaxColumn = t.column;
				}
			}
		}

		// Column 19 is the highest a tile may reach, so a shift that would take any tile past it
		// is refused.
		if ((tileMaxColumn + 1) <= 19)
		{
			OnOffsetTileMap(1, 0, "all");
		}

	}

	public void ClickOffsetLevelUp()
	{

		int tileMinRow = int.MaxValue;

		foreach (TileMap activeTileMap  in tileMapsList)
		{
			foreach (TileMap.Tile t in activeTileMap.tileList)
			{

				if (t.row < tileMinRow)
				{
					tileMinRow = t.row;
				}
			}

		}

		if ((tileMinRow - 1) >= 0)
		{
			// Up passes +1 vertically, which lowers each row by one and moves tiles toward larger
			// y or z; this needs every row to be at least 1.
			OnOffsetTileMap(0, 1, "all");
		}

	}

	public void ClickOffsetLevelDown()
	{

		int tileMaxRow = int.MinValue;

		foreach (TileMap activeTileMap in tileMapsList)
		{
			foreach (TileMap.Tile t in activeTileMap.tileList)
			{

				if (t.row > tileMaxRow)
				{
					tileMaxRow = t.row;
				}
			}
		}

		// Down passes -1, raising rows by one, and is allowed only while no row exceeds 18.
		if ((tileMaxRow + 1) <= 19)
		{
			OnOffsetTileMap(0, -1, "all");
		}

	}

	/// <summary>
	/// offsetMode "active" moves only activeTileMap, "all" moves every layer, and any other value
	/// does nothing.
	/// </summary>
	public void OnOffsetTileMap(int offsetValueHorizontal, int offsetValueVertical, string offsetMode)
	{

		if (offsetMode == "active")
		{
			OffsetTileMap(activeTileMap, offsetValueHorizontal, offsetValueVertical);
		}

		if (offsetMode == "all")
		{
			foreach (TileMap activeTileMap in tileMapsList)
			{
				OffsetTileMap(activeTileMap, offsetValueHorizontal, offsetValueVertical);
			}
		}

	}

    /// <summary>
    /// Moves each tile's grid index and its stored and live position together so they stay in step.
    /// Rows are subtracted because rows grow toward negative world axes. Example: vertical +1 at
    /// tileScale 2 turns row 5 into row 4 and adds 2 to y on Frontal layers or to z on Horizontal
    /// ones. Chunk parents are left unchanged.
    /// </summary>
    public void OffsetTileMap(TileMap _tileMapToOffset, int _offsetValueHorizontal, int _offsetValueVertical)
    {
        foreach (TileMap.Tile t in _tileMapToOffset.tileList)
        {

            t.column = t.column + _offsetValueHorizontal;
            t.row = t.row - _offsetValueVertical;

            if (_tileMapToOffset.tileMapOrientation == TileMap.Orientation.Frontal)
            {
                t.tilePosition = new Vector3(t.tilePosition.x + _offsetValueHorizontal * _tileMapToOffset.tileScale, t.tilePosition.y + _offsetValueVertical * _tileMapToOffset.tileScale, t.tilePosition.z);
                t.brushInstanceName.transform.position = t.tilePosition;
            }

            if (_tileMapToOffset.tileMapOrientation == TileMap.Orientation.Horizontal)
            {
                t.tilePosition = new Vector3(t.tilePosition.x + _offsetValueHorizontal * _tileMapToOffset.tileScale, t.tilePosition.y, t.tilePosition.z + _offsetValueVertical * _tileMapToOffset.tileScale);
                t.brushInstanceName.transform.position = t.tilePosition;
            }
        }
    }

    /// <summary>
    /// The handler is registered only while enabled so a disabled editor does not react to scene
    /// loads.
    /// </summary>
    private void OnEnable()
	{
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	private void OnDisable()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	/// <summary>
	/// Returning to the editor scene reloads the PlayTest snapshot, if one exists, and restores the
	/// level name stored under CurrentLevelName, so work resumes after a play test.
	/// </summary>
	public void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (SceneManager.GetActiveScene().name == "level_editor")
		{

			if (File.Exists(Application.streamingAssetsPath + "/playtest/PlayTest/level.json")) {
				OnLoadLevel("PlayTest", "playtest");
				currentLevelName = PHreferences.instance.GetString("CurrentLevelName");
				levelSaveNameField.text = currentLevelName;
			}

		}
	}

	private void DrawFloorRect()
	{
	}

    /// <summary>
    /// Brush 1 on the first layer, painted as Block tiles so they auto-tile with neighbours of the
    /// same brush.
    /// </summary>
    public void SetWallBrush()
	{
		activeTileMap = tileMapsList[0];
		brushManager.activeBrush = 1;
		brushManager.activeTileType = TileMap.Tile.TileType.Block;
	}

	public void SetFloorBrush()
	{
		activeTileMap = tileMapsList[0];
		brushManager.activeBrush = 0;
		brushManager.activeTileType = TileMap.Tile.TileType.Block;
	}

	/// <summary>
	/// The coloured brushes 2 to 6 paint on the second layer, so they sit over the floor layer
	/// without replacing it.
	/// </summary>
	public void SetBlueBrush()
	{
		activeTileMap = tileMapsList[1];
		brushManager.activeBrush = 2;
		brushManager.activeTileType = TileMap.Tile.TileType.Block;
	}

	public void SetGreenBrush()
	{
		activeTileMap = tileMapsList[1];
		brushManager.activeBrush = 3;
		brushManager.activeTileType = TileMap.Tile.TileType.Block;
	}

	public void SetPurpleBrush()
	{
		activeTileMap = tileMapsList[1];
		brushManager.activeBrush = 4;
		brushManager.activeTileType = TileMap.Tile.TileType.Block;
	}

	public void SetRedBrush()
	{
		activeTileMap = tileMapsList[1];
		brushManager.activeBrush = 5;
		brushManager.activeTileType = TileMap.Tile.TileType.Block;
	}

	public void SetYellowBrush()
	{
		activeTileMap = tileMapsList[1];
		brushManager.activeBrush = 6;
		brushManager.activeTileType = TileMap.Tile.TileType.Block;
	}

    /// <summary>
    /// Single tile type makes PaintTile delete any earlier tile from the same prefab, so only one
    /// spawn point exists.
    /// </summary>
    public void SetSpawnBrush() {
        activeTileMap = tileMapsList[1];
        brushManager.activeBrush = 7;
        brushManager.activeTileType = TileMap.Tile.TileType.Single;
    }

    public void SetFloorLayer()
	{
		activeTileMap = tileMapsList[0];
	}

    public void SetCollectiblesLayer()
	{
		activeTileMap = tileMapsList[1];
	}

	/// <summary>
	/// Maps the tag names to tag dropdown indices 0 to 3; any other value, null included, gives 0,
	/// the same as Easy.
	/// </summary>
	public int GetTagValue(string _tag)
	{

		int _value = 0;

		if (_tag == "Easy")
		{
			_value = 0;
		}


		if (_tag == "Normal")
		{
			_value = 1;
		}


		if (_tag == "Hard")
		{
			_value = 2;
		}


		if (_tag == "Insane")
		{
			_value = 3;
		}

		return _value;
	}

    /// <summary>
    /// Freezes painting, shows the dialog by scaling it to 1, and fills its fields from the current
    /// metadata. The author text is replaced only when an author is known, so an empty value keeps
    /// what the field already shows.
    /// </summary>
    public void OnShowSaveDialog()
    {
		editorModeState = EditorModeState.Idle;
		editorModeText.text = editorModeState.ToString();
        dialogSave.GetComponent<RectTransform>().localScale = new Vector2(1, 1);

        levelSaveNameField.text = currentLevelName;
        levelSaveDescritpionField.text = levelDescription;

        levelSaveMetadataField.text = levelMetadata;

		levelSaveTagField.value = GetTagValue(levelTag);

        levelSaveChangenoteField.text = levelChangenote;

        levelSaveItemIDField.text = levelItemID;

		if(levelAuthor != "" && levelAuthor != null)
        {
			levelSaveAuthorField.text = levelAuthor;
		}
       

    }

    /// <summary>
    /// Hiding scales the dialog to zero and returns to Paint mode. OnSaveLevel also calls this, so
    /// every save, play test and exit re-enables painting.
    /// </summary>
    public void OnHideSaveDialog()
    {
        dialogSave.GetComponent<RectTransform>().localScale = new Vector2(0, 0);
        editorModeState = EditorModeState.Paint;
        editorModeText.text = editorModeState.ToString();
    }

    public void OnShowLoadDialog()
    {
		editorModeState = EditorModeState.Idle;
		editorModeText.text = editorModeState.ToString();
        dialogLoad.GetComponent<RectTransform>().localScale = new Vector2(1, 1);
        PopulateLevelsInList();
    }

    public void OnShowHelpPanel()
    {
		editorModeState = EditorModeState.Idle;
        levelEditorHelp.SetActive(true);
    }

    public void OnHideHelpPanel()
    {
		levelEditorHelp.SetActive(false);
		editorModeState = EditorModeState.Paint;
	}

	/// <summary>
	/// Rebuilds the load list: one level_object button per folder under userlevels, labelled with
	/// the folder name and the description read from its level.json. The content height shrinks by
	/// 110 per entry, so three levels give offsetMin.y -330. Each level also overwrites the save
	/// dialog's description field, so the last listed level's text is left there.
	/// </summary>
	private void PopulateLevelsInList()
	{

		LevelsList = GetLevels(Application.streamingAssetsPath + "/userlevels/");

		var contentRectTransform = LoadLevelsContent.transform.GetComponent<RectTransform>();
		float heightContentSize = 0;

		// This levelName shadows the field; the loop variable is fresh each pass, so every
		// button's listener selects its own level.
		foreach (var levelName in LevelsList)
		{

			GameObject btn = Instantiate(Resources.Load("level_object"), LoadLevelsContentGroup.transform.position, Quaternion.identity) as GameObject;
			btn.transform.SetParent(LoadLevelsContentGroup.transform, false);


			Text[] btnTexts = btn.GetComponentsInChildren<Text>();

			foreach (Text t in btnTexts)
			{

				if (t.name == "level_name")
				{
					t.text = levelName;
				}

				if (t.name == "level_description")
				{

					using (StreamReader r = File.OpenText(Application.streamingAssetsPath + "/userlevels/" + levelName + "/level.json"))
					{
						var json = r.ReadToEnd();

						var levelJson = JObject.Parse(json);

						t.text = (string)levelJson["levelDescriptionSerialized"];


						levelSaveDescritpionField.text = t.text;
					}
				}


			}

			btn.GetComponent<Button>().onClick.AddListener(() => this.SetSelectedLevel(levelName));


			heightContentSize = heightContentSize - 110;


		}

		contentRectTransform.offsetMax = new Vector2();
        contentRectTransform.offsetMin = new Vector2(0, heightContentSize);

	}

	public void SetSelectedLevel(string senderName)
	{
		levelNameToLoad = senderName;
	}

	/// <summary>
	/// Removes every button in the list so the next populate starts empty.
	/// </summary>
	private void DepopulateLevelsInList()
	{
		foreach (Button b in LoadLevelsContentGroup.GetComponentsInChildren<Button>())
		{
			DestroyImmediate(b.gameObject);
		}
	}

	/// <summary>
	/// Loads the level chosen in the list through the deveditor path, which reads from userlevels.
	/// The name is set first so the header shows it.
	/// </summary>
	public void EditorLoadLevel()
	{

		DestroyImmediate(spawnPointSprite);

		currentLevelName = levelNameToLoad;

		OnHideLoadDialog();
		OnLoadLevel(levelNameToLoad, "deveditor");
	}

	/// <summary>
	/// Does nothing when the name field is empty. A changed name clears the item ID so the renamed
	/// level is not tied to the old one. The fields are copied into the metadata, then the JSON is
	/// written. The screenshot comes after the save, so Save has already created the level folder
	/// the preview goes into.
	/// </summary>
	public void EditorSaveLevel()
	{


		if (levelSaveNameField.text.Length != 0)
		{

			if (levelName != levelSaveNameField.text)
			{
				levelSaveItemIDField.text = "";
			}

			levelName = levelSaveNameField.text;
			levelDescription = levelSaveDescritpionField.text;

			currentLevelName = levelName;

			levelMetadata = levelSaveMetadataField.text;
			levelTag = levelSaveTagField.options[levelSaveTagField.value].text;
			levelChangenote = levelSaveChangenoteField.text;
			levelAuthor = levelSaveAuthorField.text;
			levelItemID = levelSaveItemIDField.text;

			OnSaveLevel(levelName, levelDescription, "usereditor");
			OnCaptureScreenshot();
		}

	}

	public void OnHideLoadDialog()
	{
		editorModeState = EditorModeState.Paint;
		editorModeText.text = editorModeState.ToString();
        dialogLoad.GetComponent<RectTransform>().localScale = new Vector2(0, 0);
        DepopulateLevelsInList();
	}

	/// <summary>
	/// Returns folder names relative to streaming assets /userlevels/ by cutting that prefix off
	/// each full path; Directory.GetDirectories throws if the folder is missing.
	/// </summary>
	private string[] GetLevels(string levelDirectoryPath)
	{
		List<string> fillerProfileList = new List<string>();

		foreach (string dataPath in System.IO.Directory.GetDirectories(levelDirectoryPath))
		{
			fillerProfileList.Add(dataPath.Substring((Application.streamingAssetsPath + "/userlevels/").Length));
		}

		return fillerProfileList.ToArray();
	}

	/// <summary>
	/// Saves a PlayTest snapshot and stores the level name before the scene changes, so
	/// OnSceneLoaded can reopen the work in progress.
	/// </summary>
	public void OnExitLevelEditor()
	{

		OnSaveLevel("PlayTest", "This is playtest", "playtest");
		PHreferences.instance.SetString("CurrentLevelName", currentLevelName);
		SceneManager.LoadScene("mainmenu");
	}

	/// <summary>
	/// Any name other than the four listed leaves the cursor unchanged.
	/// </summary>
	public void OnCursorChange(string cursorName)
	{

		switch (cursorName)
		{

			case "default":
				Cursor.SetCursor(cursorDefault, hotSpot, cursorMode);
				break;

			case "draw":
				Cursor.SetCursor(cursorDrawTile, hotSpot, cursorMode);
				break;

			case "erase":
				Cursor.SetCursor(cursorEraseTile, hotSpot, cursorMode);
				break;

			case "drawrect":
				Cursor.SetCursor(cursorDrawRectTile, hotSpot, cursorMode);
				break;

		}

	}

	/// <summary>
	/// Switches to the screenshot camera with the UI hidden and asks for level_preview.png in the
	/// level's folder; ScreenCapture writes it later in the frame. Pause then restores the main
	/// view after 0.2 seconds.
	/// </summary>
	public void OnCaptureScreenshot()
	{


		shotCam.SetActive(true);
		mainCanvas.SetActive(false);

		ScreenCapture.CaptureScreenshot(Application.streamingAssetsPath + "/userlevels/" + levelName + "/level_preview.png", 0);
		StartCoroutine(Pause());
	}

	private System.Collections.IEnumerator Pause()
	{
		yield return new WaitForSeconds(0.2f);
		shotCam.SetActive(false);
		mainCanvas.SetActive(true);
	}

	public void OnSteamworkshopPublish()
	{
	}

	/// <summary>
	/// Copies the current metadata into a new LevelPublishInfo, replacing any earlier one.
	/// </summary>
	public void PrepareLevelPublishInfo()
	{

		levelPublishInfo = new LevelPublishInfo();

		levelPublishInfo.title = levelName;
		levelPublishInfo.description = levelDescription;
		levelPublishInfo.metadata = levelMetadata;
		levelPublishInfo.tag = levelTag;
		levelPublishInfo.changenote = levelChangenote;
		levelPublishInfo.itemID = levelItemID;
	}

	/// <summary>
	/// Play test needs an object named spawn_point, which tile instances carry when their prefab
	/// has that name. The snapshot is saved and the name stored before the scene loads.
	/// </summary>
	public void OnPlaytestLevel()
	{
		if (GameObject.Find("spawn_point") == null)
        {
			OnShowMessageBox("Please put the SpawPoint in the level first to Play Test.");
		} else {
			OnSaveLevel("PlayTest", "This is playtest", "playtest");
			PHreferences.instance.SetString("CurrentLevelName", currentLevelName);
			SceneManager.LoadScene("level_playtest");
		}
	}

	/// <summary>
	/// The list is cleared at once, but Destroy removes the child objects, chunks included, only at
	/// the end of the frame.
	/// </summary>
	public void OnClearTiles(TileMap _tileMapToClear)
	{
		_tileMapToClear.tileList.Clear();

		foreach (Transform child in _tileMapToClear.transform)
		{
			Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Empties every layer and the metadata, then saves an empty PlayTest snapshot and name. A
	/// later return to the editor scene then starts blank instead of reloading old work.
	/// </summary>
	public void OnNewLevelPH()
	{

		foreach (TileMap activeTileMap in tileMapsList)
		{
			OnClearTiles(activeTileMap);
		}

		currentLevelName = "";
		levelDescription = "";
		levelName = "";
		levelMetadata = "";
		levelTag = "";
		levelChangenote = "";
		levelAuthor = "";


		levelNameText.text = "";
		levelSaveNameField.text = "";
		levelSaveDescritpionField.text = "";
		levelSaveItemIDField.text = "";

		OnSaveLevel("PlayTest", "This is playtest", "playtest");
		PHreferences.instance.SetString("CurrentLevelName", currentLevelName);
	}

	public void OnClearLevelPH()
	{
		foreach (TileMap activeTileMap in tileMapsList)
		{
			OnClearTiles(activeTileMap);
		}
	}

	/// <summary>
	/// Each call starts its own two-second timer, so an earlier timer can hide a newer message
	/// early.
	/// </summary>
	public void OnShowMessageBox(string message)
    {
		messageBoxPanel.SetActive(true);
		messageBoxText.text = message;

		StartCoroutine(OnHideMessageBox());
	}

	private System.Collections.IEnumerator OnHideMessageBox()
	{
		yield return new WaitForSeconds(2f);
		messageBoxPanel.SetActive(false);
	}

	/// <summary>
	/// Reads the fixed JSONTest level from userlevels.
	/// </summary>
	public void OnLoadLevelPH()
	{
		string serialized = File.ReadAllText(Application.streamingAssetsPath + "/userlevels/JSONTest/level.json");
		DeserializeLevelPRIDEREX(serialized);
	}

	/// <summary>
	/// A non-empty levelName always overrides the name passed in. Only usereditor and playtest
	/// write anything, and playtest always writes to the PlayTest folder. The save dialog is hidden
	/// whatever the type.
	/// </summary>
	public void OnSaveLevel(string levelNameToSave, string levelDescriptionToSave, string loadLevelType)
	{

		if (levelName.Length > 0)
        {
			levelNameToSave = levelName;
        }

		if (loadLevelType == "usereditor")
		{
			Save(levelNameToSave, SerializeLevelPRIDEREX(), "usereditor");
		}
		if (loadLevelType == "playtest")
		{
			Save("PlayTest", SerializeLevelPRIDEREX(), "playtest");
		}

		OnHideSaveDialog();

	}

	/// <summary>
	/// Empty names load nothing. usereditor and deveditor both read from userlevels; playtest
	/// ignores the name and reads the PlayTest snapshot.
	/// </summary>
	public void OnLoadLevel(string _levelName, string loadLevelType)
	{

		if (_levelName.Length > 0 && loadLevelType == "usereditor")
		{
			DeserializeLevelPRIDEREX(LoadGetPathEditor(_levelName));
		}

		if (_levelName.Length > 0 && loadLevelType == "playtest")
		{
			DeserializeLevelPRIDEREX(LoadGetPathPlaytest("PlayTest"));
		}

		if (_levelName.Length > 0 && loadLevelType == "deveditor") {
			DeserializeLevelPRIDEREX(LoadGetPathEditor(_levelName));
		}
	}

	/// <summary>
	/// Creates the target folder before writing, so level.json lands in userlevels, levels or
	/// playtest under a folder named after the level. The playtest branch also starts Pause, which
	/// shows the canvas and turns off the screenshot camera after 0.2 seconds.
	/// </summary>
	public void Save(string name, string text, string loadLevelType)
	{
        if (loadLevelType == "usereditor") {
			Directory.CreateDirectory(Application.streamingAssetsPath + "/userlevels/" + name);
			File.WriteAllText(Path.Combine(Application.streamingAssetsPath + "/userlevels/" + name, "level.json"), text);
		}

        if (loadLevelType == "deveditor") {
			Directory.CreateDirectory(Application.streamingAssetsPath + "/levels/" + name);
			File.WriteAllText(Path.Combine(Application.streamingAssetsPath + "/levels/" + name, "level.json"), text);
		}

		if (loadLevelType == "playtest") {
			Directory.CreateDirectory(Application.streamingAssetsPath + "/playtest/" + name);
			File.WriteAllText(Path.Combine(Application.streamingAssetsPath + "/playtest/" + name, "level.json"), text);
			StartCoroutine(Pause());
		}
	}

	/// <summary>
	/// Each LoadGetPath helper returns level.json text from its folder, or an empty string when the
	/// file is missing; this one reads from levels.
	/// </summary>
	public string LoadGetPathIngame(string name)
	{
		string filePath = Path.Combine(Application.streamingAssetsPath + "/levels/" + name, "level.json");

		if (!File.Exists(filePath))
		{
			return "";
		}

		return File.ReadAllText(filePath);
	}

	public string LoadGetPathInEditor(string name)
	{
		string filePath = Path.Combine(Application.streamingAssetsPath + "/userlevels/" + name, "level.json");

		if (!File.Exists(filePath))
		{
			return "";
		}

		return File.ReadAllText(filePath);
	}

	/// <summary>
	/// Reads from downloaded_levels.
	/// </summary>
	public string LoadGetPathIngameCustom(string name)
	{
		string filePath = Path.Combine(Application.streamingAssetsPath + "/downloaded_levels/" + name, "level.json");

		if (!File.Exists(filePath))
		{
			return "";
		}

		return File.ReadAllText(filePath);
	}

	public string LoadGetPathPlaytest(string name)
	{
		string filePath = Path.Combine(Application.streamingAssetsPath + "/playtest/" + name, "level.json");

		if (!File.Exists(filePath))
		{
			return "";
		}

		return File.ReadAllText(filePath);
	}

	public string LoadGetPathEditor(string name)
	{
		string filePath = Path.Combine(Application.streamingAssetsPath + "/userlevels/" + name, "level.json");

		if (!File.Exists(filePath))
		{
			return "";
		}

		return File.ReadAllText(filePath);
	}
}
