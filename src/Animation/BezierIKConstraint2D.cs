/*
 * Animation Rigging constraint that lays a 2D joint chain along a cubic bezier curve. The binder
 * walks up from the tip's parent toward the root and collects up to eight in-between joints. It
 * binds these, together with the root, the tip, the anchors, the handles and the four flags, into
 * a job. Each frame the job reads p0 from the root anchor, p1 from the root handle, p2 from the
 * tip handle and p3 from the tip anchor. It moves each mid joint to its point on the curve, turns
 * it in z to the curve's tangent, and can also pin and aim the root and the tip. Every write is
 * blended by the constraint weight.
 */
using System;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Animations.Rigging;
using UnityEngine.Scripting.APIUpdating;

namespace BeastBreaker.Animation
{
	#region Job

	/// <summary>
	///	2D Bezier IK Job.
	/// Places up to eight mid joints between the root and the tip along a cubic bezier curve
	/// defined by the root and tip anchors and their handles.
	/// </summary>
	public struct BezierIKConstraint2DJob : IWeightedAnimationJob
	{
		//Anchors and handles of start
		public ReadWriteTransformHandle root;
		/// <summary>
		/// Its position is read as p0, where the curve starts.
		/// </summary>
		public ReadOnlyTransformHandle rootAnchor;
		/// <summary>
		/// Its position is read as p1, which sets the direction the curve leaves the start.
		/// </summary>
		public ReadOnlyTransformHandle rootHandle;

		public BoolProperty translateRoot;
		public BoolProperty rotateRoot;

		/// <summary>
		/// mid1 is the tip's parent, and the numbers climb toward the root, so mid8 is the joint
		/// nearest the root.
		/// </summary>
		public ReadWriteTransformHandle mid1;
		public ReadWriteTransformHandle mid2;
		public ReadWriteTransformHandle mid3;
		public ReadWriteTransformHandle mid4;
		public ReadWriteTransformHandle mid5;
		public ReadWriteTransformHandle mid6;
		public ReadWriteTransformHandle mid7;
		public ReadWriteTransformHandle mid8;

		//Anchors and handles of end
		public ReadWriteTransformHandle tip;
		/// <summary>
		/// Its position is read as p3, where the curve ends, and the tip moves to it when
		/// translateTip is set.
		/// </summary>
		public ReadOnlyTransformHandle tipAnchor;
		/// <summary>
		/// Its position is read as p2; the tip aims along the direction from this handle to
		/// tipAnchor.
		/// </summary>
		public ReadOnlyTransformHandle tipHandle;

		public BoolProperty translateTip;
		public BoolProperty rotateTip;

		public FloatProperty jobWeight { get; set; }

		//Early motions, we are not dependent on these...
		public void ProcessRootMotion(AnimationStream stream) { }

