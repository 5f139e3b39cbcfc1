/*
 * Tests the level select, the level buttons, translations and the chosen language. The
 * level-select tests store unlock keys ("levelN" = 1) and score keys before opening the scene.
 * They then read the selected button and the active stage canvas. The translation test fills the
 * table with rows built by Row, queries it, and round-trips it through CSV.
 */
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Theory]
    [InlineData(17, 16, "level17", "stage2")]
    [InlineData(60, 60, "level60", "stage4")]
    [InlineData(1, 1, "level1", "stage1")]
    public void TheLevelSelectFirstPicksTheFurthestUnlockedLevelWithoutAScore(int unlocked, int scored, string selected, string stage)
    {
        // Levels 1 to unlocked are unlocked, and levels 1 to scored have a score. With 17 and 16,
        // level17 is the furthest unlocked level with no score, on stage2. With 60 and 60 every
        // level is scored and level60 is picked.
        for (int i = 1; i <= unlocked; i++) Prefs.SetInt("level" + i, 1);
        for (int i = 1; i <= scored; i++) Prefs.SetInt("level" + i + "score", 10);
        Open("level_select");
        // After 7 steps the scene has made its first selection.
        Do("7");
        Assert.Contains("selected: " + selected + "\n", Show());
        Assert.Equal(stage, Get<LevelSelectManager>("LevelSelectManager").stageCanvas.Single(c => c.activeSelf).name);
    }

    [Fact]
    public void AStageShowsItsCanvasAndSelectsItsFirstLevelOrTheLeftButtonWhenLocked()
    {
        Prefs.SetInt("level16", 1);
        Open("level_select");
        // Only level16 is unlocked past the start, so stage 2 selects it. Stage 3 has no unlocked
        // level, so btn_left is selected, level31 is off, and stage 2's buttons no longer show.
        Do("10", "call LevelSelectManager GoToStage 2", "1");
        Assert.Contains("selected: level16\n", Show());
        Do("call LevelSelectManager GoToStage 3", "10");
        string shown = Show();
        Assert.Contains("selected: btn_left\n", shown);
        Assert.Contains("button level31: off", shown);
        Assert.DoesNotContain("level16", shown);
    }

    [Fact]
    public void LevelButtonsPlayOnlyUnlockedLevelsShowTheirInfoAndLeadBack()
    {
        Prefs.SetInt("level3time", 137);
        Prefs.SetInt("level3score", 500);
        Open("level_select");
        Do("10");
        // Locked level2 has its button off, a click reports that no button can be clicked, and
        // PlayLevel 2 stays on level_select.
        Assert.Contains("button level2: off", Show());
        Assert.EndsWith("no clickable button on level2\n", Do("click level2"));
        Do("call LevelSelectManager PlayLevel 2", "1");
        Assert.Equal("level_select", Scene);
        Prefs.SetInt("level2", 1);
        // Showing a stage again refreshes the buttons, so the level2 unlock stored above now turns
        // its button on.
        Do("call LevelSelectManager GoToStage 2", "call LevelSelectManager GoToStage 1");
        Assert.Contains("button level2: on", Show());
        Messenger.Broadcast<int>("update level info", 3);
        // The level info shows the stored time 137 as 13.7 and the stored score 500.
        Assert.Contains("text level_number: 3\ntext level_time: 13.7\ntext level_score: 500\n", Show());
        // Level 1 opens the intro scene rather than level1.
        Do("click level1", "1");
        Assert.Equal("intro", Scene);
        Boot();
        Open("level_select");
        // After the restart the stored level2 unlock remains, so PlayLevel 2 now loads level2.
        Do("call LevelSelectManager PlayLevel 2", "1");
        Assert.Equal("level2", Scene);
        Do("call HUD LoadLevelSelect", "1", "call LevelSelectManager BackToMainMenu", "1");
        Assert.Equal("mainmenu", Scene);
    }

    /// <summary>
    /// Sets every public field except trKey to the field name minus its last 11 characters, then
    /// the key, then ", too". For example, deTranslation with "play" gives "de play, too".
    /// </summary>
    static Localization.Translation Row(string key)
    {
        var row = new Localization.Translation { trKey = key };
        foreach (FieldInfo field in typeof(Localization.Translation).GetFields().Where(f => f.Name != "trKey"))
            field.SetValue(row, field.Name.Substring(0, field.Name.Length - 11) + " " + key + ", too");
        return row;
    }

    [Fact]
    public void TranslationsAnswerByLanguageAndKeyAndComeBackFromTheirCsv()
    {
        Open("mainmenu");
        var localization = Get<Localization>("LocalizationManager");
        // The two "play" rows give a duplicate key, and the lookup answers with the later row's
        // "Spielen". An unknown language or key returns "".
        localization.translationItem = new[] { Row("play"), Row("quit"), Row("play"), Row("yes, quit") };
        localization.translationItem[2].deTranslation = "Spielen";
        // The quotes and the comma in this value check CSV quoting on the round trip.
        localization.translationItem[3].frTranslation = "\"Oui\", quitter";
        Assert.Equal("Spielen", localization.GetString("de", "play"));
        Assert.Equal("tcn quit, too", localization.GetString("tcn", "quit"));
        Assert.Equal("", localization.GetString("xx", "quit"));
        Assert.Equal("", localization.GetString("en", "missing"));
        string table = JsonConvert.SerializeObject(localization.translationItem);
        Do("call LocalizationManager SaveToCSV");
        localization.translationItem = new Localization.Translation[0];
        Do("call LocalizationManager LoadFromCSV");
        // The JSON from before the save must match the table reloaded into an emptied array, so
        // every row and field survives the CSV.
        Assert.Equal(table, JsonConvert.SerializeObject(localization.translationItem));
    }

    [Fact]
    public void TheLanguageIsEnglishUntilAFlagIsPickedWhichWinsAtTheNextStart()
    {
        Open("mainmenu");
        Do("1");
        // The language is "en" until a flag is broadcast, which changes it at once. After Boot the
        // stored "pl" is used.
        Assert.Equal("en", LocalizationManager.instance.gameLanguage);
        Messenger.Broadcast("custom flag language", "pl");
        Assert.Equal("pl", LocalizationManager.instance.gameLanguage);
        Boot();
        Open("mainmenu");
        Do("1");
        Assert.Equal("pl", LocalizationManager.instance.gameLanguage);
    }
}
