using UnityEngine;

/// <summary>
/// Colours of a cell in the display picture and in the results.
/// </summary>
public class CellValues : MonoBehaviour
{
    public Color empty = Color.white;
    public Color unharmed = Color.green;
    public Color injured = Color.yellow;
    public Color onFoot = Color.blue;
    public Color dead = Color.red;
}
