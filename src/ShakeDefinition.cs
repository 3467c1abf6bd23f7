/*
 * Shake settings stored as an asset: duration, amplitude, frequency, a curve that by default eases
 * from 1 to 0, and which axes shake.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewShake", menuName = "Vo/Shake", order = 20)]
public class ShakeDefinition : ScriptableObject
{
    public float duration = 1;
    public float amplitude = 1;
    public float frequency = 1;
    public AnimationCurve curve = AnimationCurve.EaseInOut(0, 1, 1, 0);
    public bool shakeHorizontal = true;
    public bool shakeVertical = true;
}
