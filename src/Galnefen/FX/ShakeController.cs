using System.Collections;
using System.Collections.Generic;
using BeastBreaker;
using UnityEngine;

namespace Galnefen.FX
{
	/// <summary>
	/// Adds the offsets of every running shake to the rest position each frame. Only the instance
	/// on Camera.main registers as cameraShaker.
	/// </summary>
	public class ShakeController : MonoBehaviour
	{
		public static ShakeController cameraShaker;

		/// <summary>
		/// Scales each shake on top of the player's shakeIntensity setting.
		/// </summary>
		public float multiplier = 1.0f;
	
		// The center of the camera - the point at which it rests after all the shake is done
		private Vector3 center;
		// The 3D offsets to be applied from this frame (separate offsets allow for multiple simultaneous shakes)
		private List<Vector3> offsets;

		// local seed so that multiple simultaneous shakes don't all sync together
		private float seedRandoX;
		private float seedRandoY;
	
		public void Awake()
		{
			Recenter ();
			offsets = new List<Vector3> ();

			seedRandoX = Random.value * 10;
			seedRandoY = Random.value * 10;

			Camera cam = GetComponent<Camera>();
			if (cam != null && Camera.main == cam)
			{
				cameraShaker = this;
			}
		}

		/// <summary>
		/// Call this after moving the object on purpose. Otherwise the next shaking frame snaps it
		/// back to the old center.
		/// </summary>
		public void Recenter()
		{
			center = transform.localPosition;
		}
	
		private void Update()
		{
			// Each coroutine adds a fresh offset every frame, so the list is cleared after use.
			// With no shakes running the transform is left untouched.
			if (offsets.Count != 0) {
				transform.localPosition = center + GetTotalOffset ();
				offsets.Clear ();
			}
		}

		public void Shake(ShakeDefinition shakeDef, float magnitude = 1.0f)
		{
			Shake(shakeDef, Vector2.zero, magnitude);
		}

		public void Shake(ShakeDefinition shakeDef, Vector2 direction, float magnitude = 1.0f)
		{
			// if it starts at a non-trivial intensity, there will be a harsh snap
			if (shakeDef.curve.Evaluate(0f) >= 0.75f)
				Debug.LogWarning("WARNING: The shake '" + shakeDef.name + "' begins at too high of an intensity! " +
				                 "Make sure the curve starts around 0", shakeDef);
			
			StartCoroutine(ShakeCo(shakeDef, direction, magnitude));
		}
	
		private IEnumerator ShakeCo(ShakeDefinition shakeDef, Vector2 direction, float magnitude)
		{
			// Fixed when the shake starts, so setting changes do not affect a shake already
			// running.
			float useAmplitude = shakeDef.amplitude * GetTotalMultiplier() * magnitude;

			Vector3 offset = new Vector3();
		
			// Random starting offsets to make sure multiple shakes don't track each other
			float randomOffset1 = Random.value * 10f;
			float randomOffset2 = Random.value * 10f;

			float t = 0f;
			while (t < shakeDef.duration)
			{
				// Time
				t += Time.deltaTime;

				var progress = Mathf.Clamp01(t / shakeDef.duration);

				switch (shakeDef.direction)
				{
					case ShakeDirection.Random:
					case ShakeDirection.Horizontal:
					case ShakeDirection.Vertical:
						// Random fills both axes; Horizontal and Vertical leave the other axis at
						// zero.
						if (shakeDef.direction != ShakeDirection.Vertical)
							offset.x = shakeDef.Evaluate(t, randomOffset1) * useAmplitude;
						if (shakeDef.direction != ShakeDirection.Horizontal)
							offset.y = shakeDef.Evaluate(t, randomOffset2) * useAmplitude;
						break;
					
					case ShakeDirection.Directional:
						offset = direction * shakeDef.Evaluate(t, 0) * useAmplitude;
						break;
					
					default:
						throw new System.NotImplementedException();
				}

				offsets.Add(offset);
				yield return null;
			}
		}
		
		private float GetTotalMultiplier()
		{
			var strength = 1.0f;
			
			// Without a SettingsController, full strength 1 is used.
			if (SettingsController.I != null)
				strength = (SettingsController.I.state as BBSettings).game.shakeIntensity;

			return strength * multiplier;
		}

		private Vector3 GetTotalOffset()
		{
			Vector3 offset = Vector3.zero;
			foreach (var offs in offsets)
				offset += offs;

			return offset;
		}

	}
}
