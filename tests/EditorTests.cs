/*
 * Drives the level editor scene through runner commands and checks the tile maps, dialogs, saved
 * files and scene changes that result. Each test opens the editor, then feeds clicks, typing,
 * mouse presses and numeric commands through Do and inspects the editor, its layers or Show. The
 * helpers turn grid cells into world mouse positions and look tiles up by column and row, so each
 * assertion can name a cell directly. Saved paths are built under the streaming assets folder.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EditorTests : GameTest
{
    static LevelEditor Editor { get { return Get<LevelEditor>("LevelEditor"); } }
    static TileMap Layer(string name) { return Get<TileMap>(name); }
    static string Saved(string path) { return Application.streamingAssetsPath + "/" + path; }

    /// <summary>
    /// Returns null rather than throwing when no tile sits at the cell, which lets tests assert an
    /// erased or blocked cell with Assert.Null.
    /// </summary>
    static TileMap.Tile At(int column, int row, string layer = "floor_layer")
    {
        return Layer(layer).tileList.SingleOrDefault(t => t.column == column && t.row == row);
    }

    /// <summary>
    /// Presses the mouse at each cell's centre, with y negated because rows grow downward. For
    /// example, button 0 at (4, 3) sends "mouse 0 4.5 -3.5". Button 0 paints and button 1 erases,
    /// as the tests below show.
    /// </summary>
    void Paint(int button, params (int column, int row)[] cells)
    {
        foreach (var (column, row) in cells) Do("mouse " + button + " " + (column + 0.5f) + " -" + (row + 0.5f));
    }

    [Fact]
    public void PaintingAndErasingAutoTileTheNeighboursByTheirEightBitMask()
    {
        Open("level_editor");
        // A full 3 by 3 block: the centre has all eight neighbours, giving 255, while the corner
        // (3, 2) has only three and gets 208.
        Paint(0, (3, 2), (4, 2), (5, 2), (3, 3), (4, 3), (5, 3), (3, 4), (4, 4), (5, 4));
        Assert.Equal(255, At(4, 3).tileBrushOrientationIndex);
        Assert.Equal(208, At(3, 2).tileBrushOrientationIndex);
        Assert.Equal("floor_255", At(4, 3).brushInstanceName.name);
        Assert.Equal(new Vector3(4.5f, -3.5f, 0).ToString(), At(4, 3).tilePosition.ToString());
        // Erasing the centre re-tiles its neighbours, so (4, 2) drops to 24 and the layer keeps 9
        // - 1 = 8 tiles.
        Paint(1, (4, 3));
        Assert.Null(At(4, 3));
        Assert.Equal(24, At(4, 2).tileBrushOrientationIndex);
        Assert.Equal("floor_24", At(4, 2).brushInstanceName.name);
        Assert.Equal(8, Layer("floor_layer").tileList.Count);
        // Column 25 is rejected, so the count stays at 8.
        Paint(0, (25, 3));
        Assert.Equal(8, Layer("floor_layer").tileList.Count);
    }

    [Fact]
    public void ChunksGroupTilesAndTheSpawnPointStaysSingle()
    {
        Open("level_editor");
        // With chunks of 8, columns 10 and 11 divide to 1 and row 3 to 0, so both tiles land under
        // chunk_1_0.
        Layer("floor_layer").chunkSize = 8;
        Paint(0, (10, 3), (11, 3));
        Assert.Equal(2, GameObject.Find("floor_layer/chunk_1_0").transform.childCount);
        Do("click btn_spawn");
        // Painting the spawn twice leaves one spawn tile, at the later cell (6, 6).
        Paint(0, (1, 1), (6, 6));
        var spawn = Layer("collectibles_layer").tileList.Single();
        Assert.Equal((6, 6, TileMap.Tile.TileType.Single), (spawn.column, spawn.row, spawn.tileType));
        Assert.Equal("spawn_point", GameObject.Find("spawn_point").name);
    }

    [Fact]
    public void ALevelSavesWithItsFieldsListsInTheLoadDialogAndLoadsBack()
    {
        Open("level_editor");
        Paint(0, (2, 2), (3, 2));
        Do("click btn_show_save", "type input_level_name Cave", "type input_level_description Dark and deep",
            "type input_level_metadata m1", "type input_level_changenote first", "type dropdown_level_tag Hard");
        // Typing into the save dialog leaves the editor in Idle mode rather than Paint.
        Assert.Contains("text editor_mode_text: Idle", Show());
        Do("click btn_save");
        var saved = Newtonsoft.Json.JsonConvert.DeserializeObject<PRIDEREXLevel>(File.ReadAllText(Saved("userlevels/Cave/level.json")));
        Assert.Equal(("Cave", "Dark and deep", "m1", "Hard", "first"), (saved.levelNameSerialized, saved.levelDescriptionSerialized, saved.levelMetadataSerialized, saved.levelTagSerialized, saved.levelChangenoteSerialized));
        Assert.Equal(2, saved.tileMapsListSerialize[0].tileList.Count);
        Assert.True(File.Exists(Saved("userlevels/Cave/level_preview.png")));
        // Clearing the level empties the floor layer in memory; the saved Cave folder stays and is
        // listed in the load dialog.
        Do("11", "click btn_clear", "1");
        Assert.Contains("text editor_mode_text: Paint", Show());
        Do("click btn_show_load");
        Assert.Equal(-220, Editor.LoadLevelsContent.GetComponent<RectTransform>().offsetMin.y);
        var entries = Editor.LoadLevelsContentGroup.GetComponentsInChildren<Button>();
        Assert.Equal(new[] { "Cave: Dark and deep", "JSONTest: A small test level" },
            entries.Select(b => string.Join(": ", b.GetComponentsInChildren<Text>().Select(t => t.text))).OrderBy(s => s));
        // Opening the load dialog lists levels but loads none, so the floor stays empty until an
        // entry is chosen and btn_load is clicked.
        Assert.Empty(Layer("floor_layer").tileList);
        entries.Single(b => b.GetComponentInChildren<Text>().text == "Cave").onClick.Invoke();
        Do("click btn_load", "1");
        // Two side-by-side tiles load back with their orientation recomputed, and the list of load
        // entries is emptied afterwards.
        Assert.Equal("floor_16", At(2, 2).brushInstanceName.name);
        Assert.Equal(2, Layer("floor_layer").transform.childCount);
        Assert.Contains("text level_name_text: Cave", Show());
        Assert.Empty(Editor.LoadLevelsContentGroup.GetComponentsInChildren<Button>());
    }

    [Fact]
    public void SavingNeedsANameARenameDropsTheItemIDAndMetadataFillsTheDialog()
    {
        Open("level_editor");
        // Saving with no name must not add a level folder.
        Do("click btn_show_save", "click btn_save");
        Assert.False(Directory.Exists(Saved("userlevels/")) && Directory.GetDirectories(Saved("userlevels/")).Length > 1);
        Editor.levelName = "Old";
        Editor.levelItemID = "42";
        Editor.levelTag = "Insane";
        Editor.levelAuthor = "Ann";
        Do("click btn_show_save");
        // The tag "Insane" selects dropdown index 3; an unknown tag maps to 0.
        Assert.Equal(3, Editor.levelSaveTagField.value);
        Assert.Contains("text text_level_author: Ann\ntext text_level_item_id: 42", Show());
        // Saving under a different name clears the item ID.
        Do("type input_level_name New", "click btn_save");
        Assert.Equal("", Editor.levelItemID);
        Assert.Equal(0, Editor.GetTagValue("Unknown"));
    }

    [Fact]
    public void TheLoadersReadLevelsByFolderAndGiveNothingForAMissingOne()
    {
        Open("level_editor");
        // OnLoadLevelPH loads the JSONTest level: four floor tiles and one spawn point.
        Do("call LevelEditor OnLoadLevelPH");
        Assert.Equal(4, Layer("floor_layer").tileList.Count);
        Assert.Equal("spawn_point", Layer("collectibles_layer").tileList.Single().brushInstanceName.name);
        Assert.Equal("A small test level", Editor.levelDescription);
        string json = Editor.LoadGetPathInEditor("JSONTest");
        Assert.Equal(json, Editor.LoadGetPathEditor("JSONTest"));
        // The saved copy renames a layer in the JSON, which checks that loading builds layers by
        // the names the file holds.
        Editor.Save("Dev", json.Replace("collectibles_layer", "extra_layer"), "deveditor");
        // Each in-game loader gives an empty string for a level it cannot find instead of
        // throwing.
        Assert.Equal("", Editor.LoadGetPathIngame("JSONTest"));
        Assert.Equal("", Editor.LoadGetPathIngameCustom("JSONTest"));
        Assert.Equal("", Editor.LoadGetPathPlaytest("PlayTest"));
        Editor.DeserializeLevelPRIDEREX(Editor.LoadGetPathIngame("Dev"));
        Assert.Equal("spawn_point", Get<TileMap>("extra_layer").tileList.Single().brushInstanceName.name);
    }

    [Fact]
    public void APlayTestNeedsASpawnPointAndItsSnapshotComesBackWithTheName()
    {
        Open("level_editor");
        Do("click btn_playtest");
        Assert.Contains("text message_box_text: Please put the SpawPoint in the level first to Play Test.", Show());
        // Without a spawn point the play test only shows a message, which is gone after Do("100").
        Do("100");
        Assert.DoesNotContain("message_box_text", Show());
        Do("click btn_spawn");
        Paint(0, (2, 2));
        // The level is saved under a name first so the play test can hand that name over through
        // prefs.
        Do("click btn_show_save", "type input_level_name Run", "click btn_save", "11", "click btn_playtest", "1");
        Assert.Equal("level_playtest", Scene);
        Assert.Equal("Run", Prefs.GetString("CurrentLevelName"));
        // LoadScene only queues the scene; the following Do("1") lets the frame end so the editor
        // is back before its state is checked.
        UnityEngine.SceneManagement.SceneManager.LoadScene("level_editor");
        Do("1");
        Assert.Equal("spawn_point", At(2, 2, "collectibles_layer").brushInstanceName.name);
        Assert.Equal("Run", Editor.levelSaveNameField.text);
        Do("click btn_exit", "1");
        Assert.Equal("mainmenu", Scene);
        Assert.True(File.Exists(Saved("playtest/PlayTest/level.json")));
    }

    [Fact]
    public void ANewLevelEmptiesEverythingAndTheLevelMovesOnlyWithinItsBounds()
    {
        Open("level_editor");
        Paint(0, (0, 0), (1, 0));
        // A tile at column 0, row 0 blocks moving left or up, so nothing shifts.
        Do("click btn_move_left", "click btn_move_up");
        Assert.NotNull(At(0, 0));
        Do("click btn_move_right", "click btn_move_down");
        // Moving right and down shifts both tiles by one cell, and the tile objects move with
        // them, to (1.5, -1.5).
        Assert.Equal(new Vector3(1.5f, -1.5f, 0).ToString(), At(1, 1).brushInstanceName.transform.position.ToString());
        Assert.NotNull(At(2, 1));
        Paint(0, (19, 19));
        // Cell (19, 19) is at the edge, so this move is refused and the tile stays.
        Do("click btn_move_right", "click btn_move_down");
        Assert.NotNull(At(19, 19));
        Do("click btn_clear", "1");
        Assert.Empty(Layer("floor_layer").tileList);
        Assert.Equal(0, Layer("floor_layer").transform.childCount);
        Paint(0, (4, 4));
        Editor.currentLevelName = Editor.levelName = "Named";
        // A new level clears the name in the editor and in prefs, and rewrites the play test file
        // without it.
        Do("click btn_new", "1");
        Assert.Empty(Layer("floor_layer").tileList);
        Assert.Equal("", Editor.levelName + Prefs.GetString("CurrentLevelName"));
        Assert.DoesNotContain("Named", File.ReadAllText(Saved("playtest/PlayTest/level.json")));
    }

    [Fact]
    public void BrushesPickTheirLayerAndOnlyThePaintModePaints()
    {
        Open("level_editor");
        // A collectible brush paints on the collectibles layer and a wall brush on the floor layer
        // with brush index 1.
        Do("1", "click btn_blue");
        Paint(0, (5, 5));
        Assert.Equal("blue_0", At(5, 5, "collectibles_layer").brushInstanceName.name);
        Do("click btn_wall");
        Paint(0, (5, 5));
        Assert.Equal(1, At(5, 5).tileBrushIndex);
        Do("call LevelEditor SetCollectiblesLayer");
        Assert.Same(Layer("collectibles_layer"), Editor.activeTileMap);
        // While help is open, clicks paint nothing; after closing it and choosing the floor layer,
        // painting works again.
        Do("click btn_help");
        Paint(0, (7, 7));
        Assert.Null(At(7, 7, "collectibles_layer"));
        Do("click btn_close_help", "call LevelEditor SetFloorLayer");
        Paint(0, (7, 7));
        Assert.NotNull(At(7, 7));
    }

    [Fact]
    public void TheCursorMessageBoxAndPublishInfoFollowTheEditor()
    {
        Open("level_editor");
        // Only the erase cursor changes the texture; the later unknown name leaves it on
        // cursor_erase.
        Do("1", "call LevelEditor OnCursorChange erase", "call LevelEditor OnCursorChange other");
        Assert.Equal("cursor_erase", Cursor.texture.name);
        Assert.DoesNotContain("btn_publish", Show());
        // The publish button stays hidden until the level has a name, and publish info copies the
        // name and tag.
        Editor.currentLevelName = Editor.levelName = "Peak";
        Editor.levelTag = "Normal";
        Do("1", "call LevelEditor PrepareLevelPublishInfo", "call LevelEditor OnShowMessageBox Published");
        Assert.Contains("button btn_publish: on", Show());
        Assert.Equal(("Peak", "Normal"), (Editor.levelPublishInfo.title, Editor.levelPublishInfo.tag));
        Assert.Contains("text message_box_text: Published", Show());
        Do("100");
        Assert.DoesNotContain("message_box", Show());
    }
}
