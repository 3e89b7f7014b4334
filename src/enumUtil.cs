/*
 * Enum helpers that fall back to the first entry of Enum.GetValues, which is ordered by underlying
 * value, instead of failing.
 */
using UnityEngine;
using System;

public static class EnumUtil
{
    public static bool TryParse<TEnum>(string stringValue, out TEnum parsedValue)
    {
        // IsDefined needs an exact, case-sensitive declared name; a numeric string or different
        // casing fails here.
        bool isDefined = Enum.IsDefined(typeof(TEnum), stringValue);
        if (!isDefined)
        {
            parsedValue = GetAnyValue<TEnum>();
            return false;
        }
        else
        {
            parsedValue =
                (TEnum)Enum.Parse(typeof(TEnum), stringValue);
            return true;
        }
    }

    public static TEnum GetAnyValue<TEnum>()
    {
        System.Array values = Enum.GetValues(typeof(TEnum));
        return (TEnum)values.GetValue(0);
    }

    public static TEnum GetEnumFor<TEnum>(int intVal)
    {
        System.Array values = Enum.GetValues(typeof(TEnum));
        // Indexes by position, not value: for an enum with A=10 and B=20, 1 returns B, while 5 or
        // -1 returns A.
        if (intVal >= 0 && values.Length > intVal)
        {
            return (TEnum) values.GetValue(intVal); 
        }
        return (TEnum)values.GetValue(0);
    }
}
