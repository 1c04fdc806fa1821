/*
 * Browses saved simulation runs. Each subfolder of the persistent data path is one batch listed in
 * a dropdown, and loading a batch reads its field settings and every result file whose name begins
 * with R. Each run is drawn as one pixel per cell, coloured by knight state, and next and previous
 * step through the runs. Across all runs it counts final positions, survivors and deaths per cell
 * into three heatmaps, drawn through an HSV gradient that tops out at a quarter of the run count.
 * A currentHeatmap of 3 means no heatmap is showing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class ResultDisplay : IGameMenu
{
    public IGameMenu mainMenu;
    public RawImage display;
    public RawImage heatmapGradient;
    public TMP_Text resultLabel;
    public TMP_Text distanceZero;
    private List<TMP_Text> distanceLabels = new List<TMP_Text>();

    private Texture2D displayImage;
    private FieldSettings settings;
    private int resultIndex;
    List<Result> results = new List<Result>();

    private int[,,] heatmaps;
    private int width;
    private int length;
    private int totalKnights;
    public string resultDirectory;

    private CellValues cellValues;
    public List<Color> gradientColors;
    private List<Vector3> HSVs;
    public TMP_Text gradientLabelZero;
    public TMP_Text gradientLabelMax;
    private List<TMP_Text> gradientLabels = new List<TMP_Text>();
    private int currentHeatmap;
    public Button resultsButton;
    public TMP_Dropdown resultsDropdown;
    private string[] directories;

    void Start()
    {
        cellValues = SimulationSettings.Instance.displayValues;
        // 3 means no heatmap, since the indices 0 to 2 each select a heatmap layer.
        currentHeatmap = 3;
    }

    public void Setup(string directory)
    {
        cellValues = SimulationSettings.Instance.displayValues;
        resultDirectory = directory;
        // Settings load first because the display, labels and heatmaps are sized from width and
        // length; GenerateHSV must come before SetupHeatmapGradient, which samples HSVs.
        LoadSettings();
        LoadResults();

        resultIndex = 0;
        SetupResultDisplay();
        GenerateHeatmaps();
        GenerateHSV();
        SetupHeatmapGradient();
        DisplayResult();
    }

    public override void OnEnter()
    {
        PopulateHistoryDropdown();
        // With no saved batches nothing is loaded and the display keeps whatever it showed before.
        if (directories.Length > 0)
        {
            Setup(directories[0]);
        }
    }

    public override void OnExit()
    {
        gameObject.SetActive(false);
    }

    public void PopulateHistoryDropdown()
    {
        // Path.Combine with one argument returns that path unchanged, so every subfolder of the
        // persistent data path is listed as a batch.
        string resultsDirectory = Path.Combine(Application.persistentDataPath);
        directories = Directory.GetDirectories(resultsDirectory);

        resultsDropdown.ClearOptions();

        if (directories.Length == 0)
        {
            resultsDropdown.interactable = false;
            resultsButton.interactable = false;
            return;
        }

        // Create display names for dropdown
        List<string> options = new List<string>();
        foreach (string directory in directories)
        {
            string[] parts = directory.Split(Path.DirectorySeparatorChar);
            // Entries read as index, colon, folder name, and the index matches the dropdown
            // position that GetResultDirectory uses.
            string entry = string.Format("{0}: {1}", options.Count, parts[parts.Length-1]);
            options.Add(entry);
        }
        resultsDropdown.AddOptions(options);
        resultsDropdown.interactable = true;
        resultsButton.interactable = true;
    }

    public string GetResultDirectory()
    {
        int index = resultsDropdown.value;
        return directories[index];
    }

    public void OnLoadResultPressed()
    {
        Setup(GetResultDirectory());
    }

    public void LoadSettings()
    {
        settings = FieldSettings.Load(resultDirectory);
        (width, length) = settings.GetFieldDimensions();
        totalKnights = settings.GetTotalKnights();
    }

    public void LoadResults()
    {
        results.Clear();
        // Only files whose names begin with R are read, which leaves settings.dat in the same
        // folder out.
        string[] resultPaths = Directory.GetFiles(resultDirectory, "R*");
        BinaryFormatter formatter = new BinaryFormatter { Binder = new SaveFileBinder() };
        foreach (string path in resultPaths)
        {
            using FileStream resultFile = File.OpenRead(path);
            results.Add((Result)formatter.Deserialize(resultFile));
        }
    }

    private void SetupResultDisplay()
    {
        // One pixel per field cell, with x across the width and y along the length; point
        // filtering keeps each cell a sharp block.
        displayImage = new Texture2D(width, length, TextureFormat.ARGB32, 3, true);
        displayImage.filterMode = FilterMode.Point;
        ClearDisplay();
        display.texture = displayImage;
        display.rectTransform.sizeDelta = SimulationSettings.Instance.GetDisplayDimensions(width, length);
        UpdateDistanceLabels();
    }

    private void SetupDistanceLabels()
    {
        for (int i = 0; i < 5; i++)
        {
            TMP_Text newLabel = Instantiate(distanceZero, distanceZero.transform.parent.transform);
            distanceLabels.Add(newLabel);
        }
    }

    private void UpdateDistanceLabels()
    {
        // The five labels are created once and afterwards only moved and relabelled for each
        // batch.
        if (distanceLabels.Count == 0)
        { 
            SetupDistanceLabels();
        }

        // With a display 400 high, 100 rows and 20 scrum tiles, the labels span 80 units down from
        // the top edge, one every 16, reading 4, 8, 12, 16 and 20.
        float height = display.rectTransform.sizeDelta.y*((float)settings.scrumDistanceTiles/length);
        Vector2 labelStart = new Vector2(display.rectTransform.sizeDelta.x/2+5, display.rectTransform.sizeDelta.y/2);
        Vector2 labelEnd = labelStart + Vector2.down*height;

        distanceZero.rectTransform.anchoredPosition = labelStart;
        distanceZero.text = "- 0";

        for (int i=0; i<5; i++)
        {
            TMP_Text label = distanceLabels[i];
            label.rectTransform.anchoredPosition = Vector2.Lerp(labelStart, labelEnd, 0.2f*(i+1));
            label.text = string.Format("- {0:F0}", 0.2*(i+1)*settings.scrumDistanceTiles);
        }
    }

    private void SetupHeatmapGradient()
    {
        // A 4 by 20 strip whose rows sample the gradient from 0 at the bottom to 0.95 at the top;
        // these locals hide the width field only inside this method.
        int height = 20;
        int width = 4;
        Texture2D gradient = new Texture2D(width, height, TextureFormat.ARGB32, 3, true);
        gradient.filterMode = FilterMode.Point;
        for (int i=0; i<height; i++)
        {
            Color color = GetGradientColor(i/(float)height);
            for (int j=0; j<width; j++)
            {
                gradient.SetPixel(j, i, color);
            }
        }
        gradient.Apply();
        heatmapGradient.texture = gradient;

        // Places the key 50 units left of the display's left edge with its top level with the
        // display's top, measured from the display's centre.
        float x = -(display.rectTransform.sizeDelta.x/2)-50;
        float y = display.rectTransform.sizeDelta.y/2 - heatmapGradient.rectTransform.sizeDelta.y/2;
        heatmapGradient.rectTransform.anchoredPosition = new Vector2(x, y);

        UpdateGradientLabels();

        // The key stays hidden until a heatmap is shown.
        heatmapGradient.gameObject.SetActive(false);
    }

    private void SetupGradientLabels()
    {
        // The colour scale tops out at a quarter of the run count: with 40 runs the top label
        // reads '> 10.00'.
        float maxValue = results.Count/4f;
        gradientLabelZero.text = "   0 -";
        gradientLabelMax.text = string.Format("> {0:F2} -", maxValue);
        for (int i = 0; i < 4; i++)
        {
            TMP_Text newLabel = Instantiate(gradientLabelZero, gradientLabelZero.transform.parent.transform);
            gradientLabels.Add(newLabel);
        }
    }

    private void UpdateGradientLabels()
    {
        if (gradientLabels.Count == 0)
        {
            SetupGradientLabels();
        }

        float maxValue = results.Count/4f;
        gradientLabelZero.text = "   0 -";
        gradientLabelMax.text = string.Format("> {0:F2} -", maxValue);
        for (int i = 0; i < 4; i++)
        {
            // The middle labels sit at 20, 40, 60 and 80 percent between the zero and max labels,
            // reading 2.00, 4.00, 6.00 and 8.00 with 40 runs.
            float t = 0.2f * (i + 1);
            TMP_Text label = gradientLabels[i];
            label.transform.position = Vector3.Lerp(gradientLabelZero.transform.position, gradientLabelMax.transform.position, t);
            float value = maxValue * t;
            label.text = string.Format("{0:F2} -", value);
        }
    }

    public void ClearDisplay()
    {
        Color empty = SimulationSettings.Instance.displayValues.empty;
        for (int i=0; i<width; i++)
        {
            for (int j=0; j<length; j++)
            {
                displayImage.SetPixel(i, j, empty);
            }
        }
        displayImage.Apply();
    }

    public void DisplayResult()
    {
        ClearDisplay();
        if (results.Count == 0)
        {
            resultLabel.text = "Simulation 0/0";
            return;
        }
        Result selectedResult = results[resultIndex];
        Color pixelColor;
        int surviving = selectedResult.knightData.Count;
        foreach (Result.KnightValues knight in selectedResult.knightData)
        {
            (int x, int y) = knight.endPosition;
            // Only the first knight listed for a cell sets its colour; later knights ending in the
            // same cell are skipped.
            if (displayImage.GetPixel(x, y) != cellValues.empty) 
                { continue; }

            // Dead takes priority, then mounted knights are split by whether the horse is injured,
            // and every other living knight is drawn as on foot.
            if (!knight.alive)
            {
                pixelColor = cellValues.dead;
                surviving -= 1;
            }
            else if (knight.horse) 
            {
                if (knight.horseInjuries == 0)
                {
                    pixelColor = cellValues.unharmed;
                }
                else
                {
                    pixelColor = cellValues.injured;
                }
            }
            else
            {
                pixelColor = cellValues.onFoot;
            }
            displayImage.SetPixel(x, y, pixelColor);
        }
        displayImage.Apply();
        resultLabel.text = string.Format("Simulation {0}/{1}<br>Surviving Knights: {2}/{3}", resultIndex+1, results.Count, surviving, selectedResult.knightData.Count);
    }

    private void FlipPage(int increment)
    {
        // Any step leaves heatmap mode first, even one that would run past either end and so
        // leaves the run unchanged.
        if (currentHeatmap != 3)
        {
            LeaveHeatmap();
        }

        int next = resultIndex + increment;
        if (0 <= next && next < results.Count)
        {
            resultIndex = next;
            DisplayResult();
        }
    }

    public void next()
    {
        FlipPage(1);
    }

    public void previous()
    {
        FlipPage(-1);
    }

    private void GenerateHeatmaps()
    {
        // Layer 0 counts every knight's final cell over all runs, layer 1 the living and layer 2
        // the dead, so layer 0 is the sum of the other two.
        heatmaps = new int[width, length, 3];
        foreach (Result result in results)
        {
            foreach (Result.KnightValues knight in result.knightData)
            {
                (int x, int y) = knight.endPosition;
                heatmaps[x, y, 0]++;
                if (knight.alive)
                {
                    heatmaps[x, y, 1]++;
                }
                else
                {
                    heatmaps[x, y, 2]++;
                }
            }
        }
    }

    private void GenerateHSV()
    {
        // Gradient stops are kept as HSV so that GetGradientColor can interpolate hue, saturation
        // and value directly.
        HSVs = new List<Vector3>();
        float h, s, v;
        foreach (Color color in gradientColors)
        {
            Color.RGBToHSV(color, out h, out s, out v);
            HSVs.Add(new Vector3(h, s, v));
        }
    }

    private Color GetGradientColor(float value)
    {
        int maxIndex = gradientColors.Count-1;
        // Scales 0 to 1 onto the stop indices and blends the two stops around it: with 5 stops,
        // 0.6 becomes 2.4, which is 40 percent of the way from stop 2 to stop 3, and 1 or more
        // gives the last stop.
        value = Mathf.Clamp(value*maxIndex, 0, maxIndex);
        Vector3 hsv;
        int lowerIndex = Mathf.FloorToInt(value);
        int upperIndex = (lowerIndex < maxIndex) ? lowerIndex + 1 :  lowerIndex;
        value -= lowerIndex;
        hsv = Vector3.Lerp(HSVs[lowerIndex], HSVs[upperIndex], value);
        return Color.HSVToRGB(hsv.x, hsv.y, hsv.z);
    }

    private Color GetGradientColor(int value)
    {
        // Divides a cell count by a quarter of the run count, so with 40 runs a count of 5 maps to
        // 0.5, and counts over 10 clamp to the last colour.
        return GetGradientColor(value*4f/results.Count);
    }

    private void DisplayHeatmap(int index)
    {
        // Choosing the heatmap that is already showing switches back to the current run's view.
        if (currentHeatmap == index)
        {
            LeaveHeatmap();
            DisplayResult();
            return;
        }

        currentHeatmap = index;
        for (int i=0; i<width; i++)
        {
            for (int j=0; j<length; j++)
            {
                Color color = GetGradientColor(heatmaps[i, j, index]);
                displayImage.SetPixel(i, j, color);
            }
        }
        displayImage.Apply();
        heatmapGradient.gameObject.SetActive(true);
    }

    private void LeaveHeatmap()
    {
        // This does not redraw the texture; callers that need the run view call DisplayResult
        // afterwards.
        currentHeatmap = 3;
        heatmapGradient.gameObject.SetActive(false);
    }

    public void DisplayAllHeatmap()
    {
        resultLabel.text = "Heatmap<br>Final Positions";
        DisplayHeatmap(0);
    }

    public void DisplayAliveHeatmap()
    {
        resultLabel.text = "Heatmap<br>Alive";
        DisplayHeatmap(1);
    }

    public void DisplayDeadHeatmap()
    {
        resultLabel.text = "Heatmap<br>Dead";
        DisplayHeatmap(2);
    }

    public void SetMainMenu()
    {
        SwitchMenu(mainMenu);
    }
}
