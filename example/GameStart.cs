/*
 * The start. It does the engine's part and no more: it creates the objects kept across scene
 * loads, registers every scene's builder and the prefabs the scripts load, then hands the scene
 * named by its argument to the stand-in's runner, which reads input lines from standard input.
 * Scenes are built from the game's own classes, each object named as the scripts look it up and
 * its inspector values set as a scene would.
 */
using System;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Make, Inactive, Box, Label, UIButton and Field each create and return one object or component,
/// so the scene builders can wire an inspector field and its object in a single expression.
/// </summary>
public static class GameStart
{
    /// <summary>
    /// Boot runs before Runner.Run, so the scene named by the first argument, or mainmenu when none
    /// is given, already has a builder registered when its name is handed over.
    /// </summary>
    public static void Main(string[] args)
    {
        Boot();
        Runner.Run(args.Length > 0 ? args[0] : "mainmenu", Console.In, Console.Out);
    }

    /// <summary>Registers the scenes and prefabs and creates the kept objects.</summary>
    public static void Boot()
    {
        // Prefab registration and kept-object creation go to EngineHost.Build as one callback;
        // CreateKeptObjects makes the GameManager whose instance BuildLevel writes to.
        EngineHost.Build(() => { RegisterPrefabs(); CreateKeptObjects(); });
        // The loop variable only forms the names level1 to level60 and is not captured, so every
        // numbered level runs the same REGULAR layout.
        for (int i = 1; i <= 60; i++) EngineHost.RegisterScene("level" + i, () => BuildLevel(GameManager.GameMode.REGULAR));
        EngineHost.RegisterScene("level_random", () => BuildLevel(GameManager.GameMode.PROCEDURAL));
        EngineHost.RegisterScene("level_select", BuildLevelSelect);
        EngineHost.RegisterScene("level_editor", BuildLevelEditor);
        EngineHost.RegisterScene("mainmenu", BuildMainMenu);
        // These three names get builders that create nothing, so they can be loaded by name yet
        // hold no objects.
        foreach (string name in new[] { "intro", "end_game", "level_playtest" }) EngineHost.RegisterScene(name, () => { });
    }

