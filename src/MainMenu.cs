/*
 * Mirrors the shared field settings from SimulationSettings into text fields and sliders on entry.
 * User edits go back through per-field handlers that parse, clamp and store each value. Upper
 * limits come from serialized fields, and text that fails to parse leaves the stored setting
 * unchanged. The menu also routes to the other menus, moving the field camera where needed, and
 * records the repetition count for a run. Start calls OnEnter once, so the menu appears populated
 * at launch.
 */
using UnityEngine;
using TMPro;
using UnityEngine.InputSystem;
public class MainMenu : IGameMenu
{
    public XYScroller tileDimensions;
    public CameraTrack fieldCam;

    /// <summary>
    /// Taken from SimulationSettings.Instance in Awake; every handler below writes through this
    /// reference.
    /// </summary>
    FieldSettings settings;

    public IGameMenu knightSettings, archerSettings, archerPlacement, resultsMenu;
    public bool camSet = false;
    public TMP_InputField padding, scrumDistance, knightRows, knightCols, repetitions;

    /// <summary>
    /// Persists between visits so that OnEnter can show the last accepted count; it starts at 1.
    /// </summary>
    private int repetitionsInput = 1;
    [SerializeField] private float maxScrum;
    [SerializeField] private int maxPad;
    [SerializeField] private int maxKnightRows, maxKnightCols;


    void Awake()
    {
        settings = SimulationSettings.Instance.fieldSettings;
    }
    void Start()
    {
        OnEnter();
    }

    public override void OnEnter()
    {
        gameObject.SetActive(true);
        SetCamera();
        padding.text = settings.padding.ToString();
        scrumDistance.text = settings.scrumDistanceMeters.ToString();
        knightRows.text = settings.knightFormationDepth.ToString();
        knightCols.text = settings.knightFormationWidth.ToString();
        repetitions.text = repetitionsInput.ToString();
        tileDimensions.SetValues();
        SimulationSettings.Instance.Reset();


    }

    public override void OnExit()
    {
        fieldCam.DisableAutoMove();
        // Cleared on exit, so SetCamera has to run again before camSet reads true.
        camSet = false;
        gameObject.SetActive(false);
    }

    public void SetCamera()
    {
        fieldCam.SetCameraFieldRotation();
        camSet = true;
    }

    public bool ValidateInputs()
    {

        return true;
    }

    public void Simulate()
    {
        // The completed count goes back to 0 and the last accepted repetition count is scheduled.
        SimulationSettings.Instance.trialsCompleted = 0;
        SimulationSettings.Instance.trialsScheduled = repetitionsInput;
    }

    public void ActivateKnightSettings()
    {
        SwitchMenu(knightSettings);

    }

    public void ActivateArcherSettings()
    {
        SwitchMenu(archerSettings);
    }

    public void ActivateArcherPlacement()
    {
        // The camera moves to the archer view before the switch happens.
        fieldCam.SetCameraArcherView();
        SwitchMenu(archerPlacement);
    }

    public void ActivateResultsMenu()
    {
        SwitchMenu(resultsMenu);
    }
    public void ExitProgram()
    {
        Application.Quit();
    }


    /// <summary>
    /// This is the typed-text path: the value is stored as entered, with no scaling or limit.
    /// </summary>
    public void ValidateCellWidth(string input)
    {
        if (float.TryParse(input, out float value))
        {
            settings.cellWidth = value;
        }
    }

    public void UpdateCellWidth(float value)
    {
        // The slider path maps a 0..1 position through ConvertX. For example, with minX 0 and maxX
        // 10, a slider value of 0.25 stores 2.5.
        settings.cellWidth = tileDimensions.ConvertX(value);
    }

    public void ValidateCellLength(string input)
    {
        if (float.TryParse(input, out float value))
        {
            // Length always goes through UpdateCellLength instead of a direct field write, on both
            // the typed and the slider path.
            settings.UpdateCellLength(value);
        }
    }

    public void UpdateCellLength(float value)
    {
        settings.UpdateCellLength(tileDimensions.ConvertY(value));
    }

    public void ValidateFormationWidth(string input)
    {
        if (int.TryParse(input, out int value))
        {
            // There is only an upper bound. With maxKnightCols 8, an input of 12 stores 8 and
            // rewrites the field to "8", while zero or negative values pass through unchanged.
            if (value > maxKnightCols)
            {
                value = maxKnightCols;
                knightCols.text = value.ToString();
            }
            settings.knightFormationWidth = value;
        }
    }

    public void ValidateFormationDepth(string input)
    {
        if (int.TryParse(input, out int value))
        {
            // Same clamp as the formation width, using maxKnightRows.
            if (value > maxKnightRows)
            {
                value = maxKnightRows;
                knightRows.text = value.ToString();
            }
            settings.knightFormationDepth = value;
        }
    }

    public void ValidatePadding(string input)
    {
        if (int.TryParse(input, out int value))
        {
            // Same clamp as the formation width, using maxPad.
            if (value > maxPad)
            {
                value = maxPad;
                padding.text = maxPad.ToString();
            }
            settings.padding = value;
        }
    }

    public void ValidateScrum(string input)
    {
        if (float.TryParse(input, out float value))
        {
            // A float clamp against maxScrum; the result is stored through SetScrumDistance.
            if (value > maxScrum)
            {
                value = maxScrum;
                scrumDistance.text = value.ToString();
            }
            settings.SetScrumDistance(value);
        }
    }

    public void ValidateRepetitions(string input)
    {
        if (int.TryParse(input, out int value))
        {
            // Repetitions have only a lower bound: 0 or -3 becomes 1 and the field shows "1". The
            // value is stored in both places, so a later Simulate call schedules the same count.
            if (value <= 0)
            {
                repetitions.text = "1";
                value = 1;
            }
            SimulationSettings.Instance.trialsScheduled = value;
            repetitionsInput = value;
        }
    }
}
