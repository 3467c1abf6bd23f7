// Stand-in for the Unity engine: UnityEngine.Animations stream and transform handles; a handle reads and writes its bound Transform.
namespace UnityEngine.Animations
{
    /// <summary>The animation data of a frame; the handles act on the transforms directly, so it carries nothing.</summary>
    public struct AnimationStream
    {
    }

    public struct ReadWriteTransformHandle
    {
        Transform bound;

        public static ReadWriteTransformHandle Bind(Animator animator, Transform transform) => new ReadWriteTransformHandle { bound = transform };

        public bool IsValid(AnimationStream stream) => bound != null;
        public Vector3 GetPosition(AnimationStream stream) => bound.position;
        public void SetPosition(AnimationStream stream, Vector3 position) => bound.position = position;
        public Quaternion GetRotation(AnimationStream stream) => bound.rotation;
        public void SetRotation(AnimationStream stream, Quaternion rotation) => bound.rotation = rotation;
        public Vector3 GetLocalScale(AnimationStream stream) => bound.localScale;
        public void SetLocalScale(AnimationStream stream, Vector3 scale) => bound.localScale = scale;
    }

    public struct ReadOnlyTransformHandle
    {
        Transform bound;

        public static ReadOnlyTransformHandle Bind(Animator animator, Transform transform) => new ReadOnlyTransformHandle { bound = transform };

        public bool IsValid(AnimationStream stream) => bound != null;
        public Vector3 GetPosition(AnimationStream stream) => bound.position;
        public Quaternion GetRotation(AnimationStream stream) => bound.rotation;
    }
}
