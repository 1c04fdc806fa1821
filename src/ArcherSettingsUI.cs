/*
 * Edits the shared archer settings through text fields, penalty boxes, the bow selector and four
 * scrollers. Entering turns on the shooting-range camera, copies the current settings into every
 * control and refreshes the range. Nothing is written back until Apply is pressed. Apply parses
 * each text field, keeping the old value for any that fails, reads the scrollers and bow choices,
 * then pushes the result to the field and the shooting range. Leaving turns the range camera off
 * and deactivates the menu.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ArcherSettingsUI : IGameMenu
{
    private ArcherSettings settings;
    
    public IGameMenu mainMenu;
    public IGameMenu archerPlacementMenu;
    public IGameMenu archerSettingsMenu;
    public Field3D field;
    
    public TMP_InputField maxArrows;
    public TMP_InputField maxFiringRange;
    public TMP_InputField averageFiringSpeed;
    public TMP_InputField firingSpeedVariance;
    public BowPropertySelector bowProperties;
   
    public TMP_InputField baseError;
    public TMP_InputField horizontalErrorModifier;
    public TMP_InputField verticalErrorModifier;

    public PenaltyBox arcPenaltyBox;
    public PenaltyBox rangePenaltyBox;

    public InputScroller distanceScroller;
    public InputScroller forwardScroller;
    public InputScroller flankingScroller;
    public InputScroller clusterScroller;


    public override void OnEnter()
    {
        // This is the singleton's settings object, so Apply changes the values that every other
        // menu and the range read.
        settings = SimulationSettings.Instance.archerFormationSettings;
        ShootingRangeManager.SetCamera();

        // Populate Input fields
        maxArrows.text = settings.maxArrows.ToString();
        maxFiringRange.text = settings.maxRange.ToString();
        averageFiringSpeed.text = settings.firingSpeedAvg.ToString();
        firingSpeedVariance.text = settings.firingSpeedVariance.ToString();

        arcPenaltyBox.SetTextValues(settings.arcPenaltyX, settings.arcPenaltyY);
        rangePenaltyBox.SetTextValues(settings.distancePenaltyX, settings.distancePenaltyY);

        baseError.text = settings.baseError.ToString();
        horizontalErrorModifier.text = settings.xErrorMod.ToString();
        verticalErrorModifier.text = settings.yErrorMod.ToString();

        // Scrollers
        distanceScroller.SetValue(settings.distanceMod);
        forwardScroller.SetValue(settings.forwardMod);
        flankingScroller.SetValue(settings.flankingMod);
        clusterScroller.SetValue(settings.clusterMod);

        // Refreshes the range so that it shows the stored settings as the menu opens.
        ShootingRangeManager.OnSettingsUpdated();
    }

    public override void OnExit()
    {
        ShootingRangeManager.DisableCamera();
        gameObject.SetActive(false);
    }
    
    public void OnArcherPlacementPressed()
    {
        SwitchMenu(archerPlacementMenu);
    }

    public void ReturnToMainMenu()
    {
        SwitchMenu(mainMenu);
    }

    // Variable settings

    public void OnApplyButtonPressed()
    {
        // Each field is parsed on its own; text that does not parse leaves that setting unchanged
        // rather than resetting it.
        if (float.TryParse(averageFiringSpeed.text, out float result))
        {
            settings.firingSpeedAvg = result;
        }
        if (float.TryParse(firingSpeedVariance.text, out result))
        {
            settings.firingSpeedVariance = result;
        }
        if (int.TryParse(maxArrows.text, out int arrowsResult))
        {
            settings.maxArrows = arrowsResult;
        }
        // Max range is parsed as an integer, so text such as 12.5 fails and the old range is kept.
        if (int.TryParse(maxFiringRange.text, out arrowsResult))
        {
            settings.maxRange = arrowsResult;
        }

        if (float.TryParse(baseError.text, out result))
        {
            settings.baseError = result;
        }
        if (float.TryParse(horizontalErrorModifier.text, out result))
        {
            settings.xErrorMod = result;
        }
        if (float.TryParse(verticalErrorModifier.text, out result))
        {
            settings.yErrorMod = result;
        }

        arcPenaltyBox.ApplyInputValues(settings.arcPenaltyX, settings.arcPenaltyY);
        rangePenaltyBox.ApplyInputValues(settings.distancePenaltyX, settings.distancePenaltyY);

        bowProperties.ApplyInputs();

        // These values are not range-checked here: GetValue returns whatever number is typed, or
        // the scroller's minimum when the text does not parse.
        settings.distanceMod = distanceScroller.GetValue();
        settings.forwardMod = forwardScroller.GetValue();
        settings.flankingMod = flankingScroller.GetValue();
        settings.clusterMod = clusterScroller.GetValue();

        // The field and the range are refreshed only after every setting has been written, so
        // neither works from a partly updated set.
        field.UpdateArcherSettings();
        ShootingRangeManager.OnSettingsUpdated();
    }
}
