using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Size of the field and of the knights' formation; saved beside each batch of runs.
/// </summary>
[Serializable]
public class FieldSettings
{
    // Cell size in metres
    public float cellWidth = 2f;
    public float cellLength = 3f;

    // Empty columns either side of the knights
    public int padding = 2;
    public float scrumDistanceMeters = 150f;
    public int scrumDistanceTiles = 50;

    public int knightFormationWidth = 10;
    public int knightFormationDepth = 3;

    // Metres a second
    public float horseSpeed = 8f;

    public void SetScrumDistance(float meters)
    {
        scrumDistanceMeters = meters;
        scrumDistanceTiles = Mathf.CeilToInt(meters / cellLength);
    }

    public void UpdateCellLength(float length)
    {
        cellLength = length;
        SetScrumDistance(scrumDistanceMeters);
    }

    public Vector2 GetCellDimensions()
    {
        return new Vector2(cellWidth, cellLength);
    }

    public (int width, int length) GetFieldDimensions()
    {
        return (knightFormationWidth + 2 * padding, knightFormationDepth + scrumDistanceTiles);
    }

    public int GetTotalKnights()
    {
        return knightFormationWidth * knightFormationDepth;
    }

    public static FieldSettings Load(string directory)
    {
        using FileStream file = File.OpenRead(Path.Combine(directory, "settings.dat"));
        return (FieldSettings)new BinaryFormatter { Binder = new SaveFileBinder() }.Deserialize(file);
    }
}
