/*
 * Holds the settings that the menus and the simulation use, as a lazily created singleton kept
 * across scene loads. It also counts completed trials against the scheduled number and sizes the
 * on-screen field display to fit within a maximum box. After each reset, the first save path
 * requested creates a timestamped folder under the persistent data path and writes the field
 * settings into it. Every save path request, that first one included, numbers the next run file.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class SimulationSettings : MonoBehaviour
{
    // Singleton
    private static SimulationSettings instance;
    public static SimulationSettings Instance
    {
        get
        {
            // Nothing but this getter assigns instance, so a SimulationSettings placed in a scene
            // is not used; the first access creates a fresh object.
            if (instance == null)
            {
                instance = new GameObject().AddComponent<SimulationSettings>();
                instance.gameObject.name = "Simulation Settings";
                DontDestroyOnLoad(instance);
            }
            return instance;
        }
    }

    public delegate void SimulationReset();
    public static event Action OnReset;

    public CellValues displayValues;
    public int trialsScheduled;
    public int trialsCompleted;
    public Transform hitConfirmationTarget;
    public string saveDirectory = "";

    private int maxDisplayHeight = 400;
    private int maxDisplayWidth = 900;
    private Field field;

    // objects for scriptable objects
    public FieldSettings fieldSettings = new FieldSettings();
    public ArcherSettings archerFormationSettings = new ArcherSettings();

    void Start()
    {
        trialsCompleted = 0;
        if (displayValues == null)
        {
            // Adds a CellValues to this object when none was assigned before Start runs.
            displayValues = instance.gameObject.AddComponent<CellValues>();
        }
    }

    public void SetDisplayConstraints(int maxWidth, int maxHeight)
    {
        maxDisplayWidth = maxWidth;
        maxDisplayHeight = maxHeight;
    }

    public Vector2 GetDisplayDimensions(int width, int length)
    {
        float displayWidth;
        float displayHeight;
        // The longer side is set to its maximum and the other is scaled by the aspect ratio: width
        // 50 and length 100 with a maximum height of 400 give 200 by 400.
        if (length > width)
        {
            displayHeight = maxDisplayHeight;
            displayWidth = displayHeight*((float)width/length);
        }
        else
        {
            displayWidth = maxDisplayWidth;
            displayHeight = displayWidth*((float)length/width);
        }
        return new Vector2(displayWidth, displayHeight);
    }

    public void Reset()
    {
        trialsCompleted = 0;
        saveDirectory = "";
        // Clearing saveDirectory makes the next save create a new folder, and subscribers such as
        // the simulation's SetupNewSimulation reset their field.
        OnReset?.Invoke();
    }

    public bool DoneScheduledTrials()
    {
        // With trialsScheduled at 0 or below this is true from the start.
        return trialsCompleted >= trialsScheduled;
    }

    private string CreateSaveDirectory()
    {
        string time = DateTime.Now.ToString("yy-MM-dd-HHmmssff");
        // Folder names begin with the knight formation depth and width, followed by the time to
        // hundredths of a second.
        string directory = string.Format("{0}x{1}_{2}", fieldSettings.knightFormationDepth, fieldSettings.knightFormationWidth, time);
        directory = Path.Combine(Application.persistentDataPath, directory);
        Directory.CreateDirectory(directory);
        return directory;
    }

    public string CreateSavePath(Field field)
    {
        if (string.IsNullOrEmpty(saveDirectory))
        {
            SaveSettings();
        }

        // trialsCompleted is incremented before formatting, so runs are numbered from 1 and the
        // count rises with every path requested. Because saveDirectory is already rooted,
        // Path.Combine drops the leading data path, and the names start with R, which is the
        // prefix ResultDisplay loads.
        return Path.Combine(Application.persistentDataPath, saveDirectory, string.Format("Run_{0}.dat", ++trialsCompleted));
    }

    public void SaveSettings()
    {
        saveDirectory = CreateSaveDirectory();

        string path = Path.Combine(saveDirectory, "settings.dat");
        FileStream file = File.OpenWrite(path);
        (new BinaryFormatter()).Serialize(file, fieldSettings);
        file.Close();
    }

    public void LoadPreviousSettings(string directory)
    {
        fieldSettings = FieldSettings.Load(directory);
    }

    public float GetTimestep()
    {
        Vector2 size = fieldSettings.GetCellDimensions();
        // The time a horse takes to cross one cell's length: the cell's y size divided by the
        // horse speed.
        return size.y/fieldSettings.horseSpeed;
    }

    public void SetField(Field field)
    {
        this.field = field;
    }

    public Field GetField()
    {
        return field;
    }
}
