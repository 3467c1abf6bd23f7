/*
 * A PropertyAttribute that takes no arguments and holds no data.
 */
using UnityEngine;

namespace BeastBreaker
{
public class CharacterExpressionAttribute : PropertyAttribute
{
    public CharacterExpressionAttribute()
    { }
}
}
