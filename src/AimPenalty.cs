/// <summary>
/// Widens an aim error once a value (a distance or an arc) passes a threshold.
/// </summary>
public class AimPenalty
{
    public float threshold;
    public float multiplier = 1f;
    public float flatAdditivePenalty;
    public float perUnitAdditivePenalty;
    public float perUnitMultiplier;

    public float Apply(float error, float value)
    {
        if (value <= threshold)
        {
            return error;
        }

        float excess = value - threshold;
        return error * (multiplier + perUnitMultiplier * excess) + flatAdditivePenalty + perUnitAdditivePenalty * excess;
    }
}
