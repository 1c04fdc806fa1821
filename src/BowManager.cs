/// <summary>
/// Launch velocities (m/s) of arrows of 50, 75 and 100 g from bows of 70, 100, 130 and 160 lbf.
/// </summary>
public static class BowManager
{
    // -1: the arrow is too light for the bow
    private static readonly float[,] launchVelocities =
    {
        { 50f, 57f, -1f, -1f },
        { 43f, 50f, 55f, -1f },
        { 38f, 45f, 50f, 54f },
    };

    public static float GetLaunchVelocity(int massIndex, int drawIndex)
    {
        if (massIndex < 0 || massIndex >= launchVelocities.GetLength(0) || drawIndex < 0 || drawIndex >= launchVelocities.GetLength(1))
        {
            return -1f;
        }
        return launchVelocities[massIndex, drawIndex];
    }
}
