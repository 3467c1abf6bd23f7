using System;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Animations.Rigging;
using UnityEngine.Scripting.APIUpdating;

namespace BeastBreaker.Animation
{
	#region Job

	public struct FlipConstraintJob : IWeightedAnimationJob
	{
		public ReadWriteTransformHandle transformOne;
		public ReadWriteTransformHandle transformTwo;
		public ReadWriteTransformHandle transformThree;

		public BoolProperty flipHorizontally;
		public BoolProperty flipVertically;

		public FloatProperty jobWeight { get; set; }

		public void ProcessRootMotion(AnimationStream stream) { }

		public void ProcessAnimation(AnimationStream stream)
		{
			var w = jobWeight.Get(stream);
			// The weight is never blended. Any positive weight fully overwrites
			// x and y scale with plus or minus 1.
			if (w <= 0f) return;

			// Could be better to do rotation instead of scale, but I'll keep it simple for now and assume they always use scale.
			if(transformOne.IsValid(stream))
			{
				var currentScale = transformOne.GetLocalScale(stream);

				// Any previous x or y scale magnitude is discarded; only z is preserved.
				var x = flipHorizontally.Get(stream) ? -1 : 1;
				var y = flipVertically.Get(stream) ? -1 : 1;
				var z = currentScale.z;

				transformOne.SetLocalScale(stream, new Vector3(x, y, z));
			}

			// Could be better to do rotation instead of scale, but I'll keep it simple for now and assume they always use scale.
			if(transformTwo.IsValid(stream))
			{
				var currentScale = transformTwo.GetLocalScale(stream);

				var x = flipHorizontally.Get(stream) ? -1 : 1;
				var y = flipVertically.Get(stream) ? -1 : 1;
				var z = currentScale.z;

				transformTwo.SetLocalScale(stream, new Vector3(x, y, z));
			}

			// Could be better to do rotation instead of scale, but I'll keep it simple for now and assume they always use scale.
			if(transformThree.IsValid(stream))
			{
				var currentScale = transformThree.GetLocalScale(stream);

				var x = flipHorizontally.Get(stream) ? -1 : 1;
				var y = flipVertically.Get(stream) ? -1 : 1;
				var z = currentScale.z;

				transformThree.SetLocalScale(stream, new Vector3(x, y, z));
			}
		}

		/// <summary>
		/// Law of cosines: the angle between v1 and v2 given the opposite side length l. Nothing in
		/// this job calls it.
		/// </summary>
		private float TriangleAngle(Vector3 v1, Vector3 v2, float l)
		{
			float a = v1.magnitude;
			float b = v2.magnitude;
			float c = l;

			// The cosine is clamped before Acos so that rounding or an unreachable length never
			// produces NaN.
			float angle = (a * a + b * b - c * c) / (2 * a * b);
			return Mathf.Acos(Mathf.Clamp(angle, -1, 1));
		}
	}

	[Serializable]
	public struct FlipConstraintJobData : IAnimationJobData
	{
		public Transform transformOne;
		public Transform transformTwo;
		public Transform transformThree;
		[SyncSceneToStream]
		public bool flipHorizontally;
		[SyncSceneToStream]
		public bool flipVertically;


		public bool IsValid()
		{
			// Valid when at least one of the three transforms is set; the job skips the slots that
			// are unbound.
			return transformOne != null || transformTwo != null || transformThree != null;
		}

		public void SetDefaultValues()
		{
			transformOne = null;
			transformTwo = null;
			transformThree = null;
			flipHorizontally = false;
			flipVertically = false;
		}
	}

	#endregion

	#region Binder

	public class FlipConstraintJobBinder : AnimationJobBinder<FlipConstraintJob, FlipConstraintJobData>
	{
		public override FlipConstraintJob Create(Animator animator, ref FlipConstraintJobData data, Component component)
		{
			return new FlipConstraintJob
			{
				transformOne = ReadWriteTransformHandle.Bind(animator, data.transformOne),
				transformTwo = ReadWriteTransformHandle.Bind(animator, data.transformTwo),
				transformThree = ReadWriteTransformHandle.Bind(animator, data.transformThree),
				flipHorizontally = BoolProperty.Bind(animator, component, PropertyUtils.ConstructConstraintDataPropertyName("flipHorizontally")),
				flipVertically = BoolProperty.Bind(animator, component, PropertyUtils.ConstructConstraintDataPropertyName("flipVertically")),
			};
		}

		public override void Destroy(FlipConstraintJob job)
		{ }
	}

	#endregion

	#region Interface

	/// <summary>
	/// Exposes the flip job as a rig constraint component.
	/// </summary>
	public class FlipConstraint : RigConstraint<
		FlipConstraintJob,
		FlipConstraintJobData,
		FlipConstraintJobBinder> {}

	#endregion
}