		//Our procedural animation
		public void ProcessAnimation(AnimationStream stream)
		{
			// At weight 0 nothing is read or written, so the animated pose is left as it was.
			var w = jobWeight.Get(stream);

			if (w > 0f)
			{
				// Counts the filled mid slots. The binder fills them in order, so the highest
				// valid slot equals the count. With zero mids the loop below is skipped.
				var tiplod = mid8.IsValid(stream) ? 8 :
					mid7.IsValid(stream) ? 7 :
					mid6.IsValid(stream) ? 6 :
					mid5.IsValid(stream) ? 5 :
					mid4.IsValid(stream) ? 4 :
					mid3.IsValid(stream) ? 3 :
					mid2.IsValid(stream) ? 2 :
					mid1.IsValid(stream) ? 1 :
					0;

				var p0 = rootAnchor.GetPosition(stream);
				var p1 = rootHandle.GetPosition(stream);
				var p2 = tipHandle.GetPosition(stream);
				var p3 = tipAnchor.GetPosition(stream);

				// Root
				if(translateRoot.Get(stream))
				{
					root.SetPosition(stream, Vector3.Lerp(root.GetPosition(stream), p0, w));
				}

				if(rotateRoot.Get(stream))
				{
					var rootTangent = p1 - p0;
					// Atan2 gives the z angle in degrees; for example, a tangent of (0, 1) gives
					// 90.
					float rootAngle = (float)Math.Atan2(rootTangent.y, rootTangent.x) * Mathf.Rad2Deg;
					root.SetRotation(stream, Quaternion.Slerp(root.GetRotation(stream), Quaternion.Euler(0f, 0f, rootAngle), w));
				}

				// Mid Bones
				// Up to 8 mids between the root and the tip.
				// The +1 / -1 at the end of 1/(tiplod+1) force the visual rendered points to align a bit better with p0 and p1.
				for(int i = tiplod; i >= 1; i--)
				{
					// Spaces the mids evenly, strictly between 0 and 1, since those two values
					// belong to the root and the tip. With three mids, mid3 gets 0.25, mid2 gets
					// 0.5 and mid1 gets 0.75.
					float t = (float)(tiplod - i + 1) / (float)(tiplod + 1);
					var mid = i == 1 ? mid1 :
							  i == 2 ? mid2 :
							  i == 3 ? mid3 :
							  i == 4 ? mid4 :
							  i == 5 ? mid5 :
							  i == 6 ? mid6 :
							  i == 7 ? mid7 :
							  mid8;

					// Curve handling
					var oneMinusT = 1.0f - t;
					// This is the Bernstein form of the cubic bezier; at t = 0.5 the four weights
					// are 1/8, 3/8, 3/8 and 1/8.
					var point = (p0 * (oneMinusT * oneMinusT * oneMinusT)) + // Points being pulled towards
								(p1 * (3 * t * oneMinusT * oneMinusT)) +   // the handles.
								(p2 * (3 * t * t * oneMinusT)) +
								(p3 * (t * t * t));

					mid.SetPosition(stream, Vector3.Lerp(mid.GetPosition(stream), point, w));

					// Twisty motion handling
					var tangent = ((p1 - p0) * (3 * oneMinusT * oneMinusT)) +
								  ((p2 - p1) * (6 * t * oneMinusT)) +
								  ((p3 - p2) * (3 * t * t));

					float angle = (float)Math.Atan2(tangent.y, tangent.x) * Mathf.Rad2Deg;
					mid.SetRotation(stream, Quaternion.Slerp(mid.GetRotation(stream), Quaternion.Euler(0, 0, angle), w));
				}

				// Tip
				if(translateTip.Get(stream))
				{
					tip.SetPosition(stream, Vector3.Lerp(tip.GetPosition(stream), tipAnchor.GetPosition(stream), w));
				}

				if(rotateTip.Get(stream))
				{
					// Takes the direction from the tip handle to the tip anchor, which matches the
					// curve's tangent at t = 1.
					var tangent = tipAnchor.GetPosition(stream) - tipHandle.GetPosition(stream);
					float tangentAngle = (float)Math.Atan2(tangent.y, tangent.x) * Mathf.Rad2Deg;
					tip.SetRotation(stream, Quaternion.Slerp(tip.GetRotation(stream), Quaternion.Euler(0f, 0f, tangentAngle), w));
				}
			}
		}
	}

	/// <summary>
	/// The four bools are synced from the component into the animation stream, so the job can read
	/// their current values each frame.
	/// </summary>
	[Serializable]
	public struct BezierIKConstraint2DJobData : IAnimationJobData
	{
		public Transform root;
		public Transform rootAnchor;
		public Transform rootHandle;

		[SyncSceneToStream]
		public bool translateRoot;

		[SyncSceneToStream]
		public bool rotateRoot;

		public Transform tip;
		public Transform tipAnchor;
		public Transform tipHandle;

		[SyncSceneToStream]
		public bool translateTip;

		[SyncSceneToStream]
		public bool rotateTip;

		/// <summary>
		/// All six end transforms are required; the mid joints are found by the binder and are
		/// never set here.
		/// </summary>
		public bool IsValid()
		{
			return root != null && rootAnchor != null && rootHandle != null && tip != null && tipAnchor != null && tipHandle != null;
		}

