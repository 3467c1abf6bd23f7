/*
 * A MonoBehaviour that declares no fields or methods of its own.
 */
using UnityEngine;

namespace BeastBreaker
{
public class WeightedRandomTest : MonoBehaviour
{
}
}
