/*
 * An empty component with no members or behavior of its own.
 */
using Galnefen.Attributes;
using UnityEngine;

namespace Galnefen.FX
{
    public class FXStageManager : MonoBehaviour
    {
    }
}
