using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the scene through the example as the program starts, with runs saved to a folder of its own.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected SceneTest()
    {
        Engine.Clear();
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        UnityEngine.Random.InitState(7);
        Scene.Build();
        Run("frames 1");
    }

    public void Dispose()
    {
        Engine.Clear();
        Directory.Delete(Application.persistentDataPath, true);
    }

    protected static FieldSettings FieldSettings => SimulationSettings.Instance.fieldSettings;
    protected static ArcherSettings ArcherSettings => SimulationSettings.Instance.archerFormationSettings;

    protected static string Run(params string[] lines)
    {
        return string.Join("\n", lines.Select(Commands.Run).Where(output => output != ""));
    }

    protected static string Show(string path) => Run("show " + path);

    protected static T Find<T>(string path) => GameObject.Find(path).GetComponent<T>();

    protected static bool Active(string path) => GameObject.Find(path) != null;

    /// <summary>A short field (30 m to the line), one mirrored formation placed, then the runs.</summary>
    protected static void Simulate(int repetitions)
    {
        Run("type Main/Scrum 30", "type Main/Repetitions " + repetitions, "click Main/PlacementScreen", "toggle Placement/Mirror on",
            "click Placement/Place", "click Placement/Back", "click Main/Simulate", "frames 400");
    }
}
