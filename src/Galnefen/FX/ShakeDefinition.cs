/*
 * Asset holding a shake's timing, strength and direction mode; Evaluate samples a wave at time t
 * and scales it by the curve at the clamped fraction t / duration.
 */
using UnityEngine;

namespace Galnefen.FX
{
	
	[CreateAssetMenu(fileName = "NewShake", menuName = "Galnefen/Shake", order = 20)]
	public class ShakeDefinition : ScriptableObject
	{
		public float duration = 1f;
		public float amplitude = 1f;
		public float frequency = 1f;

		public ShakeDirection direction;

		public AnimationCurve curve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);

		public bool isDirectional => direction == ShakeDirection.Directional;

		public float Evaluate(float t, float randomOffset = 0f)
		{
			// Randoness going back and forth
			float tPower = Mathf.Clamp01(t / duration);

			float value = VoHelp.ToOneAndBack((t + 0.5f + randomOffset) * frequency);
			
			// Only non-directional shakes are shifted down by 0.5; directional ones keep the raw
			// sample, which ShakeController multiplies by a direction vector.
			if (!isDirectional)
				value -= 0.5f;

			// Apply necessary decay through the animation curve
			return value * curve.Evaluate(tPower);
		}
	}
}
