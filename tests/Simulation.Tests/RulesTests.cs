/*
 * Unit tests of the rule classes without building a scene, since this class does not derive from
 * SceneTest. They check how FieldSettings derives tiles and dimensions, how AimPenalty scales past
 * its threshold, the launch velocity table in BowManager, how ArcherSettings chains its aim error
 * penalties, and how Knight.RegisterHit decides penetration, horse injuries and death.
 */
using UnityEngine;
using Xunit;

public class RulesTests
{
    [Fact]
    public void FieldSettings_ScrumTilesFollowMetresAndCellLength()
    {
        var settings = new FieldSettings();
        // The default 150 m over 3 m cells gives 50 tiles.
        Assert.Equal(50, settings.scrumDistanceTiles);

        settings.SetScrumDistance(100);
        // 100 m over 3 m cells is 33.3, rounded up to 34.
        Assert.Equal(34, settings.scrumDistanceTiles);

        settings.UpdateCellLength(4);
        // Changing the cell length recomputes the tiles from the stored metres: 100 / 4 = 25.
        Assert.Equal(25, settings.scrumDistanceTiles);
        Assert.Equal(new Vector2(2, 4), settings.GetCellDimensions());
        // The width is 10 columns plus 2 cells of padding on each side, 14. The length is 25 scrum
        // tiles plus 3 rows, 28.
        Assert.Equal((14, 28), settings.GetFieldDimensions());
        // The knight count is 10 columns times 3 rows.
        Assert.Equal(30, settings.GetTotalKnights());
    }

    [Fact]
    public void AimPenalty_UnchangedUpToThreshold_ThenScaledAndAdded()
    {
        var penalty = new AimPenalty { threshold = 10, multiplier = 2, flatAdditivePenalty = 1, perUnitAdditivePenalty = 0.5f, perUnitMultiplier = 0.1f };

        // At the threshold itself, the error is returned unchanged.
        Assert.Equal(3f, penalty.Apply(3, 10));
        // 4 past: 3 x (2 + 0.4) + 1 + 2
        Assert.Equal(10.2f, penalty.Apply(3, 14), 4);
    }

    [Fact]
    public void BowManager_GivesTableVelocities_AndMinusOneWhereArrowTooLightOrOutOfRange()
    {
        // Each valid pair returns its table velocity. Pairs the table marks as too light, and
        // indices past either end, return -1.
        Assert.Equal(57f, BowManager.GetLaunchVelocity(0, 1));
        Assert.Equal(55f, BowManager.GetLaunchVelocity(1, 2));
        Assert.Equal(54f, BowManager.GetLaunchVelocity(2, 3));
        Assert.Equal(-1f, BowManager.GetLaunchVelocity(0, 2));
        Assert.Equal(-1f, BowManager.GetLaunchVelocity(1, 3));
        Assert.Equal(-1f, BowManager.GetLaunchVelocity(3, 0));
        Assert.Equal(-1f, BowManager.GetLaunchVelocity(0, 4));
    }

    [Fact]
    public void AimError_GoesThroughDistancePenalty_ThenArcPenalty()
    {
        var settings = new ArcherSettings { baseError = 2, xErrorMod = 1, yErrorMod = 1.5f };

        // At the thresholds no penalty applies, so x = 2 × 1 and y = 2 × 1.5.
        Assert.Equal(new Vector2(2, 3), settings.GetAimError(100, 30));
        // 50 m past the distance threshold: x 1.5; then 10 degrees past the arc threshold: x 1.2
        Vector2 error = settings.GetAimError(150, 40);
        // 2 × 1.5 × 1.2 = 3.6, and y is 3 × 1.5 × 1.2 = 5.4.
        Assert.Equal(3.6f, error.x, 4);
        Assert.Equal(5.4f, error.y, 4);
    }

    static ArmourPiece Piece(float thickness, bool horse)
    {
        // The piece is a component on a fresh GameObject, so no scene is needed.
        ArmourPiece piece = new GameObject().AddComponent<ArmourPiece>();
        piece.thickness = thickness;
        piece.horse = horse;
        return piece;
    }

    [Fact]
    public void Hit_GoesThroughWhenSpeedAgainstTheFaceBeatsThirtyPerMillimetre()
    {
        ArmourPiece chest = Piece(1, false);
        var knight = new Knight((0, 0));

        // 30 m/s head-on against 1 mm is not above 30 per millimetre, so the knight survives.
        knight.RegisterHit(chest, 30, 0, Vector3.forward);
        Assert.True(knight.alive);
        // 40 m/s at 60 degrees is 20 m/s against the face
        knight.RegisterHit(chest, 40, 60, Vector3.forward);
        Assert.True(knight.alive);
        // 31 m/s head-on exceeds the limit, and the knight dies.
        knight.RegisterHit(chest, 31, 0, Vector3.forward);
        Assert.False(knight.alive);
    }

    [Fact]
    public void HorseHits_ThirdUnhorses_ThenHorsePartsMiss_AndTheDeadTakeNoHits()
    {
        ArmourPiece blanket = Piece(0.5f, true);
        var knight = new Knight((0, 0));

        // A hit on a horse piece counts as a horse injury and leaves the knight alive.
        knight.RegisterHit(blanket, 50, 0, Vector3.forward);
        knight.RegisterHit(blanket, 50, 0, Vector3.forward);
        Assert.True(knight.horse);
        Assert.Equal(2, knight.horseInjuries);
        knight.RegisterHit(blanket, 50, 0, Vector3.forward);
        // The third injury unhorses the knight.
        Assert.False(knight.horse);
        // Once unhorsed, a horse piece no longer adds injuries, so the count stays at 3.
        knight.RegisterHit(blanket, 50, 0, Vector3.forward);
        Assert.Equal(3, knight.horseInjuries);
        Assert.True(knight.alive);

        var dead = new Knight((0, 0)) { alive = false };
        // A knight that is already dead ignores the hit entirely.
        dead.RegisterHit(blanket, 50, 0, Vector3.forward);
        Assert.Equal(0, dead.horseInjuries);
    }
}
