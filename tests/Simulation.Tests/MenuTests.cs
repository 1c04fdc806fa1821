/*
 * Checks the main menu as the program starts and the settings that its fields write. It covers the
 * default field values and the camera circling the field, and shows that typed and scrolled
 * entries are clamped to maxima while unreadable ones are ignored. It also checks that each menu
 * button switches to its own screen and back, that the settings panel applies only the fields that
 * were filled, and that Exit raises Application.quitting.
 */
using UnityEngine;
using Xunit;

public class MenuTests : SceneTest
{
    [Fact]
    public void Start_ShowsFieldSettings_AndCameraCirclesTheField()
    {
        Assert.Contains("text: 2;", Show("Main/Padding"));
        Assert.Contains("text: 150;", Show("Main/Scrum"));
        Assert.Contains("text: 3;", Show("Main/Rows"));
        Assert.Contains("text: 10;", Show("Main/Columns"));
        Assert.Contains("text: 1;", Show("Main/Repetitions"));
        Assert.Contains("text: 3;", Show("Main/Cell/Y"));
        // The values used for display are the CellValues component on the object named Simulation.
        Assert.Same(Find<CellValues>("Simulation"), SimulationSettings.Instance.displayValues);

        Transform camera = Camera.main.transform;
        Vector3 before = camera.position;
        // Over 50 frames the camera moves about 20 m along its path around the field.
        Run("frames 50");
        Assert.Equal(20f, Vector3.Distance(before, camera.position), 1);
        // The field's centre: 14 by 53 cells of 2 by 3 m, from half a cell before the origin
        Vector3 centre = new Vector3(13, 0, 78);
        // While it moves, the camera keeps facing the field's centre to within a degree.
        Assert.True(Vector3.Angle(camera.forward, centre - camera.position) < 1);
    }

    [Fact]
    public void MainMenu_EditsSetSettings_ClampToMaxima_AndIgnoreBadEntries()
    {
        // Padding 99 is clamped to 20, Rows "abc" leaves 3, and Repetitions 0 shows and schedules
        // 1. Scrum 60 is typed while cells are 3 m long and gives 20 tiles. Cell length 4 is
        // applied afterwards and recomputes the tiles to 60 / 4 = 15.
        Run("type Main/Padding 99", "type Main/Rows abc", "type Main/Repetitions 0", "type Main/Scrum 60", "type Main/Cell/Y 4");

        Assert.Equal(20, FieldSettings.padding);
        Assert.Contains("text: 20;", Show("Main/Padding"));
        Assert.Equal(3, FieldSettings.knightFormationDepth);
        Assert.Contains("text: 1;", Show("Main/Repetitions"));
        Assert.Equal(1, SimulationSettings.Instance.trialsScheduled);
        Assert.Equal(4f, FieldSettings.cellLength);
        Assert.Equal(15, FieldSettings.scrumDistanceTiles);

        // One scroll step of the X bar sets the cell width to 10 and writes it back to the X
        // field.
        Run("scroll Main/Cell/XBar 1");
        Assert.Equal(10f, FieldSettings.cellWidth);
        Assert.Contains("text: 10;", Show("Main/Cell/X"));

        // Scrum distance is capped at 300 m.
        Run("type Main/Scrum 400");
        Assert.Equal(300f, FieldSettings.scrumDistanceMeters);

        // past the bar's end, as X does, the field keeps what was typed
        Run("type Main/Cell/Y 12", "type Main/Cell/X abc");
        Assert.Contains("text: 12;", Show("Main/Cell/Y"));
        Assert.Equal(12f, FieldSettings.cellLength);
        // The scroller reports 1 for X after the unreadable X entry and the typed 12 for Y.
        Assert.Equal(new Vector2(1, 12), Find<XYScroller>("Main/Cell").GetValues());
    }

    [Theory]
    [InlineData("KnightScreen", "Knights/Back")]
    [InlineData("ArcherScreen", "Archers/Back")]
    [InlineData("PlacementScreen", "Placement/Back")]
    [InlineData("ResultScreen", "Results/Back")]
    [InlineData("SettingsScreen", "Settings/Back")]
    public void MenuButtons_SwitchToTheirScreenAndBack(string button, string back)
    {
        Run("click Main/" + button);
        // An inactive object is not found, so Active is false for a hidden screen.
        Assert.False(Active("Main"));
        Assert.True(Active(back));

        Run("click " + back);
        Assert.True(Active("Main"));
        Assert.False(Active(back));
    }

    [Fact]
    public void SettingsPanel_AppliesFilledFields_AndLeavesEmptyOnes()
    {
        // Depth and padding are left empty, so they keep 3 and 2. Scrum on this panel is in tiles,
        // not metres, and sets scrumDistanceTiles to 12.
        Run("click Main/SettingsScreen", "type Settings/Width 6", "type Settings/Scrum 12", "type Settings/Speed 10", "type Settings/Trials 3", "click Settings/Apply");

        Assert.Equal(6, FieldSettings.knightFormationWidth);
        Assert.Equal(3, FieldSettings.knightFormationDepth);
        Assert.Equal(2, FieldSettings.padding);
        Assert.Equal(12, FieldSettings.scrumDistanceTiles);
        Assert.Equal(10f, FieldSettings.horseSpeed);
        Assert.Equal(3, SimulationSettings.Instance.trialsScheduled);

        Run("click Settings/Back");
        // The width set here appears as the main menu's column count after returning.
        Assert.Contains("text: 6;", Show("Main/Columns"));
    }

    [Fact]
    public void Exit_QuitsTheProgram()
    {
        bool quit = false;
        System.Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        Run("click Main/Exit");
        // The handler is removed before the assert, so it cannot outlive this test.
        Application.quitting -= onQuit;
        Assert.True(quit);
    }
}
