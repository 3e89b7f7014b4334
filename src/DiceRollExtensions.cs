/*
 * Returns the final entry of a dice roll's outcome list; an empty list throws.
 */
using System.Collections.Generic;
using UnityEngine;

public static class DiceRollExtensions
{
    public static T GetLastOutcome<T>(this DiceRoll<T> diceRoll)
    {
        List<T> outcomes = diceRoll.Outcomes;
        return outcomes[outcomes.Count - 1];
    }
}
