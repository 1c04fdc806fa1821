using UnityEngine;
using TMPro;

/// <summary>
/// One piece of the knight model's armour, with its thickness in mm and its field on the knight
/// screen.
/// </summary>
public class ArmourPiece : MonoBehaviour
{
    public float thickness;
    // Part of the horse rather than the rider
    public bool horse;
    public TMP_InputField input;
    public Color highlightColour = Color.yellow;

    private Color baseColour;

    public void SetArmourThickness(float value)
    {
        thickness = value;
        InitializeInputValue();
    }

    public void SubscribeUI()
    {
        input.onEndEdit.AddListener(OnInputEdited);
    }

    public void UnsubscribeUI()
    {
        input.onEndEdit.RemoveListener(OnInputEdited);
    }

    private void OnInputEdited(string text)
    {
        if (float.TryParse(text, out float value))
        {
            thickness = value;
        }
    }

    public void InitializeInputValue()
    {
        input.text = thickness.ToString();
    }

    public void Highlight()
    {
        Material material = GetComponent<MeshRenderer>().material;
        baseColour = material.color;
        material.color = highlightColour;
    }

    public void ClearHighlight()
    {
        GetComponent<MeshRenderer>().material.color = baseColour;
    }
}
