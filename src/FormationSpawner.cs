/*
 * Keeps a preview archer formation, and optionally its mirror, in step with the current archer
 * settings before they are added to the field. SetupPreview must run before the other public
 * methods, because it fetches the settings and creates both formations through the simulation
 * manager. While the preview is active, Update re-places both formations every frame. Approving
 * hands the preview, and the mirror if it is shown, to the field's formation list, then starts a
 * fresh pair.
 */
using UnityEngine;

/// <summary>
/// Shows the formation about to be placed, and its mirror when asked, following the placement
/// settings; approving adds them to the field.
/// </summary>
public class FormationSpawner : MonoBehaviour
{
    public SimulationManager simulationManager;
    public Field3D field3D;

    private ArcherSettings settings;
    private Formation preview;
    private Formation mirror;
    private bool mirrorShown;

    void Update()
    {
        if (preview is null || !preview.gameObject.activeSelf)
        {
            return;
        }

        // Only position and angle follow the settings each frame; a change to rows, row length or
        // spacing takes effect only through UpdateFormationDimensions.
        Follow(preview, false);
        if (mirrorShown)
        {
            Follow(mirror, true);
        }
    }

    private void Follow(Formation formation, bool mirrored)
    {
        formation.SetPlacement(settings, mirrored);
        formation.PlaceFormation();
    }

    public void SetupPreview()
    {
        settings = SimulationSettings.Instance.archerFormationSettings;
        if (preview is null)
        {
            preview = simulationManager.CreateArcherFormation();
            mirror = simulationManager.CreateArcherFormation();
        }
        preview.gameObject.SetActive(true);
        mirror.gameObject.SetActive(mirrorShown);
        UpdateFormationDimensions();
    }

    public void ToggleMirror(bool value)
    {
        mirrorShown = value;
        mirror.gameObject.SetActive(value);
        UpdateFormationDimensions();
    }

    public void UpdateFormationDimensions()
    {
        // ResetArchers places the formation as well as laying it out.
        preview.SetPlacement(settings, false);
        preview.ResetArchers();
        // The mirror is rebuilt even while hidden, so it is already laid out when ToggleMirror
        // shows it.
        mirror.SetPlacement(settings, true);
        mirror.ResetArchers();
    }

    public void ApprovePreview()
    {
        field3D.archerFormations.Add(preview);
        if (mirrorShown)
        {
            field3D.archerFormations.Add(mirror);
        }
        else
        {
            Destroy(mirror.gameObject);
        }

        // Clearing both references makes SetupPreview create a new pair, so the approved
        // formations stay on the field and are no longer moved by Update.
        preview = null;
        mirror = null;
        SetupPreview();
    }

    public void HidePreview()
    {
        preview.gameObject.SetActive(false);
        mirror.gameObject.SetActive(false);
    }
}
