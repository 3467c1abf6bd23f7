using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Animations.Rigging;
using UnityEngine.Scripting.APIUpdating;

namespace BeastBreaker.Animation
{
	#region Job

	/// <summary>
	///	Two Bone IK job.
	/// Solves FK and IK for a three-joint corporal chain, i.e. the shoulder/upper limb,
	/// the elbow/lower limb and the wrist/extremity.
	/// If the target position is out of reach, the chain is stretched along the vector
	/// towards the target as much as possible.
	/// </summary>
	public struct TwoBoneIKConstraint2DJob : IWeightedAnimationJob
	{
		public ReadWriteTransformHandle root;

		public ReadWriteTransformHandle mid;

		//Tip and IK target.
		public ReadWriteTransformHandle tip;
		public ReadOnlyTransformHandle target;

		public BoolProperty flip;

		public FloatProperty jobWeight { get; set; }

		//Early motions, we are not dependent on these...
		public void ProcessRootMotion(AnimationStream stream) {}

		//Our procedural animation
		public void ProcessAnimation(AnimationStream stream)
		{
			var w = jobWeight.Get(stream);

			if (w > 0f)
			{
				//Local cache for FK and IK operations.
				Vector3 rootPos = root.GetPosition(stream),
						midPos = mid.GetPosition(stream),
						tipPos = tip.GetPosition(stream),
						targetPos = target.GetPosition(stream);

				Quaternion rootRot = root.GetRotation(stream),
						   midRot = mid.GetRotation(stream),
						   tipRot = tip.GetRotation(stream),
						   targetRot = target.GetRotation(stream);

				//Get three vectors between the joints of the chain.
				var a = midPos - rootPos;
				var b = tipPos - midPos;
				var c = tipPos - rootPos;

				//Get the vector to IK target.
				var toTarget = targetPos - rootPos;

				//Compute Law of Cosines and the reach of the plausible range of motion.
				float aSqrMagnitude = a.magnitude + b.magnitude;
				float cSqrMagnitude = c.magnitude;
				// Reach is capped at the full chain length, so a target out of range straightens
				// the limb fully.
				float reach = Mathf.Min(toTarget.magnitude, aSqrMagnitude);

				//Compute two angles of this chain, a and c, in radians.
				float midAngleIK = TriangleAngle(a, b, cSqrMagnitude); //Middle is the elbow/knee depending on the case
				// The elbow delta is the current angle minus the angle needed for the target
				// distance. flip picks which way the elbow bends.
				float midAngle = TriangleAngle(a, b, reach);

				Vector3 axis = flip.Get(stream) ? Vector3.back : Vector3.forward;
				var midRotationDelta = Quaternion.AngleAxis((midAngleIK - midAngle) * Mathf.Rad2Deg, axis);

				// The full-weight rotation is applied first so the tip position can be re-read as
				// if the elbow were already solved. It is then replaced by the weighted blend.
				mid.SetRotation(stream, midRotationDelta * midRot);

				tipPos = tip.GetPosition(stream);

				mid.SetRotation(stream, Quaternion.Slerp(midRot, midRotationDelta * midRot, w));

				//Limb undergoes FK if it cannot reach its target in order to stretch its limits.
				//Second, the root is rotated so that the tip aims at the target (stretch).
				c = tipPos - rootPos;
				// The root then turns the solved tip direction onto the target direction; at
				// weight 1 the tip lies along the line to the target.
				var rootRotationDelta = Quaternion.FromToRotation(c, toTarget);
				root.SetRotation(stream, Quaternion.Slerp(rootRot, rootRotationDelta * rootRot, w));

				//The tip takes on the target's rotation.
				tip.SetRotation(stream, Quaternion.Slerp(tipRot, targetRot, w));
			}
		}

		private float TriangleAngle(Vector3 v1, Vector3 v2, float l)
		{
			float cosine = ((v1.magnitude * v1.magnitude) + (v2.magnitude*v2.magnitude) - (l*l)) / ((v1.magnitude * v2.magnitude) * 2f);
			return Mathf.Acos(Mathf.Clamp(cosine, -1f, 1f));
		}
	}
	#endregion
}
