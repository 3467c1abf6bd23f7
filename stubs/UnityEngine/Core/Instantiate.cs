// Stand-in for the Unity engine: Instantiate's copy of objects, as Unity's serializer makes it (serialized fields copied, references inside the copy pointed at the copy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Type[] baseTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(RectTransform), typeof(object), typeof(ValueType) };
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("Instantiate was given no object (null or destroyed).");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = Create(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject)
                {
                    PlayerLoopRunner.SendMessage(copy, "Awake");
                    PlayerLoopRunner.SendMessage(copy, "OnEnable");
                }
                return copy;
            }

            GameObject clone = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map, 0);
                    if (c is Behaviour b) ((Behaviour)pair.Value).enabledFlag = b.enabled;
                }
            clone.name = source.name + "(Clone)";
            PlayerLoopRunner.OnInstantiated(clone);

            Transform t = clone.transform, from = source.transform;
            Vector3 worldPosition = position ?? from.position;
            Quaternion worldRotation = rotation ?? from.rotation;
            if (parent != null)
            {
                if (position.HasValue || worldSpace)
                {
                    t.localPosition = parent.InverseTransformPoint(worldPosition);
                    t.localRotation = Quaternion.Inverse(parent.rotation) * worldRotation;
                }
                t.SetParent(parent, false);
            }
            else
            {
                t.localPosition = worldPosition;
                t.localRotation = worldRotation;
                clone.MoveToScene(SceneManager.SceneForNewObjects());
                if (clone.isLive && clone.activeInHierarchy) PlayerLoopRunner.ActivateHierarchy(clone);
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var transform = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            transform.CopyLocal(source.transform);
            var go = new GameObject(source.name, transform, source.activeSelf) { layer = source.layer, tag = source.tag };
            map[source] = go;
            map[source.transform] = transform;
            foreach (Component c in source.components.Skip(1))
            {
                Component copy = (Component)Create(c.GetType());
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
                transform.AddChildRaw(CloneTree(child.gameObject, map).transform);
            return go;
        }

        static Object Create(Type type)
        {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return (Object)Activator.CreateInstance(type, true);
            var o = (Object)RuntimeHelpers.GetUninitializedObject(type);
            o.instanceId = Object.NewInstanceId();
            return o;
        }

        // Engine (stand-in) classes keep all their state; the game's classes what Unity serializes.
        static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] fields)) return fields;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && !baseTypes.Contains(t); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (t.Assembly == engine || !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                            list.Add(f);
                return fieldCache[type] = list.ToArray();
            }
        }

        /// <summary>
        /// Gives the serialized fields that are null the value Unity's serializer gives a new component or asset: an
        /// empty string, array or list, a new instance of a [Serializable] class (to Unity's depth of 10).
        /// </summary>
        internal static void FillSerializedDefaults(object obj, int depth = 0)
        {
            if (obj.GetType().Assembly == engine || depth >= 10) return;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                Type type = f.FieldType;
                object value = f.GetValue(obj);
                if (value == null)
                {
                    if (type == typeof(string)) value = "";
                    else if (type.IsArray && type.GetArrayRank() == 1) value = Array.CreateInstance(type.GetElementType(), 0);
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(type);
                    else if (type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                        && type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? "").StartsWith("System")
                        && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                        value = Activator.CreateInstance(type, true);
                    else continue;
                    f.SetValue(obj, value);
                }
                if (value.GetType().IsClass && !(value is Object) && !(value is string) && value.GetType().IsDefined(typeof(SerializableAttribute), false) && !(value.GetType().Namespace ?? "").StartsWith("System"))
                    FillSerializedDefaults(value, depth + 1);
            }
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            (from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (FieldInfo f in Fields(from.GetType()))
                if (TryCopy(f.GetValue(from), map, depth, out object value))
                    f.SetValue(to, value);
            (to as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        /// <summary>A copy of a serialized value; false for what Unity does not serialize (delegates, dictionaries, interfaces...).</summary>
        static bool TryCopy(object value, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            // In this stub, a null value is copied as null, so a string, array, list or
            // [Serializable] class field that is null in the original stays null in the copy.
            // Unity's serializer gives the copy an empty string, an empty array or list, or a new
            // instance instead.
            if (value == null || value is string) return true;
            if (value is Object o)
            {
                if (map.TryGetValue(o, out Object copy)) result = copy;
                return true;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || type.IsValueType && type.Assembly == engine) return true;
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                var array = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    if (!TryCopy(array.GetValue(i), map, depth, out object item)) return false;
                    copy.SetValue(item, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object element in (IList)value)
                {
                    if (!TryCopy(element, map, depth, out object item)) return false;
                    copy.Add(item);
                }
                result = copy;
                return true;
            }
            // Past depth 10, this stub puts the original's own instance into the copy, so the
            // original and the copy share it. Unity's serializer stops at that depth and shares no
            // such instance between the original and the copy.
            if (depth >= 10) return true;
            bool serializable = type.Assembly == engine || type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? "").StartsWith("System");
            if (!serializable || typeof(Delegate).IsAssignableFrom(type)) return false;
            object clone = type.IsValueType ? value : type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, clone, map, depth + 1);
            result = clone;
            return true;
        }
    }
}