    /// <summary>
    /// Parents with SetParent(parent, false), then sets x and y as the local position with z fixed
    /// at 0; with a null parent the object stays at the root, where local and world position agree.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, params Type[] types)
    {
        var go = new GameObject(name, types);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// Deactivates and returns the same object, so a panel can be stored in a field and hidden in
    /// one expression.
    /// </summary>
    static GameObject Inactive(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// The box is centered on the object; a trigger box reports overlaps without blocking movement,
    /// while a non-trigger box collides.
    /// </summary>
    static BoxCollider2D Box(GameObject go, float width, float height, bool trigger)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    static Text Label(string name, GameObject parent, string text = "")
    {
        var label = Make(name, parent, 0, 0, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// A null onClick leaves the button with no listener, as btn_left in the level select is made.
    /// </summary>
    static GameObject UIButton(string name, GameObject parent, UnityAction onClick)
    {
        var go = Make(name, parent, 0, 0, typeof(RectTransform), typeof(Button));
        if (onClick != null) go.GetComponent<Button>().onClick.AddListener(onClick);
        return go;
    }

    static InputField Field(string name, GameObject parent)
    {
        return Make(name, parent, 0, 0, typeof(RectTransform), typeof(InputField)).GetComponent<InputField>();
    }

    /// <summary>
    /// The names registered here are the ones scripts pass to Resources.Load, such as the clip
    /// names SFX_Player.OnSFXPlay loads and death_echo, which DeathEchoManager instantiates at each
    /// stored death location.
    /// </summary>
    static void RegisterPrefabs()
    {
        var sfx = Make("sfx_player", null, 0, 0, typeof(AudioSource), typeof(SFX_Player));
        EngineHost.RegisterResource("sfx_player", sfx);
        foreach (string clip in new[] { "jump1", "swoosh", "acid_dissolve", "spike_stab", "hurt", "water_splash", "dash" })
            EngineHost.RegisterResource(clip, new AudioClip(clip, 0.5f));
        EngineHost.RegisterResource("blood_hit_particle", Make("blood_hit_particle", null, 0, 0, typeof(ParticleSystem)));
        EngineHost.RegisterResource("water_particle", Make("water_particle", null, 0, 0, typeof(ParticleSystem)));
        foreach (string ammo in new[] { "ammo_dagger", "ammo_shuriken_cross" })
        {
            var go = Make(ammo, null, 0, 0, typeof(SpriteRenderer), typeof(Rigidbody2D));
            // Gravity scale 0 keeps gravity from bending the ammo's path.
            go.GetComponent<Rigidbody2D>().gravityScale = 0;
            EngineHost.RegisterResource(ammo, go);
        }
        EngineHost.RegisterResource("death_echo", Make("death_echo", null, 0, 0, typeof(SpriteRenderer)));
        // The two labels are parented before registration, so the registered level_object already
        // holds them.
        var levelObject = Make("level_object", null, 0, 0, typeof(RectTransform), typeof(Button));
        Label("level_name", levelObject);
        Label("level_description", levelObject);
        EngineHost.RegisterResource("level_object", levelObject);
    }

    /// <summary>
    /// GameManager, PHreferences and DeathEchoManager each set their static instance in Awake and
    /// call DontDestroyOnLoad, so they outlive scene loads; PHreferences also reads its save file
    /// there.
    /// </summary>
    static void CreateKeptObjects()
    {
        Make("GameManager", null, 0, 0, typeof(GameManager));
        Make("PHreferences", null, 0, 0, typeof(PHreferences));
        Make("DeathEchoManager", null, 0, 0, typeof(DeathEchoManager));
        var menus = Make("InGameMenus", null, 0, 0, typeof(InGameMenus), typeof(InGameMenuManager));
        var options = Make("Canvas_options", menus, 0, 0, typeof(RectTransform), typeof(OptionsManager));
        // btn_resume calls OptionsHide, which deactivates the menu and turns INGAME_OPTIONS back
        // into GAME, so the level timer counts again and DrivePlayer stops holding the player
        // still.
        UIButton("btn_resume", options, options.GetComponent<OptionsManager>().OptionsHide);
        // The how-to-play and controls dialogs sit under InGameMenus beside the options canvas,
        // not inside it, so deactivating the options menu leaves their own state unchanged.
        options.GetComponent<OptionsManager>().howtoplayDialog = Inactive(Make("Canvas_howtoplay", menus, 0, 0, typeof(RectTransform)));
        options.GetComponent<OptionsManager>().controllerDialog = Inactive(Make("Canvas_controls", menus, 0, 0, typeof(RectTransform)));
        menus.GetComponent<InGameMenuManager>().optionsMenu = Inactive(options);
        Make("EventSystem", menus, 0, 0, typeof(EventSystem));
    }

    /// <summary>
    /// A numbered or random level: the player falls through the level start onto the ground, beside
    /// a wall to grab; spikes lie to the left, and to the right a checkpoint, a pool and the gong.
    /// </summary>
    static void BuildLevel(GameManager.GameMode mode)
    {
        // GameManager.instance exists here only because the kept objects were created at Build,
        // before any scene loads.
        GameManager.instance.gameMode = mode;
        // Centered at x 15 and 60 wide, the ground spans x -15 to 45 with its top at y 0.5, under
        // every object below.
        Box(Make("ground", null, 15, 0), 60, 1, false);
        // The wall spans x 0.2 to 1.2 and y 3 to 9; the player, 0.5 wide at x 1.5, has its left
        // edge at 1.25, so it falls 0.05 from the wall's face.
        Box(Make("wall", null, 0.7f, 6), 1, 6, false);
        // The trigger spans y 0 to 10 and x 1 to 2, so the player spawning at (1.5, 8) starts
        // inside it.
        Box(Make("LevelStart", null, 1.5f, 5), 1, 10, true);
        Box(Make("spikes", null, -3, 1), 1, 1, true);
        var checkPoint = Make("CheckPoint", null, 6, 1.5f);
        Box(checkPoint, 1, 2, true);
        Make("checkpoint_particle", checkPoint, 0, 0, typeof(ParticleSystem));
        // water_top spans y 1.2 to 1.6 and water_fill y 0.5 to 1.1, both 3 wide around x 10, the
        // fill resting on the ground's top.
        Box(Make("water_top", null, 10, 1.4f), 3, 0.4f, true);
        Box(Make("water_fill", null, 10, 0.8f), 3, 0.6f, true);
        Box(Make("Gong", null, 18, 1.5f, typeof(Animator), typeof(GongManager)), 1, 3, true);

        // With gravity scale 2 the player falls at twice the project gravity from its spawn at y
        // 8.
        var player = Make("Player", null, 1.5f, 8, typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(Animator), typeof(AudioSource), typeof(PHPlayerManager));
        var body = player.GetComponent<Rigidbody2D>();
        body.mass = 10;
        body.gravityScale = 2;
        Box(player, 0.5f, 1, false);
        player.GetComponent<AudioSource>().clip = new AudioClip("footsteps", 0.4f);
        var manager = player.GetComponent<PHPlayerManager>();
        manager.currentWeapon = PHPlayerManager.CurrentWeapon.Dagger;
        // Wall jump and double jump are on from the start in every built level.
        manager.wallJumpEnabled = manager.doubleJumpEnabled = true;
        // Both input readers are added after the controller; each fetches it with GetComponent in
        // Start and passes input through DrivePlayer, which acts only for the device
        // GameManager.useKeyboard selects.
        var controller = player.AddComponent<PHPlayerController>();
        controller.maxSpeed = 6;
        controller.maxStamina = 100;
        controller.wallGrabTimeout = 0.3f;
        controller.playerManager = manager;
        controller.playerAnimator = player.GetComponent<Animator>();
        controller.playerObject = Make("player_sprite", player, 0, 0, typeof(SpriteRenderer));
        controller.playerRenderer = controller.playerObject.GetComponent<SpriteRenderer>();
        controller.victoryRenderer = Inactive(Make("player_victory", player, 0, 0, typeof(SpriteRenderer)));
        controller.dustParticle = Make("dust", player, 0, -0.5f, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        controller.dashParticle = Make("dash", player, 0, 0, typeof(ParticleSystem), typeof(TrailRenderer)).GetComponent<ParticleSystem>();
        controller.keyboardInput = player.AddComponent<PHPlayerInputKeyboard>();
        controller.xboxInput = player.AddComponent<PHPlayerInputXBox>();

        // The camera starts at the player's spawn; CameraSmooth then eases toward a point 2 units
        // above the player at its default depth, cameraZ -10.
        var camera = Make("MainCamera", null, 1.5f, 8, typeof(Camera), typeof(CameraSmooth));
        // Camera.main finds the camera by this tag.
        camera.tag = "MainCamera";
        camera.GetComponent<CameraSmooth>().verticalOffset = 2;
        Make("CM vcam1", null, 1.5f, 8, typeof(CinemachineVirtualCamera));

        var hud = Make("HUD", null, 0, 0, typeof(RectTransform), typeof(HUDManager));
        var hudManager = hud.GetComponent<HUDManager>();
        hudManager.hudLevelName = Label("level_name", hud);
        hudManager.healthSlider = Make("health_slider", hud, 0, 0, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();
        hudManager.staminaSlider = Make("stamina_slider", hud, 0, 0, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();
        hudManager.dashGlow = Make("dash_glow", hud, 0, 0, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        // Alpha 0 leaves the dash glow invisible at the start.
        hudManager.dashGlow.color = new Color(1, 1, 1, 0);
        // Starts as 0.0, a levelTime of zero tenths of a second.
        hudManager.timeCounter = Label("time_counter", hud, "0.0");
        hudManager.pissedOffObject = Inactive(Make("pissed_off", hud, 0, 0, typeof(RectTransform), typeof(Animator)));
        Label("pissed_off_text", hudManager.pissedOffObject, "Try again!");
        // The hidden panel is both stored on the HUD and kept in dialog, so the four result labels
        // and both buttons are parented to it.
        var dialog = hudManager.nextLevelDialog = Inactive(Make("next_level_dialog", hud, 0, 0, typeof(RectTransform)));
        hudManager.currentTime = Label("current_time", dialog);
        hudManager.bestTime = Label("best_time", dialog);
        hudManager.levelScore = Label("level_score", dialog);
        hudManager.totalScore = Label("total_score", dialog);
        hudManager.nextLevelButton = UIButton("btn_next_level", dialog, hudManager.LoadNextLevel);
        UIButton("btn_level_select", dialog, hudManager.LoadLevelSelect);
    }

    static void BuildLevelSelect()
    {
        var manager = Make("LevelSelectManager", null, 0, 0, typeof(LevelSelectManager)).GetComponent<LevelSelectManager>();
        manager.stageCanvas = new GameObject[4];
        // Four stages of 15 buttons cover levels 1 to 60; stage index 2, for example, gets levels
        // 31 through 45.
        for (int stage = 0; stage < 4; stage++)
        {
            var canvas = manager.stageCanvas[stage] = Make("stage" + (stage + 1), null, 0, 0, typeof(RectTransform), typeof(StageProperties));
            var properties = canvas.GetComponent<StageProperties>();
            properties.levelNum = Label("level_number", canvas);
            properties.levelTime = Label("level_time", canvas);
            properties.levelScore = Label("level_score", canvas);
            for (int i = stage * 15 + 1; i <= stage * 15 + 15; i++)
            {
                // Copying i gives each lambda its own value; capturing i directly would share one
                // loop variable, and every button in the first stage would call PlayLevel(16), its
                // value after the loop.
                int level = i;
                var button = UIButton("level" + level, canvas, () => manager.PlayLevel(level));
                Label("number", button, level.ToString());
                button.AddComponent<LevelButton>();
            }
            // Only the first stage canvas starts active.
            if (stage > 0) canvas.SetActive(false);
        }
        // btn_left sits at the scene root with no listener.
        UIButton("btn_left", null, null);
    }

    /// <summary>
    /// The editor: two 20 by 20 layers facing the camera, eight brushes whose tiles exist for every
    /// auto-tile index, the toolbar, the save and load dialogs and the message box.
    /// </summary>
    static void BuildLevelEditor()
    {
        var editorObject = Make("LevelEditor", null, 0, 0, typeof(BrushManager));
        var brushes = editorObject.GetComponent<BrushManager>();
        string[] brushNames = { "floor", "wall", "blue", "green", "purple", "red", "yellow" };
        // Keeps the masks 0 to 255 in which every set corner bit has both neighbouring edge bits
        // set: 11 (1+2+8) passes, 1 alone fails, and 47 masks pass in all.
        int[] masks = Enumerable.Range(0, 256).Where(m => Corner(m, 1, 2, 8) && Corner(m, 4, 2, 16) && Corner(m, 32, 8, 64) && Corner(m, 128, 16, 64)).ToArray();
        // The seven named brushes come first, at indices 0 to 6 in brushNames order, each with one
        // tile per mask named like floor_11.
        foreach (string brushName in brushNames)
            brushes.brushList.Add(NewBrush(masks.Select(mask => (mask, brushName + "_" + mask)).ToArray()));
        // The spawn brush comes last, at index 7, with a single tile at orientation index 0.
        brushes.brushList.Add(NewBrush(new[] { (0, "spawn_point") }));

        var editor = editorObject.AddComponent<LevelEditor>();
        // Both layers are added in order, so tileMapsList[0] is floor_layer and becomes the active
        // map.
        foreach (string layerName in new[] { "floor_layer", "collectibles_layer" })
        {
            var layer = Make(layerName, null, 0, 0, typeof(TileMap)).GetComponent<TileMap>();
            layer.tileMapOrientation = TileMap.Orientation.Frontal;
            layer.horizontalSize = layer.verticalSize = 20;
            editor.tileMapsList.Add(layer);
        }
        editor.activeTileMap = editor.tileMapsList[0];

        // Both cameras sit at x 10, y -10, with z 0 from Make; the shot camera starts inactive.
        editor.mainCam = Make("MainCamera", null, 10, -10, typeof(Camera));
        editor.mainCam.tag = "MainCamera";
        editor.shotCam = Inactive(Make("ShotCamera", null, 10, -10, typeof(Camera)));
        var canvas = editor.mainCanvas = Make("Canvas", null, 0, 0, typeof(RectTransform));
        Label("TextColumnNumber", canvas);
        Label("TextRowNumber", canvas);
        editor.levelNameText = Label("level_name_text", canvas);
        editor.editorModeText = Label("editor_mode_text", canvas);
        // Each pair names a toolbar button and the editor method its click calls.
        foreach (var (name, action) in new (string, UnityAction)[] {
            ("btn_floor", editor.SetFloorBrush), ("btn_wall", editor.SetWallBrush), ("btn_blue", editor.SetBlueBrush),
            ("btn_green", editor.SetGreenBrush), ("btn_purple", editor.SetPurpleBrush), ("btn_red", editor.SetRedBrush),
            ("btn_yellow", editor.SetYellowBrush), ("btn_spawn", editor.SetSpawnBrush), ("btn_new", editor.OnNewLevelPH),
            ("btn_clear", editor.OnClearLevelPH), ("btn_show_save", editor.OnShowSaveDialog), ("btn_show_load", editor.OnShowLoadDialog),
            ("btn_playtest", editor.OnPlaytestLevel), ("btn_exit", editor.OnExitLevelEditor), ("btn_help", editor.OnShowHelpPanel),
            ("btn_move_left", editor.ClickOffsetLevelLeft), ("btn_move_right", editor.ClickOffsetLevelRight),
            ("btn_move_up", editor.ClickOffsetLevelUp), ("btn_move_down", editor.ClickOffsetLevelDown) })
            UIButton(name, canvas, action);
        editor.publishButton = UIButton("btn_publish", canvas, editor.OnSteamworkshopPublish);

        var save = editor.dialogSave = Make("dialog_save", canvas, 0, 0, typeof(RectTransform));
        // The save and load dialogs stay active but are scaled to zero, which hides them without
        // deactivating them, unlike the help panel and message box.
        save.transform.localScale = new Vector3(0, 0, 0);
        editor.levelSaveNameField = Field("input_level_name", save);
        editor.levelSaveDescritpionField = Field("input_level_description", save);
        editor.levelSaveMetadataField = Field("input_level_metadata", save);
        editor.levelSaveChangenoteField = Field("input_level_changenote", save);
        editor.levelSaveTagField = Make("dropdown_level_tag", save, 0, 0, typeof(RectTransform), typeof(Dropdown)).GetComponent<Dropdown>();
        // Tags are added in the order Easy, Normal, Hard, Insane, so they hold dropdown indices 0
        // to 3.
        editor.levelSaveTagField.options.AddRange(new[] { "Easy", "Normal", "Hard", "Insane" }.Select(tag => new Dropdown.OptionData(tag)));
        editor.levelSaveAuthorField = Label("text_level_author", save);
        editor.levelSaveItemIDField = Label("text_level_item_id", save);
        UIButton("btn_save", save, editor.EditorSaveLevel);
        UIButton("btn_cancel_save", save, editor.OnHideSaveDialog);

        var load = editor.dialogLoad = Make("dialog_load", canvas, 0, 0, typeof(RectTransform));
        load.transform.localScale = new Vector3(0, 0, 0);
        // LoadLevelsContentGroup is nested inside LoadLevelsContent, both under the load dialog.
        editor.LoadLevelsContent = Make("LoadLevelsContent", load, 0, 0, typeof(RectTransform));
        editor.LoadLevelsContentGroup = Make("LoadLevelsContentGroup", editor.LoadLevelsContent, 0, 0, typeof(RectTransform));
        UIButton("btn_load", load, editor.EditorLoadLevel);
        UIButton("btn_cancel_load", load, editor.OnHideLoadDialog);

        // The close-help button sits inside the help panel, which starts inactive.
        editor.levelEditorHelp = Inactive(Make("level_editor_help", canvas, 0, 0, typeof(RectTransform)));
        UIButton("btn_close_help", editor.levelEditorHelp, editor.OnHideHelpPanel);
        editor.messageBoxPanel = Inactive(Make("message_box", canvas, 0, 0, typeof(RectTransform)));
        editor.messageBoxText = Label("message_box_text", editor.messageBoxPanel);
        editor.cursorDefault = new Texture2D("cursor_default");
        editor.cursorDrawTile = new Texture2D("cursor_draw");
        editor.cursorEraseTile = new Texture2D("cursor_erase");
        editor.cursorDrawRectTile = new Texture2D("cursor_drawrect");
    }

    /// <summary>A corner counts in an auto-tile mask only with both edges beside it.</summary>
    static bool Corner(int mask, int corner, int edgeA, int edgeB)
    {
        // True when the corner bit is clear or both edge bits are set; mask 3 with corner 1 and
        // edges 2 and 8 gives false, since bit 8 is missing.
        return (mask & corner) == 0 || ((mask & edgeA) != 0 && (mask & edgeB) != 0);
    }

    /// <summary>A brush with one tile prefab per orientation index, each also under Resources' tiles/.</summary>
    static BrushManager.Brush NewBrush((int index, string name)[] tiles)
    {
        var brush = new BrushManager.Brush();
        foreach (var (index, name) in tiles)
        {
            var prefab = Make(name, null, 0, 0, typeof(SpriteRenderer));
            // Registered under tiles/ plus the tile's name, for example tiles/wall_11 or
            // tiles/spawn_point.
            EngineHost.RegisterResource("tiles/" + name, prefab);
            // Each orientation's brushVariationList holds exactly one entry, the prefab just made,
            // at index 0.
            brush.brushOrientationIndexList.Add(new TileOrientation { brushOrientationIndex = index, brushVariationList = { prefab } });
        }
        return brush;
    }

    static void BuildMainMenu()
    {
        // The main menu builds only the localization objects and the leaderboard, whose score_row
        // sits inside score_table.
        Make("LocalizationManager", null, 0, 0, typeof(LocalizationManager), typeof(Localization));
        var leaderboard = Make("LeaderboardManager", null, 0, 0, typeof(LeaderboardManager)).GetComponent<LeaderboardManager>();
        leaderboard.scoreTable = Make("score_table", leaderboard.gameObject, 0, 0, typeof(RectTransform));
        leaderboard.scoreRow = Make("score_row", leaderboard.scoreTable, 0, 0, typeof(RectTransform));
    }
}
