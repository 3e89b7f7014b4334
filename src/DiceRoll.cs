/*
 * Picks one of several outcomes with probability proportional to its positive weight. Weights and
 * outcomes sit in parallel lists with a running total. AddOutcome, or Add, which
 * collection-initializer syntax calls, appends to both lists; SetOutcomeWeight replaces one weight
 * and recomputes the total; Roll scales a uniform random value by the total and walks the
 * cumulative sums.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Used to roll a dice, with possible outcomes and odds.
public class DiceRoll<T> : IEnumerable<KeyValuePair<float,T>>
{
    public List<float> Weights { get { return weights; } }
    public List<T> Outcomes { get { return outcomes; } }
 
    List<float> weights;
    List<T> outcomes;
    float weightsSum;
 
    public DiceRoll()
    {
        this.weights = new List<float>();
        this.outcomes = new List<T>();
    }
 
    IEnumerator IEnumerable.GetEnumerator()
    {
        return ((IEnumerable<KeyValuePair<float, T>>)this).GetEnumerator();
    }
 
    IEnumerator<KeyValuePair<float, T>> IEnumerable<KeyValuePair<float, T>>.GetEnumerator()
    {
        // Pairs are copied into a fresh list, so changes made while iterating don't affect the
        // loop.
        List<KeyValuePair<float, T>> pairs = new List<KeyValuePair<float, T>>(outcomes.Count);
        for (int i = 0; i < outcomes.Count; i++)
            pairs.Add(new KeyValuePair<float, T>(weights[i], outcomes[i]));
        return pairs.GetEnumerator();
    }
 
    public void AddOutcome(float weight, T outcome)
    {
        if (weight <= 0f)
        {
            throw new ArgumentException("weight must not be <= 0.0");
        }
 
        weights.Add(weight);
        outcomes.Add(outcome);
        weightsSum += weight;
    }
 
    public void SetOutcomeWeight(float weight, T outcome)
    {
        if (weight <= 0f)
        {
            throw new ArgumentException("weight must not be <= 0.0");
        }
 
        // IndexOf uses default equality and takes the first match, so with duplicate outcomes only
        // that entry changes.
        int index = outcomes.IndexOf(outcome);
        if (index == -1)
        {
            throw new ArgumentException("outcome not found");
        }
 
        weights[index] = weight;
 
        weightsSum = 0f;
        for (int i = 0; i < weights.Count; i++)
            weightsSum += weights[i];
    }
 
    // Rolls a single outcome (object) from the supplied outcomes.
    public T Roll()
    {
        if (weights.Count == 0)
        {
            throw new Exception("no outcomes added!");
        }
 
        // Extrapolate the weighted sum to a dice roll
        float value = UnityEngine.Random.value * weightsSum;
        // Weights 1 and 3 give a total of 4; a draw of 2 skips the first bucket (2 > 1) and
        // returns the second (2 <= 4).
        float sum = 0f;
        for (int i = 0; i < weights.Count; i++)
        {
            if (value <= sum + weights[i])
                return outcomes[i];
            sum += weights[i];
        }
        // Reached only if rounding leaves value above the final cumulative sum.
        return outcomes[outcomes.Count - 1];
    }
 
    // Convenience function for Add outcome?
    public void Add(float weight, T outcome)
    {
        AddOutcome(weight, outcome);
    }
}
