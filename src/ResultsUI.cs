/*
 * On each enable, lists the subfolders of the app's persistent data folder in a dropdown. It then
 * loads every file in resultDirectory whose name starts with "R" as a Result. Dropdown indices
 * line up with the directories array, so GetResultDirectory returns the full path of the chosen
 * entry. With no subfolders, both the dropdown and the button are disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
public class ResultsUI : MonoBehaviour
{
    public FieldSettings settings;
    public Button resultsButton;
    public TMP_Dropdown resultsDropdown;
    private List<Result> results = new();
    public string resultDirectory;

    /// <summary>
    /// Filled in the same order as the dropdown options, which lets GetResultDirectory index it
    /// directly with the dropdown value.
    /// </summary>
    private string[] directories;
    void OnEnable()
    {
        PopulateHistoryDropdown();
        GetSettings();
        GetResults();
    }

    public void GetResults()
    {
        // Clearing first keeps repeated enables from appending the same results again.
        results.Clear();
        string[] paths = Directory.GetFiles(resultDirectory, "R*");
        // SaveFileBinder is set as the formatter's binder. Each file is read as a single Result,
        // and its stream is closed by the using declaration at the end of each iteration.
        BinaryFormatter bin = new BinaryFormatter { Binder = new SaveFileBinder() };
        foreach (string path in paths)
        {
            using FileStream stream = File.OpenRead(path);

            results.Add((Result)bin.Deserialize(stream));
        }
    }

    public void GetSettings()
    {

    }

    public void PopulateHistoryDropdown()
    {
        string folderPath = Path.Combine(Application.persistentDataPath);
        directories = Directory.GetDirectories(folderPath);

        resultsDropdown.ClearOptions();
        if (directories.Length == 0)
        {
            resultsDropdown.interactable = false;
            resultsButton.interactable = false;
            return;
        }

        List<string> options = new List<string>();
        foreach (string f in directories)
        {
            // Split the path by the directory separator (e.g., '\' on Windows or '/' on macOS/Linux)
            string[] sections = f.Split(Path.DirectorySeparatorChar);
            // Labels are prefixed with their option index, so the first folder shows as "0: "
            // followed by its last path segment.
            string folderName = string.Format("{0}: {1}", options.Count, sections[sections.Length - 1]);
            options.Add(folderName);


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
}
