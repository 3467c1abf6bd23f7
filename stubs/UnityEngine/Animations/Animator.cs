// Stand-in for the Unity engine: Animator and its controllers, clips and state. No transitions run: the controller lists its
// parameters and clips, a state is entered by Play and plays the clip of the same name, its time advancing with game time.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public int nameHash => Animator.StringToHash(name);
    }

    public class AnimationEvent
    {
        public float time;
        public string stringParameter;
        public AnimatorStateInfo animatorStateInfo { get; internal set; }
    }

    public sealed class AnimationClip : Object
    {
        /// <summary>Set by whoever makes the clip (it has no curves here).</summary>
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        AnimationClip[] clips = new AnimationClip[0];
        AnimatorControllerParameter[] parameterList = new AnimatorControllerParameter[0];

        /// <summary>Set by whoever builds the controller; each clip is the motion of the state of its name.</summary>
        public virtual AnimationClip[] animationClips { get => clips; set => clips = value ?? new AnimationClip[0]; }
        public virtual AnimatorControllerParameter[] parameters { get => parameterList; set => parameterList = value ?? new AnimatorControllerParameter[0]; }

        internal virtual AnimationClip ClipForState(int stateHash) => clips.FirstOrDefault(c => c != null && Animator.StringToHash(c.name) == stateHash);
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<AnimationClip, AnimationClip> overrides = new Dictionary<AnimationClip, AnimationClip>();

        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        AnimationClip[] originals => runtimeAnimatorController?.animationClips ?? new AnimationClip[0];
        public int overridesCount => originals.Length;
        public override AnimationClip[] animationClips { get => originals.Select(Replace).ToArray(); set { } }
        public override AnimatorControllerParameter[] parameters { get => runtimeAnimatorController?.parameters ?? new AnimatorControllerParameter[0]; set { } }

        AnimationClip Replace(AnimationClip original) => original != null && overrides.TryGetValue(original, out AnimationClip clip) && clip != null ? clip : original;
        internal override AnimationClip ClipForState(int stateHash) => runtimeAnimatorController == null ? null : Replace(runtimeAnimatorController.ClipForState(stateHash));

        /// <summary>Each original clip with its override, or null where it has none.</summary>
        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> list)
        {
            list.Clear();
            list.AddRange(originals.Select(o => new KeyValuePair<AnimationClip, AnimationClip>(o, o != null && overrides.TryGetValue(o, out AnimationClip c) ? c : null)));
        }

        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> list)
        {
            foreach (var pair in list)
                if (pair.Key != null && originals.Contains(pair.Key)) overrides[pair.Key] = pair.Value;
        }
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
        /// <summary>Seconds played over the clip's length; each finished loop adds one.</summary>
        public float normalizedTime { get; internal set; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public sealed class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        readonly Dictionary<int, object> values = new Dictionary<int, object>();
        int stateHash;
        float stateTime;

        public float speed { get; set; } = 1f;

        /// <summary>Setting a controller starts its parameters from their defaults, in no state.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set
            {
                controller = value;
                values.Clear();
                stateHash = 0;
                stateTime = 0f;
            }
        }

        public AnimatorControllerParameter[] parameters => controller?.parameters ?? new AnimatorControllerParameter[0];

        /// <summary>CRC-32 of the name, as Unity's.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        // Values only of the controller's parameters (others are ignored, as Unity does after a warning); unset ones are at 0.
        void Set(int id, object value) { if (parameters.Any(p => p.nameHash == id)) values[id] = value; }

        public void SetTrigger(string name) => Set(StringToHash(name), true);
        public void SetTrigger(int id) => Set(id, true);
        public void SetBool(string name, bool value) => Set(StringToHash(name), value);
        public void SetBool(int id, bool value) => Set(id, value);
        public void SetFloat(string name, float value) => Set(StringToHash(name), value);
        public void SetFloat(int id, float value) => Set(id, value);
        public float GetFloat(string name) => values.TryGetValue(StringToHash(name), out object v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => Set(StringToHash(name), value);
        public void SetInteger(int id, int value) => Set(id, value);

        AnimationClip clip => stateHash == 0 ? null : controller?.ClipForState(stateHash);

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);

        /// <summary>
        /// Hash 0 keeps the current state. Without a normalizedTime a new state starts at its beginning and the current
        /// state goes on where it is.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            bool same = stateNameHash == 0 || stateNameHash == stateHash;
            if (!same)
            {
                stateHash = stateNameHash;
                stateTime = 0f;
            }
            if (!float.IsNegativeInfinity(normalizedTime)) stateTime = normalizedTime * (clip?.length ?? 0f);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            clip != null ? new[] { new AnimatorClipInfo { clip = clip } } : new AnimatorClipInfo[0];

        /// <summary>Advances the current state by deltaTime seconds at the animator's speed.</summary>
        public void Update(float deltaTime) => stateTime += deltaTime * speed;

        void Update() => Update(Time.deltaTime);
    }
}
