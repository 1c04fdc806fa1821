/*
 * Runs the whole simulation path through the scene: archer placement previews, seeded runs saved
 * to disk, saving and loading settings, paging through results, knight movement, the completion
 * check and archer range. The Field property reads the logical grid of knights and cells, and
 * Field3D reads the component that holds tiles and archer formations. Simulate and SmallField set
 * up a short field through the menu before the asserts.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SimulationTests : SceneTest
{
    /// <summary>
    /// Fetched on every access, so a rebuilt field is always the one read.
    /// </summary>
    static Field Field => SimulationSettings.Instance.GetField();
    static Field3D Field3D => Find<Field3D>("Field");

    [Fact]
    public void Placement_PreviewFollowsSettings_MirrorShows_PlaceAddsBoth()
    {
        // Rows 0 is not applied and the rows stay at 2, so each preview holds 4 × 2 = 8 archers.
        Run("click Main/PlacementScreen", "type Placement/Columns 4", "type Placement/Rows 0", "type Placement/Position/X 0.25",
            "type Placement/Angle/X 30", "toggle Placement/Mirror on", "frames 1");

        Formation[] previews = Field3D.GetComponentsInChildren<Formation>();
        Assert.Equal(2, previews.Length);
        Assert.Equal(2, ArcherSettings.rows);
        Assert.All(previews, preview => Assert.Equal(8, preview.archers.Count));
        // 14 cells of 2 m from -1 m; 5 m behind the scrum line at 53 x 3 - 1.5 m
        Assert.Equal(new Vector3(6, 0, 162.5f), previews[0].transform.position);
        Assert.Equal(new Vector3(20, 0, 162.5f), previews[1].transform.position);
        // An angle of 30 turns the preview 150 degrees from forward, 30 from straight back. The
        // mirror reverses the sideways part of its facing.
        Assert.Equal(150f, Vector3.Angle(previews[0].transform.forward, Vector3.forward), 2);
        Assert.Equal(-previews[0].transform.forward.x, previews[1].transform.forward.x, 4);

        Run("click Placement/Place");
        // Place keeps the very preview objects as the placed formations.
        Assert.Equal(previews, Field3D.archerFormations);
        // and the next preview with its mirror
        Assert.Equal(4, Field3D.GetComponentsInChildren<Formation>().Length);
        // a new formation faces back towards the knights
        Assert.Equal(0f, Vector3.Angle(Vector3.back, Find<SimulationManager>("Simulation").CreateArcherFormation().transform.forward), 2);
    }

    [Fact]
    public void Simulate_SavesEachSeededRun_AndTheNextStartsAfresh()
    {
        var log = new StringWriter();
        // Console output is captured so that each run's "Arrows Fired" line can be counted.
        System.Console.SetOut(log);
        Simulate(2);

        // Each test has its own temporary data path, so the two runs share a single folder.
        string folder = Directory.GetDirectories(Application.persistentDataPath).Single();
        Assert.Equal(new[] { "Run_1.dat", "Run_2.dat", "settings.dat" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f));
        Assert.Equal(2, Regex(log.ToString(), "Arrows Fired: [1-9]"));
        Assert.Contains(Field.knights, knight => knight.horseInjuries > 0);
        Knight dead = Field.knights.First(knight => !knight.alive);
        Texture2D picture = (Texture2D)Find<UnityEngine.UI.RawImage>("Display/Image").texture;
        // The display texture holds one pixel per cell, and a dead knight's cell is painted with
        // the dead colour.
        Assert.Equal(SimulationSettings.Instance.displayValues.dead, picture.GetPixel(dead.position.x, dead.position.y));

        Run("click Display/Back");
        // Going back resets the field: all 30 knights are alive and mounted in the first three
        // rows.
        Assert.Equal(30, Field.alive);
        Assert.All(Field.knights, knight => Assert.True(knight.position.y < 3 && knight.horse));

        Run("type Main/Columns 12", "frames 1");
        // 12 columns plus 2 × 2 padding gives 16. 30 m over 3 m cells is 10 tiles, plus 3 rows
        // gives 13.
        Assert.Equal((16, 13), (Field.width, Field.length));
        Assert.Equal(16, picture.width);
        // A tile at index (13, 20) still exists after the resize, but it is inactive.
        Assert.False(Field3D.tiles[13, 20].gameObject.activeSelf);

        // every tile made is destroyed, none was made at (15, 20)
        Field3D.DestroyTiles();
        // Unity's == treats destroyed objects as null, so a destroyed tile and a never-made one
        // compare alike.
        Assert.True(Field3D.tiles[13, 20] == null && Field3D.tiles[15, 0] == null);
    }

    [Fact]
    public void SavedSettings_AreReadBackByLoad()
    {
        Run("type Main/Columns 7", "type Main/Scrum 45");
        SimulationSettings.Instance.SaveSettings();
        FieldSettings loaded = FieldSettings.Load(SimulationSettings.Instance.saveDirectory);
        // 45 m over 3 m cells is saved as 15 tiles, alongside the metres.
        Assert.Equal((7, 3, 15, 45f), (loaded.knightFormationWidth, loaded.knightFormationDepth, loaded.scrumDistanceTiles, loaded.scrumDistanceMeters));

        // a file holding something the program never saves is refused, not built
        using (FileStream file = File.Create(Path.Combine(SimulationSettings.Instance.saveDirectory, "settings.dat")))
        {
#pragma warning disable SYSLIB0011
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(file, new List<string> { "7" });
#pragma warning restore SYSLIB0011
        }
        Assert.Throws<System.Runtime.Serialization.SerializationException>(() => FieldSettings.Load(SimulationSettings.Instance.saveDirectory));
    }

    /// <summary>
    /// Counts the matches of the pattern in the captured text.
    /// </summary>
    static int Regex(string text, string pattern) => System.Text.RegularExpressions.Regex.Matches(text, pattern).Count;

    [Fact]
    public void Results_ShowRunsPageThroughThem_AndToggleHeatmaps()
    {
        Simulate(2);
        Run("click Display/Back", "click Main/ResultScreen");

        // The run folder's entry begins with 3x10_, the default rows and columns.
        Assert.Contains("options: 0: 3x10_", Show("Results/Runs"));
        Assert.Matches(@"Simulation 1/2<br>Surviving Knights: \d+/30", Show("Results/Label"));
        Run("click Results/Next");
        Assert.Contains("Simulation 2/2", Show("Results/Label"));
        Run("click Results/Next", "click Results/Previous");
        Assert.Contains("Simulation 1/2", Show("Results/Label"));

        // Dead switches to a heatmap that has a gradient legend, and a second click returns to the
        // run view without it.
        Run("click Results/Dead");
        Assert.Contains("Heatmap<br>Dead", Show("Results/Label"));
        Assert.True(Active("Results/Gradient"));
        Run("click Results/Dead");
        Assert.Contains("Simulation 1/2", Show("Results/Label"));
        Assert.False(Active("Results/Gradient"));

        // a folder with settings and no runs yet
        string folder = Directory.GetDirectories(Application.persistentDataPath).Single();
        // The copy holds settings.dat but no run files.
        Directory.CreateDirectory(folder + "_empty");
        File.Copy(Path.Combine(folder, "settings.dat"), Path.Combine(folder + "_empty", "settings.dat"));
        Run("click Results/Back", "click Main/ResultScreen");
        // The dropdown index of the new folder is found by its suffix, not assumed.
        int empty = Find<TMPro.TMP_Dropdown>("Results/Runs").options.FindIndex(option => option.text.EndsWith("_empty"));
        Run($"choose Results/Runs {empty}", "click Results/Load");
        // With no runs, the label reads 0/0.
        Assert.Contains("Simulation 0/0", Show("Results/Label"));

        Run("click Results/Back");
        Assert.True(Active("Main"));
    }

    /// <summary>One knight column (padding 1, so three cells wide), two deep, 30 m to the line.</summary>
    static void SmallField()
    {
        // Width is 1 column plus 1 padding each side, 3. Length is 30 / 3 = 10 tiles plus 2 rows,
        // 12.
        Run("type Main/Columns 1", "type Main/Padding 1", "type Main/Rows 2", "type Main/Scrum 30", "frames 1");
    }

    [Fact]
    public void Knights_StepForwardElseDiagonally_NeverIntoKnightsOrBodies_OnFootEveryOtherStep()
    {
        SmallField();
        Knight back = Field.cells[1, 0].knight, front = Field.cells[1, 1].knight;
        // Bodies at (1, 2) and (0, 2) block the front knight's forward step and left diagonal, so
        // it steps to (2, 2). The back knight moves up into (1, 1), which the front knight left in
        // the same step.
        Field.cells[1, 2].body = true;
        Field.cells[0, 2].body = true;

        Field.MoveKnights();
        Assert.Equal((2, 2), front.position);
        Assert.Equal((1, 1), back.position);

        // With (1, 3) and (2, 3) blocked and no column 3, the front knight cannot move. The back
        // knight is walled in by the bodies and the front knight.
        Field.cells[2, 3].body = true;
        Field.cells[1, 3].body = true;
        back.horse = false;
        Field.MoveKnights();
        Assert.Equal((2, 2), front.position);
        Assert.Equal((1, 1), back.position);
        Field.MoveKnights();
        Assert.Equal((1, 1), back.position);
        // With neither knight able to move, checkComplete reports true.
        Assert.True(Field.checkComplete());
    }

    [Fact]
    public void Run_IsComplete_WhenAllLivingReachTheLine_OrNoneAreLeft()
    {
        SmallField();
        Knight back = Field.cells[1, 0].knight, front = Field.cells[1, 1].knight;
        Assert.False(Field.checkComplete());

        // One knight on the last row is not enough while another living knight is short of it.
        front.position = (1, Field.length - 1);
        Assert.False(Field.checkComplete());
        back.alive = false;
        // Once the straggler is dead, every living knight is on the line.
        Assert.True(Field.checkComplete());

        front.position = (1, 1);
        front.alive = false;
        // With no knights alive, the run is complete wherever they stand.
        Assert.True(Field.checkComplete());
    }

    [Fact]
    public void Archers_ShootOnlyKnightsWithinRange()
    {
        // Places one formation with the default placement settings.
        Run("click Main/PlacementScreen", "click Placement/Place", "click Placement/Back");
        // Knights 156 m and more away; a 100 g arrow from a 70 lbf bow (38 m/s) carries 147 m
        ArcherSettings.projectileMassIndex = 2;
        ArcherSettings.drawWeightIndex = new List<int> { 0 };
        // Changed settings reach the formations only through this call, before the barrage.
        Field3D.UpdateArcherSettings();
        Field.TestBarrage();
        Assert.Equal(0, Field.GetArrowsFired());

        ArcherSettings.projectileMassIndex = 0;
        // The lighter arrow now carries far enough, but a range of 150 m still falls short of 156.
        ArcherSettings.maxRange = 150;
        Field3D.UpdateArcherSettings();
        Field.TestBarrage();
        Assert.Equal(0, Field.GetArrowsFired());

        // A 120 m scrum brings the knights within reach, and 20 arrows are fired.
        Run("type Main/Scrum 120", "frames 1");
        Field.TestBarrage();
        Assert.Equal(20, Field.GetArrowsFired());
    }
}