		public void SetDefaultValues()
		{
			root = null;
			rootAnchor = null;
			rootHandle = null;
			translateRoot = true;
			rotateRoot = true;

			tip = null;
			tipAnchor = null;
			tipHandle = null;
			translateTip = true;
			rotateTip = true;
		}
	}

	#endregion

	#region Binder

	public class BezierIKConstraint2DJobBinder : AnimationJobBinder<BezierIKConstraint2DJob, BezierIKConstraint2DJobData>
	{
		public override BezierIKConstraint2DJob Create(Animator animator, ref BezierIKConstraint2DJobData data, Component component)
		{
			// Slots that stay null are bound as mids the job later skips through IsValid.
			Transform mid1 = null, mid2 = null, mid3 = null, mid4 = null, mid5 = null, mid6 = null, mid7 = null, mid8 = null;

			if (data.tip.gameObject != data.root.gameObject)
			{
				// Climbs until it reaches the root or the top of the hierarchy. Ancestors past the
				// eighth are passed over, so those joints are not driven.
				for (Transform t = data.tip.parent; t != null && t.gameObject != data.root.gameObject; t = t.parent)
				{
					if (mid1 == null)
						mid1 = t;
					else if (mid2 == null)
						mid2 = t;
					else if (mid3 == null)
						mid3 = t;
					else if (mid4 == null)
						mid4 = t;
					else if (mid5 == null)
						mid5 = t;
					else if (mid6 == null)
						mid6 = t;
					else if (mid7 == null)
						mid7 = t;
					else if (mid8 == null)
						mid8 = t;
				}
			}

			// The names given to ConstructConstraintDataPropertyName must match the JobData field
			// names, so that each flag binds to its synced value.
			return new BezierIKConstraint2DJob
			{
				root = ReadWriteTransformHandle.Bind(animator, data.root),
				rootAnchor = ReadOnlyTransformHandle.Bind(animator, data.rootAnchor),
				rootHandle = ReadOnlyTransformHandle.Bind(animator, data.rootHandle),
				translateRoot = BoolProperty.Bind(animator, component, PropertyUtils.ConstructConstraintDataPropertyName("translateRoot")),
				rotateRoot = BoolProperty.Bind(animator, component, PropertyUtils.ConstructConstraintDataPropertyName("rotateRoot")),

				tip = ReadWriteTransformHandle.Bind(animator, data.tip),
				tipAnchor = ReadOnlyTransformHandle.Bind(animator, data.tipAnchor),
				tipHandle = ReadOnlyTransformHandle.Bind(animator, data.tipHandle),
				translateTip = BoolProperty.Bind(animator, component, PropertyUtils.ConstructConstraintDataPropertyName("translateTip")),
				rotateTip = BoolProperty.Bind(animator, component, PropertyUtils.ConstructConstraintDataPropertyName("rotateTip")),

				mid1 = ReadWriteTransformHandle.Bind(animator, mid1),
				mid2 = ReadWriteTransformHandle.Bind(animator, mid2),
				mid3 = ReadWriteTransformHandle.Bind(animator, mid3),
				mid4 = ReadWriteTransformHandle.Bind(animator, mid4),
				mid5 = ReadWriteTransformHandle.Bind(animator, mid5),
				mid6 = ReadWriteTransformHandle.Bind(animator, mid6),
				mid7 = ReadWriteTransformHandle.Bind(animator, mid7),
				mid8 = ReadWriteTransformHandle.Bind(animator, mid8)
			};
		}

		public override void Destroy(BezierIKConstraint2DJob job)
		{ }
	}

	#endregion

	#region Interface

	/// <summary>
	/// Component that ties the job, its data and the binder together so a rig can run it.
	/// </summary>
	public class BezierIKConstraint2D : RigConstraint<
		BezierIKConstraint2DJob,
		BezierIKConstraint2DJobData,
		BezierIKConstraint2DJobBinder> {}

	#endregion
}
