/*
 * Picks random elements and numbers with UnityEngine.Random; its integer Range excludes the upper
 * bound, so an index pick covers the whole array.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomUtil
{
    public static string Rnd(string[] values)
    {
        return values[Random.Range(0,values.Length)];
    }

    public static float Rnd(float[] values)
    {
        return values[Random.Range(0,values.Length)];
    }

    public static float Rnd(List<float> values)
    {
        // Unlike the array overloads, an empty list logs a warning and returns 0 instead of
        // indexing.
        if (values.Count > 0)
        {
            return values[Random.Range(0,values.Count)];
        }
        UtilScript.LogWarning("Attempted to get a random value, but couldn't.");
        return 0;

    }

    public static float Rnd(float min, float max)
    {
        return Random.value * (max - min) + min;
    }

    public static int Rnd(int min, int max)
    {
        // Truncation makes results run from min to max - 1 in practice: min 2 and max 5 give 2 +
        // (int)(value * 3), which is 2, 3 or 4, and 5 only when Random.value is exactly 1.
        return (int) (Random.value * (max - min)) + min;
    }

    public static int RndIdx(object[] arr)
    {
        return Random.Range(0,arr.Length);
    }

    public static T Rnd<T>(T[] values) where T:Object
    {
        return values[Random.Range(0,values.Length)];
    }

    public static T Rnd<T>(List<T> values) where T:Object
    {
        return values[Random.Range(0,values.Count)];
    }
}
