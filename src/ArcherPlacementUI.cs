/*
 * Drives the menu for placing the archer formation. On entry it sets the shared archer settings to
 * a start position, shows the spawner's preview and fills the controls from those settings. Each
 * scroller or text callback writes one setting. The offset, row and column callbacks also ask the
 * spawner to rebuild the formation's dimensions, while position and angle callbacks only update
 * the settings. Leaving hides the preview and deactivates this object, and placing hands the
 * current preview to the spawner for approval.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ArcherPlacementUI : IGameMenu
{
    public IGameMenu previousMenu;
    public FormationSpawner archerSpawner;
    private ArcherSettings settings;

    public XYScroller offsetScroller;
    public XYScroller positionScroller;
    public XYScroller angleScroller;
    
    public Toggle mirrorToggle;
    public TMP_InputField formationInputX;
    public TMP_InputField formationInputY;

    public override void OnEnter()
    {
        // The settings object is reached through the singleton, so the start position written here
        // is what the preview and every callback below work with.
        settings = SimulationSettings.Instance.archerFormationSettings;
        settings.xPosition = 0.5f;
        settings.yPosition = 5f;
        archerSpawner.SetupPreview();
        InitializeInputValues();
    }

    public override void OnExit()
    {
        // The check is false when the spawner is unassigned or its object has been destroyed, so
        // the preview is only hidden when there is one.
        if (archerSpawner)
        {
            archerSpawner.HidePreview();
        }
        gameObject.SetActive(false);
    }

    public void OnBackButtonPressed()
    {
        // Return to previous menu
        SwitchMenu(previousMenu);
    }

    public void InitializeInputValues()
    {
        mirrorToggle.isOn = false;

        formationInputX.text = settings.rows.ToString();
        formationInputY.text = settings.archersPerRow.ToString();

        offsetScroller.SetValues(settings.xOffset, settings.yOffset);
        // The scroller shows the negated y position, so the start value 5 appears as -5;
        // Y_ValidateIndicatorPosition negates typed values back.
        positionScroller.SetValues(settings.xPosition, -settings.yPosition);
        angleScroller.SetValues(settings.angle, 0);
    }

    public void X_UpdateIndicatorPosition(float value)
    {
        settings.xPosition = value;
    }
    public void X_ValidateIndicatorPosition(string value)
    {
        // Unparsable text or values outside 0 to 1 are ignored and the previous x position stays.
        if (float.TryParse(value, out float result) && (0 <= result && result <= 1))
        {
            settings.xPosition = result;
        }
    }

    public void Y_UpdateIndicatorPosition(float value)
    {
        // Maps the scrollbar's 0 to 1 onto y from 5 down to -100; for example 0.5 gives 5 - 52.5 =
        // -47.5.
        settings.yPosition = 5-(value * 105);
    }
    public void Y_ValidateIndicatorPosition(string value)
    {
        if (float.TryParse(value, out float result))
        {
            settings.yPosition = -result;
        }
    }

    public void Angle_UpdateIndicatorPosition(float value)
    {
        // Maps 0 to 1 onto -90 to 90 degrees, so the scrollbar's midpoint 0.5 gives 0.
        settings.angle = -90+value*180;
    }
    public void Angle_ValidateIndicatorPosition(string value)
    {
        if (float.TryParse(value, out float result))
        {
            settings.angle = result;
        }
    }

    public void OnMirrorToggle(bool value)
    {
        archerSpawner.ToggleMirror(value);
    }

    public void XOffset_Update(string value)
    {
        if (float.TryParse(value, out float result))
        {
            settings.xOffset = result;
            archerSpawner.UpdateFormationDimensions();
        }
    }

    public void XOffset_Update(float value)
    {
        settings.xOffset = offsetScroller.ConvertX(value);
        archerSpawner.UpdateFormationDimensions();
    }

    public void YOffset_Update(string value)
    {
        if (float.TryParse(value, out float result))
        {
            settings.yOffset = result;
            archerSpawner.UpdateFormationDimensions();
        }
    }

    public void YOffset_Update(float value)
    {
        settings.yOffset = offsetScroller.ConvertY(value);
        archerSpawner.UpdateFormationDimensions();
    }

    public void UpdateFormationColumns(string value)
    {
        // Zero, negative or unparsable counts are ignored, and the formation is then not rebuilt.
        if (int.TryParse(value, out int result) &&  result > 0)
        {
            settings.archersPerRow = result;
            archerSpawner.UpdateFormationDimensions();
        }
    }

    public void UpdateFormationRows(string value)
    {
        if (int.TryParse(value, out int result) &&  result > 0)
        {
            settings.rows = result;
            archerSpawner.UpdateFormationDimensions();
        }
    }

    public void PlaceFormation()
    {
        archerSpawner.ApprovePreview();
    }
    
}
