/*
 * Creates one Random instance in the static constructor and uses it for every double returned,
 * whether in [0,1) or scaled to a range.
 */
using System;
namespace selmeRex.Core.Particle;
public static class RandomData
{
    private static readonly Random _random;

    static RandomData()
    {
        _random = new Random();
    }

    public static double GetDouble()
    {
        return _random.NextDouble();
    }

    public static double GetDouble(double maxValue)
    {
        return GetDouble(0, maxValue);
    }

    public static double GetDouble(double minValue, double maxValue)
    {
        // Scales NextDouble's [0,1) into [min,max). For example, min 2, max 6 and a draw of 0.5
        // give 2 + 0.5 × 4 = 4.
        return minValue + (_random.NextDouble() * (maxValue - minValue));
    }
}
