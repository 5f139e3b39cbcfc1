/*
 * Checks level play through GameTest: reaching the gong, the stored records and the end dialog,
 * the HUD readouts, and scene changes from the dialog and the HUD. It also covers menu state
 * across loads, death echoes, the level timer, and saves across restarts. Numbers passed to Do are
 * runner steps. A lone "1" after a load call gives the load one step to take effect.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    [Fact]
    public void TheGongEndsANumberedLevelKeepsItsRecordsAndShowsTheDialogTwoSecondsLater()
    {
        Open("level3");
        // The how-to-play dialog is opened before the gong so the test can check that ending the
        // level closes it.
        Options.howtoplayDialog.SetActive(true);
        WalkToGong();
        int time = Game.levelTime;
        Assert.False(Options.howtoplayDialog.activeSelf);
        // Finishing level3 unlocks level4 by storing 1. The score is 1000000 divided by levelTime
        // in integer division, so a time of 137 gives 7299.
        Assert.Equal(1, Prefs.GetInt("level4"));
        Assert.Equal(1000000 / time, Prefs.GetInt("level3score"));
        Assert.Equal(time, Prefs.GetInt("level3time"));
        // At 99 steps after the gong the dialog text is absent. One more step, the two-second mark
        // of the test's name, shows it.
        Do("99");
        Assert.DoesNotContain("current_time", Show());
        Do("1");
        string shown = Show();
        Assert.Equal(time, Game.levelTime);
        // levelTime is in tenths, so 137 becomes "13" + "." + "7" = "13.7". With no earlier
        // record, the best time equals the current time.
        string clock = time / 10 + "." + time % 10;
        Assert.Contains("text current_time: " + clock + "\ntext best_time: " + clock + "\ntext level_score: " + 1000000 / time, shown);
        Assert.Contains("selected: btn_next_level", shown);
    }

    [Fact]
    public void TheLastLevelUnlocksNothingAndKeepsBetterStoredRecords()
    {
        Open("level60");
        // The stored records beat anything the walk can reach: a huge score and a time of 12
        // tenths. The test expects both to stay.
        Prefs.SetInt("level60score", 999999);
        Prefs.SetInt("level60time", 12);
        Prefs.SetInt("level1score", 5);
        WalkToGong();
        Do("100");
        // Nothing past the last level is unlocked, so the level61 key reads 0.
        Assert.Equal(0, Prefs.GetInt("level61"));
        Assert.Equal(999999, Prefs.GetInt("level60score"));
        Assert.Equal(12, Prefs.GetInt("level60time"));
        // best_time shows the stored 12 as 1.2, while level_score shows this run's own score. The
        // total, 1000004, is 999999 + 5, the two stored scores.
        Assert.Contains("text best_time: 1.2\ntext level_score: " + 1000000 / Game.levelTime + "\ntext total_score: 1000004\n", Show());
    }

    [Fact]
    public void TheGongOnTheRandomLevelReloadsItAfterThreeSeconds()
    {
        Open("level_random");
        WalkToGong();
        // After 149 steps only the first level_random load is on screen. The 150th step reloads
        // it, making two "scene: level_random" lines. The random level stores no score.
        Do("149");
        Assert.Single(screen.ToString().Split("scene: level_random").Skip(1));
        Do("1");
        Assert.Equal(2, screen.ToString().Split("scene: level_random").Length - 1);
        Assert.Equal(0, Prefs.GetInt("level_randomscore"));
    }

    [Fact]
    public void TheHudFollowsHealthStaminaTimeTheDashGlowAndThePissedOffMessage()
    {
        Open("level3");
        // ChangeHealth -30 leaves the health slider at 70. Stamina is checked only after 125
        // further steps, when it must read 100.
        Do("30", "call Player ChangeHealth -30");
        Assert.Contains("slider health_slider: 70\nslider stamina_slider: ", Show());
        Do("125");
        Assert.Contains("slider stamina_slider: 100\n", Show());
        // The dash glow's alpha is near full 7 steps on and back to exactly 0 after 43 more.
        Do("7");
        Assert.InRange(Get<UnityEngine.UI.Image>("dash_glow").color.a, 0.9f, 1f);
        Do("43");
        Assert.Equal(0f, Get<UnityEngine.UI.Image>("dash_glow").color.a);
        // Broadcasting "update time" directly skips the level timer. The HUD formats 137 as 13.7.
        Messenger.Broadcast<int>("update time", 137);
        Assert.Contains("text time_counter: 13.7\n", Show());
        Messenger.Broadcast("show pissed off");
        Assert.Contains("text pissed_off_text: Try again!", Show());
        Assert.Contains("ninja_pissed_off", Get<Animator>("pissed_off").triggers);
    }

    [Fact]
    public void TheDialogLeadsToTheNextLevelTheEndOrTheLevelSelect()
    {
        Open("level7");
        WalkToGong();
        // 100 steps bring up the dialog, and the next-level button then loads level8.
        Do("100", "click btn_next_level", "1");
        Assert.Equal("level8", Scene);
        Do("call HUD LoadLevelSelect", "1");
        Assert.Equal("level_select", Scene);
        // Boot restarts the game so level60 opens fresh. From the last level, LoadNextLevel goes
        // to end_game.
        Boot();
        Open("level60");
        Do("call HUD LoadNextLevel", "1");
        Assert.Equal("end_game", Scene);
    }

    [Fact]
    public void ASceneLoadClosesTheMenusAndALevelPlaysHalfASecondLater()
    {
        Open("level3");
        Do("30");
        // Options are opened in-game with both dialogs shown, so the load below can be checked to
        // hide all three.
        Messenger.Broadcast("show options", GameManager.GameState.INGAME_OPTIONS);
        Options.howtoplayDialog.SetActive(true);
        Options.controllerDialog.SetActive(true);
        Assert.True(Options.gameObject.activeSelf);
        Assert.Equal(GameManager.GameState.INGAME_OPTIONS, Game.gameState);
        Do("call HUD LoadNextLevel", "1");
        Assert.False(Options.gameObject.activeSelf || Options.howtoplayDialog.activeSelf || Options.controllerDialog.activeSelf);
        // The state is forced to IDLE after the load. It stays IDLE through 24 steps and becomes
        // GAME on the next step, the half-second delay.
        Game.gameState = GameManager.GameState.IDLE;
        Do("24");
        Assert.Equal(GameManager.GameState.IDLE, Game.gameState);
        Do("1");
        Assert.Equal(GameManager.GameState.GAME, Game.gameState);
    }

    [Fact]
    public void OptionsReopenedWithinHalfASecondStayOpenAndMenusKeepTheirState()
    {
        Open("level3");
        // Options are reopened right after the load step and held for 30 steps. The delayed switch
        // to GAME does not replace INGAME_OPTIONS, and only Resume sets GAME.
        Do("call HUD LoadNextLevel", "1", "call InGameMenus OptionsShow INGAME_OPTIONS", "30");
        Assert.Equal(GameManager.GameState.INGAME_OPTIONS, Game.gameState);
        Do("click btn_resume");
        Assert.Equal(GameManager.GameState.GAME, Game.gameState);
        Game.gameState = GameManager.GameState.IDLE;
        // Loading the level select and running 50 steps leaves a forced IDLE state unchanged.
        Do("call HUD LoadLevelSelect", "50");
        Assert.Equal(GameManager.GameState.IDLE, Game.gameState);
    }

    [Fact]
    public void ADeathRecordsAnEchoThatARetryPlacesAndAnotherLevelForgets()
    {
        Open("level3");
        Do("80");
        // After 80 steps, previousLevel does not yet name level3. Walking left for 60 steps then
        // dies, and exactly one location is recorded.
        Assert.NotEqual("level3", DeathEchoManager.instance.previousLevel);
        Do("60 LeftArrow");
        Vector3 died = DeathEchoManager.instance.deathEchoLocations.Single();
        // 175 steps later level3 has loaded a second time, and a death echo stands at the recorded
        // x.
        Do("175");
        Assert.Equal(2, screen.ToString().Split("scene: level3").Length - 1);
        Assert.Equal(died.x, GameObject.Find("death_echo(Clone)").transform.position.x);
        // Loading another level removes the echo object and empties the location list.
        Do("call HUD LoadNextLevel", "1");
        Assert.Null(GameObject.Find("death_echo(Clone)"));
        Assert.Empty(DeathEchoManager.instance.deathEchoLocations);
    }

    [Fact]
    public void TheLevelTimerStartsAtLevelStartAndCountsOnlyInPlay()
    {
        Open("level3");
        // The LevelStart collider turns off on the first step, which starts the timer. Later, 24
        // steps give 4 and 51 more give 10.
        Assert.True(Get<BoxCollider2D>("LevelStart").enabled);
        Do("1");
        Assert.False(Get<BoxCollider2D>("LevelStart").enabled);
        Do("24");
        Assert.Equal(4, Game.levelTime);
        Do("1", "50");
        Assert.Equal(10, Game.levelTime);
        // In IDLE the timer holds its value across 50 steps.
        Game.gameState = GameManager.GameState.IDLE;
        int frozen = Game.levelTime;
        Do("50");
        Assert.Equal(frozen, Game.levelTime);
    }

    [Fact]
    public void SavedValuesSurviveARestartAndANewSaveHasLevelOneUnlocked()
    {
        Open("mainmenu");
        // A new save has level1 at 1 and level2 at 0, and an unset string reads as "".
        Assert.Equal(1, Prefs.GetInt("level1"));
        Assert.Equal(0, Prefs.GetInt("level2"));
        Assert.Equal("", Prefs.GetString("customFlagLanguage"));
        // The values are set through runner calls. Boot then restarts on the same save folder,
        // which must keep them.
        Do("call PHreferences SetInt level9 1", "call PHreferences SetString CurrentLevelName Mine");
        Boot();
        Open("mainmenu");
        // Do returns the whole screen, so the text after the last mainmenu scene line is this
        // call's output alone.
        Assert.Equal("GetInt: 1\n", Do("call PHreferences GetInt level9").Split("scene: mainmenu\n").Last());
        Assert.Equal("Mine", Prefs.GetString("CurrentLevelName"));
        Assert.True(Prefs.HasKey("level9"));
    }

    [Fact]
    public void InGameMenusSurviveSceneLoadsAndALeaderboardBelongsToItsScene()
    {
        Open("mainmenu");
        var menus = InGameMenus.instance;
        var leaderboard = LeaderboardManager.instance;
        Assert.NotNull(leaderboard);
        // A second InGameMenus created in mainmenu loses its component within one step, and the
        // original stays the instance.
        var copy = new GameObject("InGameMenus", typeof(InGameMenus));
        Do("1");
        Assert.True(copy.GetComponent<InGameMenus>() == null);
        Assert.Same(menus, InGameMenus.instance);
        // After a load of level_select the menus persist, but the leaderboard instance reads as
        // null.
        UnityEngine.SceneManagement.SceneManager.LoadScene("level_select");
        Do("1");
        Assert.Same(menus, InGameMenus.instance);
        Assert.True(LeaderboardManager.instance == null);
    }
}
