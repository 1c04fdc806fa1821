using UnityEngine;

/// <summary>
/// A mounted knight of the charge; his horse can take two injuries, the third unhorses him.
/// </summary>
public class Knight
{
    public (int x, int y) position;
    public bool alive = true;
    public bool horse = true;
    public int horseInjuries;

    public Knight((int x, int y) position)
    {
        this.position = position;
    }

    /// <summary>
    /// The arrow goes through when its speed against the face (velocity x cos angle) beats 30 m/s
    /// for each mm of armour.
    /// </summary>
    public void RegisterHit(ArmourPiece armour, float velocity, float angle, Vector3 aimVector)
    {
        if (!alive || velocity * Mathf.Cos(angle * Mathf.Deg2Rad) <= 30f * armour.thickness)
        {
            return;
        }

        if (!armour.horse)
        {
            alive = false;
        }
        else if (horse && ++horseInjuries >= 3)
        {
            horse = false;
        }
    }
}
