/*
 * Picks items at random in proportion to their integer weights. Each added choice adds its weight
 * to a running total. Select draws an integer below that total and walks the cumulative weights of
 * the choices until the sum passes the number drawn, which picks the item whose range contains it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker
{
public class WeightedRandom<T>
{
    public void AddChoice(T value, int weight)
    {
        AddChoice(new WeightedRandomChoice<T>(value, weight));
    }

    public void AddChoice(WeightedRandomChoice<T> choice)
    {
        totalWeight += choice.weight;
        choices.Add(choice);
    }

    public void AddChoices(params WeightedRandomChoice<T>[] choices)
    {
        foreach (WeightedRandomChoice<T> choice in choices)
            totalWeight += choice.weight;
        this.choices.AddRange(choices);
    }

    public T Select()
    {
        // The integer overload of Random.Range excludes its maximum. With weights 1 and 3, the
        // total is 4: a draw of 0 picks the first item, and a draw of 1 to 3 picks the second.
        int value = Random.Range(0, totalWeight); // Remaining weight of choices left to be checked
        int pos = 0; // Cumulative weight of the choices checked so far

        for(int i = 0; i < choices.Count; ++i)
        {
            pos += choices[i].weight;
            if(pos > value)
            {
                return choices[i].value;
            }
        }
        // This is reached when the total weight is 0, for example when there are no choices,
        // because Range(0, 0) returns 0 and no cumulative sum is greater than 0.
        return default(T);
    }

    public T[] SelectMultiple(int amount)
    {
        // Each result is an independent draw, so the same item can appear more than once; a
        // negative amount throws when the array is created.
        T[] results = new T[amount];
        for(int i = 0; i < amount; ++i)
        {
            results[i] = Select();
        }
        return results;
    }

    private readonly System.Collections.Generic.List<WeightedRandomChoice<T>> choices = new System.Collections.Generic.List<WeightedRandomChoice<T>>();
    private int totalWeight;
}

}
