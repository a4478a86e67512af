using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test is a fresh run of the game stand-in with the mod, driven by the start's commands.
public class LevelModTests
{
    static readonly string Sample = Path.GetFullPath("../../../../sample");
    readonly StringWriter log = new StringWriter();

    public LevelModTests()
    {
        // Start resets the engine but not these statics or PlayerPrefs, so each test clears them
        // here.
        LevelLoaderSetup.Enabled = false;
        LevelLoader.LevelLoaded = false;
        LevelLoader.FixedPlayer = false;
        PlayerPrefs.DeleteKey("CurLevel");
        PlayerPrefs.DeleteKey("targetScene");
        Console.SetOut(log);
    }

    static string Play(string data, params string[] commands)
    {
        var screen = Program.Start(data);
        foreach (var command in commands)
        {
            screen = Program.Command(command);
        }
        return screen;
    }

    static string Levels(string content, params string[] names)
    {
        var data = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(data, "Levels"));
        foreach (var name in names)
        {
            File.WriteAllText(Path.Combine(data, "Levels", name), content);
        }
        return data;
    }

    static string Where(string name) => GameObject.Find(name).transform.position.ToString();

    [Fact]
    public void SelectLevelComesFirstAndOpensTheLevelMenuAfterTheDelay()
    {
        Assert.Contains("\nSelect Level\nQuit\n", Play(Sample));
        var fonts = Resources.FindObjectsOfTypeAll<TextMeshProUGUI>().Select(t => t.font).Distinct();
        Assert.Single(fonts);

        Program.Click("Select Level");
        Engine.Frame(17);
        Assert.Null(GameObject.Find("Quit"));
        Assert.Null(GameObject.Find("Level Menu"));
        Engine.Frame(1);
        Assert.Contains("\nPlain.level\nTower.level\nDefault [green]\nPrevious\nNext\nBack\n", Program.Command(""));
    }

    [Fact]
    public void LevelMenuPagesFiveShortenedNamesAtATime()
    {
        var data = Levels("", "g", "b", "f", "e_level_with_a_long_name.level", "d", "c", "a");
        var first = Play(data, "click Select Level");
        // Sorted by name, the first page holds a to e, and the long name is cut to its first 21
        // characters plus an ellipsis.
        Assert.Contains("\na\nb\nc\nd\ne_level_with_a_long_n...\nDefault", first);
        Assert.Equal(first, Program.Command("click Previous"));

        var second = Program.Command("click Next");
        Assert.Contains("\nf\ng\nDefault", second);
        // Next on the last page is ignored because moving on would need (1 + 1) * 5 = 10 < 7,
        // which fails.
        Assert.Equal(second, Program.Command("click Next"));
        Assert.Equal(first, Program.Command("click Previous"));
    }

    [Fact]
    public void ChoosingALevelMarksItStoresItsPathAndShowsItInTheOverlay()
    {
        var screen = Play(Sample, "click Select Level", "click Tower.level");
        Assert.StartsWith("Velradex's Level Mod (2.9)\nLevel: Tower.level\nPlain.level\nTower.level [green]\nDefault\n", screen);
        Assert.Equal(Path.Combine(Sample, "Levels", "Tower.level"), PlayerPrefs.GetString("CurLevel", ""));
    }

    [Fact]
    public void DefaultClearsTheChoiceAndTheOverlayLineAndLoadsNoLevel()
    {
        var screen = Play(Sample, "click Select Level", "click Tower.level", "click Default");
        // The closing parenthesis ends the first overlay line, and the blank line after it is the
        // emptied level line.
        Assert.Contains(")\n\nPlain.level\nTower.level\nDefault [green]\n", screen);
        Assert.Equal("", PlayerPrefs.GetString("CurLevel", null));
        Program.Command("scene Mian");
        Assert.Null(GameObject.Find("startPos"));
    }

    [Fact]
    public void BackShowsTheMainMenuAgain()
    {
        Assert.EndsWith("\nSelect Level\nQuit\n\n", Play(Sample, "click Select Level", "click Back"));
    }

    [Fact]
    public void TheMainMenuKeepsTheChoice()
    {
        var screen = Play(Sample, "click Select Level", "click Tower.level", "scene Loader", "click Select Level");
        Assert.Contains("\nLevel: Tower.level\nPlain.level\nTower.level [green]\n", screen);
    }

    [Fact]
    public void PlayingLoadsTheChosenLevelAtItsStart()
    {
        Play(Sample, "click Select Level", "click Tower.level", "scene Mian");
        Assert.Contains("No save", log.ToString());
        Assert.Equal("(2, 5, 0)", Where("Player"));
        Assert.Equal(new[] { 0f, 4f, 8f }, PoseControl.controlPoints.Select(p => p.x));
    }

    [Fact]
    public void ALevelWithoutStartPosOrSplineKeepsThePlayerAndGetsTheDefaultPoints()
    {
        Play(Levels("Stone 1 1 1", "stone"), "click Select Level", "click stone", "scene Mian");
        Assert.Equal("(1, 1, 1)", Where("Stone"));
        Assert.Equal("(0, 0, 0)", Where("Player"));
        Assert.Equal(new[] { Vector3.zero, Vector3.left }, PoseControl.controlPoints);
    }

    [Fact]
    public void APlayerFarFromTheMapOriginIsPutBackAndTheMapShifts()
    {
        Play(Sample, "click Select Level", "click Tower.level", "scene Mian", "move 10 0 0");
        Assert.Equal("(10, 0, 0)", Where("Player"));
        Program.Command("move 30 0 0");
        Assert.Equal("(0, 0, 0)", Where("Player"));
        // Moving to x 10 leaves the player there, while x 30 sends it back to the origin, so the
        // limit lies between 10 and 30 units.
        Assert.Equal("(-27, -1, 0)", Where("Rock"));
    }

    [Fact]
    public void PlayingAgainLoadsTheLevelFromItsStart()
    {
        Play(Sample, "click Select Level", "click Tower.level", "scene Mian", "move 5 0 0", "scene Loader", "scene Mian");
        Assert.Equal("(2, 5, 0)", Where("Player"));
    }

    [Fact]
    public void AStoredTargetSceneLoadsTheLevelButKeepsThePlayer()
    {
        PlayerPrefs.SetString("CurLevel", Path.Combine(Sample, "Levels", "Tower.level"));
        // A stored targetScene marks the load as coming from a save: the level's objects appear
        // but the player stays at the origin.
        PlayerPrefs.SetString("targetScene", "Saved");
        Play(Sample, "scene Mian");
        Assert.NotNull(GameObject.Find("startPos"));
        Assert.Equal("(0, 0, 0)", Where("Player"));
        Assert.DoesNotContain("No save", log.ToString());
    }
}
