/*
 * Runs the game headless for xunit tests, with each test working in its own temporary folder. The
 * constructor points Application's data and save paths at that folder. It then copies the
 * repository's JSONTest level into place and boots the game. The helpers open a scene, feed runner
 * commands that all write to one shared screen writer, and read engine objects by name. Dispose
 * reads the errors the host logged, resets the host, deletes the folder, and fails the test if any
 * errors were logged. Parallel runs are turned off because the tests share static engine state.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the start with Application's folders in a temporary place, opens a first scene and drives
/// it through the runner's commands, as a player would. A script's exception fails the test.
/// </summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// The GUID in "N" form is 32 hex digits with no dashes, so each test instance gets a separate
    /// folder, which Dispose later deletes recursively.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "platformer-" + Guid.NewGuid().ToString("N"));
    protected readonly StringWriter screen = new StringWriter();

    protected GameTest()
    {
        EngineHost.Reset();
        Application.dataPath = folder + "/Assets";
        Application.persistentDataPath = folder + "/Saves";
        Directory.CreateDirectory(Application.dataPath + "/Resources");
        // The copy at the end of the constructor needs this target directory to exist, because
        // File.Copy does not create folders.
        Directory.CreateDirectory(Application.streamingAssetsPath + "/userlevels/JSONTest");
        // Walks up from the test binary's folder until one holds Game.slnx. If no ancestor holds
        // it, repo ends as null and Path.Combine throws.
        string repo = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(repo, "Game.slnx"))) repo = Path.GetDirectoryName(repo);
        File.Copy(Path.Combine(repo, "Assets/StreamingAssets/userlevels/JSONTest/level.json"), Application.streamingAssetsPath + "/userlevels/JSONTest/level.json");
        Boot();
    }

    /// <summary>Starts the game anew on the same save, as a restart does.</summary>
    protected void Boot()
    {
        EngineHost.Reset();
        GameStart.Boot();
        // The handler is attached after GameStart.Boot, so only later scene activations write
        // "scene: name" lines, which tests count to detect reloads.
        EngineHost.SceneActivated += name => screen.WriteLine("scene: " + name);
    }

    protected void Open(string scene) { EngineHost.LoadFirstScene(scene); }

    /// <summary>
    /// Returns everything written to the screen so far, including earlier commands and scene lines,
    /// and not only this call's output.
    /// </summary>
    protected string Do(params string[] lines)
    {
        foreach (string line in lines) Runner.Execute(line, screen);
        return screen.ToString();
    }

    /// <summary>
    /// Uses a fresh writer, so the result holds only the runner's current view, unlike Do.
    /// </summary>
    protected static string Show()
    {
        var shown = new StringWriter();
        Runner.Show(shown);
        return shown.ToString();
    }

    /// <summary>
    /// Returns null when no object has that name.
    /// </summary>
    protected static T Get<T>(string name) where T : class { return GameObject.Find(name)?.GetComponent<T>(); }
    protected static PHreferences Prefs { get { return PHreferences.instance; } }
    protected static GameManager Game { get { return GameManager.instance; } }
    protected static string Scene { get { return SceneManager.GetActiveScene().name; } }
    protected static PHPlayerController Player { get { return Get<PHPlayerController>("Player"); } }
    protected static Rigidbody2D Body { get { return Get<Rigidbody2D>("Player"); } }
    protected static OptionsManager Options { get { return InGameMenus.instance.GetComponent<InGameMenuManager>().optionsMenu.GetComponent<OptionsManager>(); } }

    /// <summary>Holds right until the gong ends play.</summary>
    protected void WalkToGong()
    {
        // Sends at most 500 one-step RightArrow commands and stops as soon as the state leaves
        // GAME. A level whose gong is not reached in that many steps fails the IDLE check.
        for (int i = 0; i < 500 && Game.gameState == GameManager.GameState.GAME; i++) Do("1 RightArrow");
        Assert.Equal(GameManager.GameState.IDLE, Game.gameState);
    }

    public void Dispose()
    {
        // Errors are copied before Reset, and the Empty check comes last, so the folder is deleted
        // even when the assertion throws.
        var errors = EngineHost.errors.ToList();
        EngineHost.Reset();
        Directory.Delete(folder, true);
        Assert.Empty(errors);
    }
}
