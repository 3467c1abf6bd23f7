// Stand-in for the Unity engine: UnityEngine.Object, the base of every engine object (identity, destroyed == null, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId;
        internal int instanceId = NewInstanceId();
        internal static int NewInstanceId() => ++nextInstanceId;
        internal bool isDestroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value ?? ""; }
        public int GetInstanceID() => instanceId;
        public override string ToString() => this ? name + " (" + GetType().FullName + ")" : "null";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => instanceId;

        static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.isDestroyed;
        public static implicit operator bool(Object o) => IsAlive(o);
        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = IsAlive(a), aliveB = IsAlive(b);
            if (!aliveA || !aliveB) return aliveA == aliveB;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, true, position, rotation);

        // ---- Destroy ----
        /// <summary>Destroyed at the end of the current frame, or once t seconds (scaled) have passed.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!obj) return;
            PlayerLoopRunner.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => DestroyNow(obj);

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            switch (obj)
            {
                case GameObject go: go.DestroyHierarchy(); break;
                case Transform t: Debug.LogError("A Transform is not destroyed on its own: destroy its GameObject."); break;
                case Component c:
                    c.OnBeingDestroyed();
                    c.gameObject.RemoveComponent(c);
                    break;
                case ScriptableObject so:
                    so.isDestroyed = true;
                    PlayerLoopRunner.SendMessage(so, "OnDisable");
                    PlayerLoopRunner.SendMessage(so, "OnDestroy");
                    break;
                default: obj.isDestroyed = true; break;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!go) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad is for root objects (or their components); this one has a parent.");
                return;
            }
            go.MoveToScene(SceneManagement.SceneManager.dontDestroyOnLoadScene);
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => FindObjects<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjects<T>().ToArray();

        // Components of active objects in the loaded scenes.
        static IEnumerable<T> FindObjects<T>() where T : Object =>
            SceneManagement.SceneManager.AllRootObjects().SelectMany(root => root.GetComponentsInChildren<T>());
    }
}
