/*
 * Keeps a text field and a scrollbar in step over the range minValue to maxValue, and the text is
 * the value that GetValue reads.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InputScroller : MonoBehaviour
{
    public float minValue;
    public float maxValue = 1f;
    public TMP_InputField inputField;
    public Scrollbar scrollbar;

    private bool scrollInput = true;

    public void SetValue(float value)
    {
        value = Mathf.Clamp(value, minValue, maxValue);
        inputField.text = value.ToString();
        OnTextUpdated(inputField.text);
    }

    public void OnScrollbarUpdated(float value)
    {
        if (scrollInput)
        {
            // Maps the bar's 0 to 1 back into the range; for example 0.25 over 0 to 10 gives 2.5.
            value = minValue + value * (maxValue - minValue);
            inputField.text = value.ToString();
        }
    }

    public void OnTextUpdated(string value)
    {
        if (!float.TryParse(value, out float number))
        {
            return;
        }
        // Clearing the flag stops the scrollbar's change callback from writing a converted value
        // back into the text while the text is driving the bar.
        scrollInput = false;
        // With range 0 to 10, a typed 2.5 sets the bar to 0.25; typed values are clamped only in
        // SetValue, not here.
        float scrollValue = (number - minValue)/(maxValue-minValue);
        scrollbar.value = scrollValue;
        scrollInput = true;
    }

    private float ConvertScrollValue(float value)
    {
        return minValue + value * (maxValue - minValue);
    }

    public float GetValue()
    {
        if (!float.TryParse(inputField.text, out float value))
        {
            return minValue;
        }
        return value;
    }
}
