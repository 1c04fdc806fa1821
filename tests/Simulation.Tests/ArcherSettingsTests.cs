/*
 * Tests the archer settings screen end to end. Each test scripts the scene through Run with
 * commands such as click, type, scroll, toggle and frames, and reads elements back as text with
 * Show. It then checks the static ArcherSettings values, the archers of placed formations, and the
 * demo cone's scale and aim.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ArcherSettingsTests : SceneTest
{
    static Transform Cone => GameObject.Find("DemoArcher/Cone").transform;

    [Fact]
    public void Apply_ReachesSettings_PlacedFormations_AndTheCone()
    {
        // A formation is placed first so that Apply has archers to update, which the velocity
        // check below needs.
        Run("click Main/PlacementScreen", "click Placement/Place", "click Placement/Back", "click Main/ArcherScreen");
        Assert.Contains("text: 2;", Show("Archers/baseError"));
        Assert.Contains("text: 0.3;", Show("Archers/clusterScroller/Text"));
        Assert.Contains("text: 30;", Show("Archers/arcPenaltyBox/x_threshold"));
        // The camera should hang under the demo archer's parent and face it to within one degree.
        Transform camera = Camera.main.transform, target = GameObject.Find("DemoArcher").transform.parent;
        Assert.Same(target, camera.parent);
        Assert.Equal(0f, Vector3.Angle(camera.forward, target.position - camera.position), 1);

        Run("type Archers/baseError 4", "type Archers/maxArrows many", "type Archers/rangePenaltyBox/y_flat 2", "scroll Archers/clusterScroller/Bar 0.8",
            "toggle Archers/Bow/Arrow100 on", "toggle Archers/Bow/Draw160 on", "click Archers/Apply");

        Assert.Equal(4f, ArcherSettings.baseError);
        Assert.Equal(24, ArcherSettings.maxArrows);
        Assert.Equal(2f, ArcherSettings.distancePenaltyY.flatAdditivePenalty);
        Assert.Equal(0.8f, ArcherSettings.clusterMod, 4);
        Assert.Equal(2, ArcherSettings.projectileMassIndex);
        Assert.Equal(new[] { 3 }, ArcherSettings.drawWeightIndex);
        Assert.All(Find<Field3D>("Field").archerFormations.Single().archers, archer => Assert.Equal(54f, archer.velocity));
        // The cone width is twice the 30 m distance times the tangent of the new 4 degree base
        // error: 60 × tan 4° ≈ 4.196.
        Assert.Equal(2 * 30 * Mathf.Tan(4 * Mathf.Deg2Rad), Cone.localScale.x, 3);
    }

    [Fact]
    public void BowToggles_DrawWeightsTooHeavyForTheArrowAreOff_AndNoneChosenDisablesApply()
    {
        Run("click Main/ArcherScreen");
        Assert.Contains("on: True; interactable: True", Show("Archers/Bow/Arrow50"));
        Assert.Contains("on: True", Show("Archers/Bow/Draw100"));
        Assert.Contains("on: False; interactable: False", Show("Archers/Bow/Draw130"));

        // Choosing Arrow75 turns Arrow50 off and makes Draw130 selectable, though still off. Apply
        // stays disabled until a draw weight is toggled on.
        Run("toggle Archers/Bow/Arrow75 on");
        Assert.Contains("on: False", Show("Archers/Bow/Arrow50"));
        Assert.Contains("on: False; interactable: True", Show("Archers/Bow/Draw130"));
        Assert.Contains("interactable: False", Show("Archers/Bow/Draw160"));
        Assert.Contains("interactable: False", Show("Archers/Apply"));
        // For a disabled toggle, Run answers with the text not interactable.
        Assert.Equal("not interactable", Run("toggle Archers/Bow/Draw160 on"));

        Run("toggle Archers/Bow/Draw130 on");
        Assert.Contains("interactable: True", Show("Archers/Apply"));
    }

    [Fact]
    public void Cone_SpansTheAimErrorAtTheTarget_WhereverTheArcherStands()
    {
        Run("click Main/ArcherScreen");
        // The cone's local x and y are the full spread, 2 × distance × tan(angle), and z is the
        // distance. At 30 m that gives 60 × tan 2° ≈ 2.095 and 60 × tan 3° ≈ 3.144.
        DemoField3D range = Find<DemoField3D>("DemoField");
        Transform archer = GameObject.Find("DemoArcher").transform;
        // 2 and 3 degrees at 30 m
        Assert.Equal(0f, Vector3.Distance(new Vector3(2.095f, 3.144f, 30), Cone.localScale), 2);

        // 150 m: 50 m past the distance penalty's threshold widens both by half
        range.archerDistance = 150;
        range.archerRotation = 90;
        // One frame is run so the new distance and rotation move the archer before positions are
        // read.
        Run("frames 1");
        Vector3 toTarget = archer.parent.position - archer.position;
        Assert.Equal(150f, toTarget.magnitude, 3);
        Assert.Equal(0f, toTarget.z, 3);
        Assert.Equal(0f, Vector3.Angle(Cone.forward, toTarget), 1);
        // At 150 m: 300 × tan 3° ≈ 15.72 and 300 × tan 4.5° ≈ 23.61.
        Assert.Equal(0f, Vector3.Distance(new Vector3(2 * 150 * Mathf.Tan(3 * Mathf.Deg2Rad), 2 * 150 * Mathf.Tan(4.5f * Mathf.Deg2Rad), 150), Cone.localScale), 2);
    }
}
