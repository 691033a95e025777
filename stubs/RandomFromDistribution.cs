// Stands in for a third-party random utility: draws from an exponential distribution cut to [min, max] (inverse CDF),
// using UnityEngine.Random so the engine's seed replays it.
using System;

public static class RandomFromDistribution
{
    public enum Direction_e
    {
        Right
    }

    /// <summary>
    /// exponent is the rate: Right puts the most weight at min, falling toward max. A rate of 0 is uniform, a
    /// negative rate leans the other way.
    /// </summary>
    public static float RandomRangeExponential(float min, float max, float exponent, Direction_e direction)
    {
        double range = max - min;
        double u = UnityEngine.Random.value;
        double offset;
        if (range <= 0 || Math.Abs(exponent * range) < 1e-9)
            offset = u * range;
        else
            offset = -Math.Log(1 - u * (1 - Math.Exp(-exponent * range))) / exponent;

        if (double.IsNaN(offset))
            offset = 0;
        offset = Math.Min(Math.Max(offset, 0), Math.Max(range, 0));
        return (float)(min + offset);
    }
}
