/*
 * Keeps pairs of text fields and scrollbars in sync by mapping a 0..1 scrollbar position linearly
 * onto [minX, maxX] or [minY, maxY]. Text-to-scrollbar updates clear scrollInput while they move
 * the scrollbar, so a text update triggered by that move is skipped. The Y side works only when a
 * Y scrollbar is assigned. GetValues falls back to the minimums when text does not parse.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class XYScroller : MonoBehaviour
{
    public TMP_InputField XInput, YInput;
    public Scrollbar XScrollbar, YScrollbar;
    public float minX, minY;
    public float maxX = 10f, maxY = 10f;

    /// <summary>
    /// Cleared only during XScrollUpdate and YScrollUpdate, to stop text and scrollbar from
    /// updating each other in a loop.
    /// </summary>
    bool scrollInput = true;
    bool yActive = false;
    void Awake()
    {
        // Decided once in Awake, and it controls whether SetValues and GetValues touch the Y
        // controls.
        if (YScrollbar != null) yActive = true;
    }

    public void SetValues()
    {
        var simSettings = SimulationSettings.Instance.fieldSettings;
        Vector2 values = simSettings.GetCellDimensions();
        SetValues(values);
    }
    
    public void SetValues(float xVal, float yVal)
    {
        XInput.text = xVal.ToString();
        XScrollUpdate(XInput.text);
        if (yActive)
        {
            YInput.text = yVal.ToString();

            YScrollUpdate(YInput.text);
        }
    }

    public void SetValues(Vector2 values)
    {
        SetValues(values.x, values.y);
    }

    public float ConvertX(float value)
    {
        // Example: with minX 0 and maxX 10, a value of 0.3 gives 3.
        return minX + value * (maxX - minX);
    }

    public float ConvertY(float value)
    {
        return minY + value * (maxY - minY);
    }




    public void XTextUpdate(float value)
    {
        if (scrollInput)
        {
            value = minX + (value * (maxX - minX));
            XInput.text = value.ToString();
        }
    }

    public void XScrollUpdate(string value)
    {
        if (!float.TryParse(value, out float number))
            return;
        scrollInput = false;

        // Inverse of ConvertX. With minX 0 and maxX 10, the text "4" gives 0.4.
        float scrollValue = (number - minX) / (maxX - minX);
        XScrollbar.value = scrollValue;
        scrollInput = true;
    }

    public void YTextUpdate(float value)
    {
        if (scrollInput)
        {
            value = minY + value * (maxY - minY);
            YInput.text = value.ToString();
        }
    }

    public void YScrollUpdate(string value)
    {
        if (!float.TryParse(value, out float number))
            return;

        scrollInput = false;

        float scrollValue = (number - minY) / (maxY - minY);
        YScrollbar.value = scrollValue;
        scrollInput = true;
    }

    public Vector2 GetValues()
    {
        // Without a Y side, y is the text "1", which parses to 1.
        string y = yActive ? YInput.text : "1";
        // X text that fails to parse yields minX, and unparsable Y text yields minY.
        return new Vector2(float.TryParse(XInput.text, out float x) ? x : minX, float.TryParse(y, out float yValue) ? yValue : minY);
    }
}
