/*
 * Applies a batch of typed settings to SimulationSettings. Each field that parses is written into
 * the field settings or the trial count, and empty or malformed fields are skipped. ApplySettings
 * resets the updated flag, the validators set it on any successful parse, and Reset runs only when
 * at least one value was accepted.
 */
using UnityEngine;
using TMPro;

public class SettingsUI : MonoBehaviour
{
    public TMP_InputField xInput;
    public TMP_InputField yInput;
    public TMP_InputField paddingInput;
    public TMP_InputField scrumInput;
    public TMP_InputField horseSpeedInput;
    public TMP_InputField iterationsInput;

    /// <summary>
    /// Shared between ApplySettings and the two validators.
    /// </summary>
    private bool updated = false;

    public void ApplySettings()
    {
        var simSettings = SimulationSettings.Instance;
        var settings = simSettings.fieldSettings;
        updated = false;

        if (ValidateInt(xInput, out int value))
        {
            settings.knightFormationWidth = value;
        }
        if (ValidateInt(yInput, out value))
        {
            settings.knightFormationDepth = value;
        }
        if (ValidateInt(paddingInput, out value))
        {
            settings.padding = value;
        }
        if (ValidateInt(scrumInput, out value))
        {
            // Scrum is stored here as a whole number in scrumDistanceTiles.
            settings.scrumDistanceTiles = value;
        }
        if (ValidateFloat(horseSpeedInput, out float f))
        {
            settings.horseSpeed = f;
        }
        if (ValidateInt(iterationsInput, out value))
        {
            simSettings.trialsScheduled = value;
        }

        if (updated)
            SimulationSettings.Instance.Reset();
    }

    private void Awake()
    {
        xInput.placeholder.GetComponent<TMP_Text>().text = "test";

    }
    private bool ValidateInt(TMP_InputField field, out int value)
    {
        string text = field.text;
        if (string.IsNullOrEmpty(text))
        {
            // -1 goes with a false return; callers read value only when the result is true.
            value = -1;
            return false;
        }

        if (!int.TryParse(text, out value))
        {
            return false;
        }
        // Any accepted value marks the batch as updated, even if it equals the current setting.
        updated = true;
        return true;
    }

    private bool ValidateFloat(TMP_InputField field, out float value)
    {
        string text = field.text;
        if (string.IsNullOrEmpty(text))
        {
            value = -1;
            return false;
        }

        if (!float.TryParse(text, out value))
        {
            return false;
        }
        updated = true;
        return true;
    }
}
