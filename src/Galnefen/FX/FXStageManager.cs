using Galnefen.Attributes;
using UnityEngine;
using SPACE = Galnefen.Attributes.HeaderAttribute;

namespace Galnefen.FX
{
    /// <summary>
    /// Holds no behaviour of its own.
    /// </summary>
    public class FXStageManager : MonoBehaviour
    {
    }
}
