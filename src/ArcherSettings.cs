using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Placement of the next archer formation and how all archers shoot.
/// </summary>
public class ArcherSettings
{
    // Placement: xPosition 0..1 across the field, yPosition metres behind the scrum line
    public float xPosition = 0.5f;
    public float yPosition = 5f;
    public float angle;
    public int rows = 2;
    public int archersPerRow = 10;
    public float xOffset = 1.5f;
    public float yOffset = 2f;

    // Shooting: range in metres, firing speed in arrows a minute, errors in degrees
    public int maxArrows = 24;
    public float maxRange = 250f;
    public float firingSpeedAvg = 10f;
    public float firingSpeedVariance = 2f;
    public float baseError = 2f;
    public float xErrorMod = 1f;
    public float yErrorMod = 1.5f;

    public AimPenalty arcPenaltyX = new AimPenalty { threshold = 30f, perUnitMultiplier = 0.02f };
    public AimPenalty arcPenaltyY = new AimPenalty { threshold = 30f, perUnitMultiplier = 0.02f };
    public AimPenalty distancePenaltyX = new AimPenalty { threshold = 100f, perUnitMultiplier = 0.01f };
    public AimPenalty distancePenaltyY = new AimPenalty { threshold = 100f, perUnitMultiplier = 0.01f };

    // Target preferences, 0..1
    public float distanceMod = 0.5f;
    public float forwardMod = 0.5f;
    public float flankingMod = 0.2f;
    public float clusterMod = 0.3f;

    // Bow, indices into BowManager's table
    public int projectileMassIndex;
    public List<int> drawWeightIndex = new List<int> { 0, 1 };

    /// <summary>
    /// Horizontal (x) and vertical (y) aim error in degrees of a shot at a distance, with an arc in
    /// degrees off the formation's facing.
    /// </summary>
    public Vector2 GetAimError(float distance, float arc)
    {
        float horizontal = arcPenaltyX.Apply(distancePenaltyX.Apply(baseError * xErrorMod, distance), arc);
        float vertical = arcPenaltyY.Apply(distancePenaltyY.Apply(baseError * yErrorMod, distance), arc);
        return new Vector2(horizontal, vertical);
    }
}
