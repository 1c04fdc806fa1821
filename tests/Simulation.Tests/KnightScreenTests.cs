/*
 * Drives the knight armour screen through text commands on the scene that SceneTest builds, then
 * reads the model, the camera and the armour pieces directly to check the results. The tests check
 * that typed thickness edits are kept when the screen is left and entered again, and that Discard
 * brings back the starting values. They also check that clicking highlights one piece at a time,
 * and that the camera's zoom stays inside its limits and it turns only while the rotate toggle is
 * held. Knight and CameraDistance look the scene up again on every access, so each assert reads
 * the current objects.
 */
using UnityEngine;
using Xunit;

public class KnightScreenTests : SceneTest
{
    static KnightHitMesh Knight => Find<KnightHitMesh>("KnightModel");
    static float CameraDistance => Vector3.Distance(Camera.main.transform.position, Knight.transform.position);

    [Fact]
    public void Edits_StayAcrossVisits_AndDiscardRestoresTheStart()
    {
        Run("click Main/KnightScreen");
        Assert.Equal(6f, CameraDistance, 3);
        Assert.Contains("text: 3;", Show("Knights/helmet"));

        // Chest gets non-numeric text and keeps 2.5. Legs is typed after Back has left the screen,
        // so that entry has no effect and legs stays 1.5.
        Run("type Knights/helmet 5", "type Knights/back 7", "type Knights/chest abc", "click Knights/Back", "type Knights/legs 9", "click Main/KnightScreen");
        Assert.Equal(5f, Knight.helmet.thickness);
        Assert.Equal(7f, Knight.back.thickness);
        Assert.Equal(2.5f, Knight.chest.thickness);
        Assert.Equal(1.5f, Knight.legs.thickness);
        // Entering the screen again shows the edited helmet value, not the starting 3.
        Assert.Contains("text: 5;", Show("Knights/helmet"));

        // Discard goes back to Main and undoes every edit, so helmet returns to 3 and back returns
        // to 2.
        Run("click Knights/Discard");
        Assert.True(Active("Main"));
        Assert.Equal(3f, Knight.helmet.thickness);
        Assert.Equal(2f, Knight.back.thickness);
    }

    static Color Colour(ArmourPiece piece) => piece.GetComponent<MeshRenderer>().material.color;

    [Fact]
    public void Click_HighlightsThePieceUnderTheMouse_AndRestoresTheOneBefore()
    {
        Run("click Main/KnightScreen", "mouse 960 540", "input Click");
        Assert.Equal(Color.yellow, Colour(Knight.saddle));

        Run("mouse 990 750", "input Click");
        Assert.Equal(Color.yellow, Colour(Knight.helmet));
        // The saddle loses the highlight when another piece takes it.
        Assert.Equal(Color.gray, Colour(Knight.saddle));

        // A click at the corner hits no piece, and the previous highlight stays.
        Run("mouse 0 0", "input Click");
        Assert.Equal(Color.yellow, Colour(Knight.helmet));
    }

    static float Turned(Vector3 from)
    {
        // Both offsets are flattened onto the XZ plane, so only turning around the vertical axis
        // is measured and any change of height is ignored.
        Vector3 a = from - Knight.transform.position, b = Camera.main.transform.position - Knight.transform.position;
        return Vector3.Angle(new Vector3(a.x, 0, a.z), new Vector3(b.x, 0, b.z));
    }

    [Fact]
    public void Camera_ZoomStaysWithinLimits_AndMouseRotatesOnlyWhileToggled()
    {
        // Four steps in from the starting 6 end at 3, the near limit.
        Run("click Main/KnightScreen", "click Knights/ZoomIn", "click Knights/ZoomIn", "click Knights/ZoomIn", "click Knights/ZoomIn");
        Assert.Equal(3f, CameraDistance, 3);
        // Eight scroll steps outward stop at 10, the far limit.
        Run("input Scroll -1", "input Scroll -1", "input Scroll -1", "input Scroll -1", "input Scroll -1", "input Scroll -1", "input Scroll -1", "input Scroll -1");
        Assert.Equal(10f, CameraDistance, 3);

        Vector3 before = Camera.main.transform.position;
        // Without the toggle, mouse movement leaves the camera in place.
        Run("input Mouse Move 20 0");
        Assert.Equal(before, Camera.main.transform.position);
        // While the toggle is held, a horizontal move of 20 turns the camera 20 degrees around the
        // knight at the same distance.
        Run("input Rotate Toggle", "input Mouse Move 20 0", "release Rotate Toggle");
        Assert.Equal(20f, Turned(before), 2);
        Assert.Equal(10f, CameraDistance, 3);
        // The Left button adds another 30 degrees, giving 50 from the start.
        Run("click Knights/Left");
        Assert.Equal(50f, Turned(before), 2);
    }
}
