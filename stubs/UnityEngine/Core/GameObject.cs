// Stand-in for the Unity engine: GameObject, a named, layered, activatable holder of components in a scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        readonly HashSet<Type> adding = new HashSet<Type>();
        internal SceneData sceneData;
        bool active = true;

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is taken as the tag here, while Unity throws for a tag that is not defined in
        /// the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// This stub only compares strings, while Unity also logs an error when the tag is not
        /// defined.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            AttachTransform(transform);
            SceneData scene = SceneManager.SceneForNewObjects();
            if (scene != null) MoveToScene(scene);
            foreach (Type type in components)
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }

        // A bare object for Instantiate: its components are added by the cloner.
        internal GameObject(string name, Transform transform, bool active)
        {
            this.name = name;
            this.active = active;
            this.transform = transform;
            AttachTransform(transform);
        }

        void AttachTransform(Transform t)
        {
            t.gameObject = this;
            components.Insert(0, t);
        }

        // Live objects belong to a loaded scene; prefab assets (no scene) never get messages.
        internal bool isLive => !isDestroyed && sceneData != null && sceneData.isLoaded && !sceneData.isLoading;

        internal void MoveToScene(SceneData scene)
        {
            if (transform.parent == null)
            {
                sceneData?.roots.Remove(this);
                scene?.roots.Add(this);
            }
            foreach (GameObject go in Hierarchy(true)) go.sceneData = scene;
        }

        /// <summary>This object and its descendants, parents first; inactive branches only with includeInactive.</summary>
        internal IEnumerable<GameObject> Hierarchy(bool includeInactive)
        {
            if (!includeInactive && !active) yield break;
            yield return this;
            for (int i = 0; i < transform.children.Count; i++)
                foreach (GameObject go in transform.children[i].gameObject.Hierarchy(includeInactive))
                    yield return go;
        }

        public void SetActive(bool value)
        {
            if (value == active) return;
            List<GameObject> before = isLive && !value ? Hierarchy(false).Where(g => g.activeInHierarchy).ToList() : null;
            active = value;
            if (!isLive) return;
            if (value)
            {
                if (activeInHierarchy) PlayerLoopRunner.ActivateHierarchy(this);
            }
            else
            {
                foreach (GameObject go in before)
                    foreach (Component c in go.components.ToArray()) PlayerLoopRunner.Deactivate(c);
            }
        }

        // ---- Components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Unlike Unity, this stub lets a DisallowMultipleComponent type be added twice and adds a
        /// second Transform instead of refusing it.
        /// </summary>
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transform is RectTransform))
            {
                ReplaceTransform(new RectTransform());
                return transform;
            }
            // A type being added is not required again by its own requirements (Beast and BeastDeathEffect require each other).
            adding.Add(type);
            foreach (RequireComponent require in type.GetCustomAttributes<RequireComponent>(true))
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                    if (required != null && typeof(Component).IsAssignableFrom(required) && !required.IsAbstract && GetComponent(required) == null && !adding.Contains(required))
                        AddComponent(required);
            adding.Remove(type);
            var component = (Component)Activator.CreateInstance(type, true);
            Cloner.FillSerializedDefaults(component);
            component.gameObject = this;
            components.Add(component);
            if (isLive && activeInHierarchy) PlayerLoopRunner.Activate(component);
            return component;
        }

        void ReplaceTransform(Transform replacement)
        {
            Transform old = transform;
            replacement.TakePlaceOf(old);
            replacement.gameObject = this;
            components[0] = replacement;
            transform = replacement;
            old.isDestroyed = true;
        }

        internal void RemoveComponent(Component c)
        {
            c.isDestroyed = true;
            components.Remove(c);
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>Calls the named method on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>()) PlayerLoopRunner.SendMessage(behaviour, methodName);
        }

        IEnumerable<GameObject> ChildrenFirstSelf(bool includeInactive) => includeInactive || activeInHierarchy ? Hierarchy(includeInactive) : Enumerable.Empty<GameObject>();
        IEnumerable<GameObject> SelfAndParents(bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) yield return t.gameObject;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => ChildrenFirstSelf(includeInactive).SelectMany(g => g.components).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => ChildrenFirstSelf(includeInactive).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        public Component GetComponentInChildren(Type type, bool includeInactive) => ChildrenFirstSelf(includeInactive).SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
        public T GetComponentInParent<T>(bool includeInactive = false) => SelfAndParents(includeInactive).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        public Component GetComponentInParent(Type type) => SelfAndParents(false).SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);

        // Called at the end of the frame (Destroy) or at once (DestroyImmediate): OnDisable, OnDestroy, then gone.
        internal void DestroyHierarchy()
        {
            if (isDestroyed) return;
            List<GameObject> all = Hierarchy(true).ToList();
            foreach (GameObject go in all)
                foreach (Component c in go.components.ToArray()) c.OnBeingDestroyed();
            if (transform.parent != null) transform.parent.children.Remove(transform);
            else sceneData?.roots.Remove(this);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.components) c.isDestroyed = true;
                go.isDestroyed = true;
            }
        }
    }
}
