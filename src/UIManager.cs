/*
 * Switches among the main menu, simulation, results and settings canvases, and each Set method
 * leaves exactly one of the four showing. Every switch also starts or stops the SimulationManager
 * on the same GameObject, which RequireComponent guarantees is present. Start caches components
 * and opens the main menu.
 */
using UnityEngine;

[RequireComponent(typeof(SimulationManager))]
public class UIManager : MonoBehaviour
{
    public Canvas simulationUI;
    public Canvas resultUI;
    public Canvas menuUI;
    public Canvas settingsUI;
    public GameObject mainUI;
    public GameObject knightUI;

    private SimulationManager simulationManager;
    private MainMenu mainMenu;
    private ResultDisplay resultDisplay;
    void Start()
    {
        simulationManager = GetComponent<SimulationManager>();
        mainMenu = menuUI.GetComponent<MainMenu>();
        resultDisplay = resultUI.GetComponent<ResultDisplay>();
        SetMainMenu();
    }

    public void SetMainMenu()
    {
        menuUI.gameObject.SetActive(true);
        // This also runs on the first call from Start, so simulationUI is hidden and the
        // simulation stopped at launch.
        StopSimulation();
        resultUI.gameObject.SetActive(false);
        settingsUI.gameObject.SetActive(false);
    }

    public void SetSimulation()
    {
        menuUI.gameObject.SetActive(false);
        EnableSimulation();
        resultUI.gameObject.SetActive(false);
        settingsUI.gameObject.SetActive(false);
    }

    public void SetResults()
    {
        menuUI.gameObject.SetActive(false);
        StopSimulation();
        resultUI.gameObject.SetActive(true);
        settingsUI.gameObject.SetActive(false);
    }

    public void SetSettings()
    {
        menuUI.gameObject.SetActive(false);
        StopSimulation();
        resultUI.gameObject.SetActive(false);
        settingsUI.gameObject.SetActive(true);
    }

    void EnableSimulation()
    {
        simulationUI.gameObject.SetActive(true);
        simulationManager.BeginSimulation();
    }

    void StopSimulation()
    {
        simulationUI.gameObject.SetActive(false);
        simulationManager.StopSimulation();
    }

    void StartNewSimulation()
    {
        // Setup comes before EnableSimulation, so BeginSimulation works on the new setup.
        simulationManager.SetupNewSimulation();
        EnableSimulation();
    }
}
