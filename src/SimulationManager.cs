using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The required CellValues becomes the shared display colour set in Start.
/// </summary>
[RequireComponent(typeof(CellValues))]
public class SimulationManager : MonoBehaviour
{
    private Field field;
    public RawImage display;
    public Field3D field3D;
    public Transform hitConfirmationTarget;

    public GameObject archerFormation;
    private SimulationSettings settings;

    // Variables for updating at intervals; 5 runs/sec
    public float updateInterval = 0.2f;
    private float timer;

    // Flag to check if the test is done
    private bool complete;
    private bool active;
    public int displayHeight;
    public int displayWidth;

    public GameObject DefaultUI;
    
    void Awake()
    {
        settings = SimulationSettings.Instance;
        // The shooting range scene is loaded additively, so its ShootingRangeManager coexists with
        // this scene.
        SceneManager.LoadScene("ShootingRange", LoadSceneMode.Additive);
    }

    void Start()
    {
        settings.displayValues = GetComponent<CellValues>();
        // Must precede SetupSimulationDisplay, which sizes the display through
        // GetDisplayDimensions.
        settings.SetDisplayConstraints(displayWidth, displayHeight);
        settings.hitConfirmationTarget = hitConfirmationTarget;
        // Initialize the field with width and length
        field = new Field(field3D);
        settings.SetField(field);

        // Set up the display image
        SetupSimulationDisplay();

        timer = updateInterval;
        complete = false;
        active = false;
        // Removed in OnDestroy so the static event never calls a destroyed manager.
        SimulationSettings.OnReset += SetupNewSimulation;
        DefaultUI.SetActive(true);
    }

    private void OnDestroy() 
    {
        SimulationSettings.OnReset -= SetupNewSimulation;
    }

    void Update()
    {
        // Runs every frame, even while idle, so field size changes show up at once.
        UpdateFieldDimensions();

        // Skip update if done fighting or the simulation is not actively running
        if (complete || !active)
        {
            return;
        }

        // Update timer
        timer -= Time.deltaTime;

        // When timer reeaches 0, reset timer, update knight positions, and check if the test is done
        if (timer < 0f)
        {
            // Adding the interval keeps the average rate. A 0.25 s frame leaves timer at -0.05 +
            // 0.2 = 0.15. At most one step runs per frame.
            timer += updateInterval;
            field.TestBarrage();
            field.MoveKnights();
            complete = field.checkComplete();
        }

        // Save Results and log final statistics
        if (complete)
        {
            // DoneScheduledTrials reads trialsCompleted, which CreateSavePath increments.
            SaveResult();
            Debug.Log("It's over!");
            Debug.Log($"Alive: {field.alive}");
            Debug.Log($"Arrows Fired: {field.GetArrowsFired()}");
            
            if (!settings.DoneScheduledTrials())
            {
                // When all trials are done, complete stays true and Update idles until
                // BeginSimulation.
                RestartSimulation();
            }
        }
    }

    public void SetupNewSimulation()
    {
        field.Reset();
        timer = updateInterval;
        complete = false;
        active = false;
    }

    // Sets up the display image by creating a new Texture2D
    private void SetupSimulationDisplay()
    {
        display.texture = field.displayImage;
        display.rectTransform.sizeDelta = SimulationSettings.Instance.GetDisplayDimensions(field.width, field.length);
    }

    public void BeginSimulation()
    {
        // Resumes a paused run, or starts a fresh one if the last run completed.
        if (!complete)
        {
            active = true;
        }
        else
        {
            RestartSimulation();
        }
    }

    public void StopSimulation()
    {
        active = false;
    }

    public void RestartSimulation()
    {
        complete = false;
        active = true;
        field.Reset();
        timer = updateInterval;
    }

    public void SaveResult()
    {
        // Create a new Result instance and save it to a file
        Result.Save(field);
    }

    public Formation CreateArcherFormation()
    {
        GameObject formationHolder = Instantiate(archerFormation, field3D.transform);
        // Centred across the field width, 5 units beyond its far end, turned to face back toward
        // the field.
        formationHolder.transform.position = field3D.transform.position + new Vector3(field3D.scale.x * field.width / 2, 0, field3D.scale.y * field.length + 5f);
        formationHolder.name = "Archer Formation";
        formationHolder.transform.rotation = Quaternion.LookRotation(Vector3.back);
        return formationHolder.GetComponent<Formation>();
    }

    /// <summary>
    /// Both start at 0, so the first Update triggers a dimension update unless the field is 0 by 0.
    /// </summary>
    int checkWidth;
    int checkLength;
    private bool CheckFieldDimensionChanges()
    {
        (int width, int length) = settings.fieldSettings.GetFieldDimensions();
        if (width != checkWidth || length != checkLength)
        {
            checkWidth = width;
            checkLength = length;
            return true;
        }
        return false;
    }

    private void UpdateFieldDimensions()
    {
        if (CheckFieldDimensionChanges())
        {
            field.UpdateFieldDimensions();
        }
    }
}
