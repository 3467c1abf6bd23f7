/*
 * Adds a two-bone IK constraint to Unity's Animation Rigging. A serializable data struct holds the
 * root, mid, tip and target transforms and a flip flag. The binder turns that data into
 * animation-stream handles and a bound property for the job. The empty RigConstraint subclass ties
 * job, data and binder together so the constraint can be added as a component.
 */
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Animations.Rigging;
using Unity.Collections;
using Unity.Mathematics;

namespace BeastBreaker.Animation {
    [System.Serializable]
    public struct TwoBoneIKConstraint2DJobData : IAnimationJobData {
        public Transform root;
        public Transform mid;
        public Transform tip;
        public Transform target;
  
        /// <summary>
        /// Because flip is read in the job through a BoolProperty bound by name, this attribute
        /// lets the component's scene value reach the animation stream.
        /// </summary>
        [SyncSceneToStream]
        public bool            flip;

        /// <summary>
        /// Valid only when all four transforms are assigned, since each one is bound to a handle in
        /// the binder.
        /// </summary>
        public bool IsValid() { return root != null && mid != null && tip != null && target != null; }

        public void SetDefaultValues()
        {
            root        = null;
            mid         = null;
            tip         = null;
            target      = null;
            flip        = false;
        }
    }

    public class TwoBoneIKConstraint2DJobBinder : AnimationJobBinder<TwoBoneIKConstraint2DJob, TwoBoneIKConstraint2DJobData>
    {
        public override TwoBoneIKConstraint2DJob Create(Animator animator, ref TwoBoneIKConstraint2DJobData data, Component component)
        {
            // Root, mid and tip get read-write handles because the job may write their poses,
            // while the target is only read.
            return new TwoBoneIKConstraint2DJob {
                root            = ReadWriteTransformHandle.Bind(animator, data.root),
                mid             = ReadWriteTransformHandle.Bind(animator, data.mid),
                tip             = ReadWriteTransformHandle.Bind(animator, data.tip),
                target          = ReadOnlyTransformHandle.Bind(animator, data.target),
                flip            = BoolProperty.Bind(animator, component, PropertyUtils.ConstructConstraintDataPropertyName(nameof(data.flip)))
            };
        }
        /// <summary>
        /// No native buffers are allocated in Create, so there is nothing to release.
        /// </summary>
        public override void Destroy(TwoBoneIKConstraint2DJob job) {}
    }

    public class TwoBoneIKConstraint2D : RigConstraint<
        TwoBoneIKConstraint2DJob,
        TwoBoneIKConstraint2DJobData,
        TwoBoneIKConstraint2DJobBinder
    > {}
}
