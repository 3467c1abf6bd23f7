/*
 * Holds one value and its integer weight, both set once by the constructor.
 */
using UnityEngine;

namespace BeastBreaker{
public class WeightedRandomChoice<T>
{
  public readonly T value;
  public readonly int weight;
  public WeightedRandomChoice(T value,int weight){
    this.value = value;
    this.weight = weight;
  }
}
}
