using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Galnefen.Attributes
{
    /// <summary>
    /// Where a [Cached] field looks for its component, and whether a value already set is kept.
    /// </summary>
    public enum CacheMode
    {
        /// <summary>Kept when set; else the first match on this object, its children, then its parents.</summary>
        Auto,
        /// <summary>Kept when set; else GetComponent on this object only.</summary>
        GetComponent,
        /// <summary>Same as GetComponent: a component on this object only.</summary>
        Self,
        /// <summary>Fetched again like Auto every time, replacing a value already set.</summary>
        Always,
        /// <summary>Fetched like Auto when the object wakes, replacing a value already set.</summary>
        OnAwake,
    }

    /// <summary>
    /// Marks a component field that fills itself from the object hierarchy as its mode says. Fill
    /// runs for every MonoBehaviour right before its Awake (see Fill).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CachedAttribute : PropertyAttribute
    {
        public readonly CacheMode mode;

        public CachedAttribute(CacheMode mode = CacheMode.Auto)
        {
            this.mode = mode;
        }

        static readonly Dictionary<Type, (FieldInfo field, CacheMode mode)[]> cachedFields = new Dictionary<Type, (FieldInfo, CacheMode)[]>();

        /// <summary>
        /// Fills every [Cached] field of the behaviour, including private fields of its base
        /// classes. Fields whose type is not a Component are left alone.
        /// </summary>
        public static void Fill(MonoBehaviour behaviour)
        {
            foreach (var (field, mode) in GetCachedFields(behaviour.GetType()))
            {
                bool keep = mode == CacheMode.Auto || mode == CacheMode.GetComponent || mode == CacheMode.Self;
                if (keep && field.GetValue(behaviour) as UnityEngine.Object != null)
                {
                    continue;
                }

                Component found = behaviour.GetComponent(field.FieldType);
                if (found == null && mode != CacheMode.GetComponent && mode != CacheMode.Self)
                {
                    found = behaviour.GetComponentInChildren(field.FieldType, true);
                    if (found == null)
                    {
                        found = behaviour.GetComponentInParent(field.FieldType);
                    }
                }

                if (found != null)
                {
                    field.SetValue(behaviour, found);
                }
            }
        }

        static (FieldInfo, CacheMode)[] GetCachedFields(Type type)
        {
            lock (cachedFields)
            {
                if (cachedFields.TryGetValue(type, out var fields))
                {
                    return fields;
                }

                var list = new List<(FieldInfo, CacheMode)>();
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attribute = field.GetCustomAttribute<CachedAttribute>();
                        if (attribute != null && typeof(Component).IsAssignableFrom(field.FieldType))
                        {
                            list.Add((field, attribute.mode));
                        }
                    }
                }

                fields = list.ToArray();
                cachedFields[type] = fields;
                return fields;
            }
        }
    }
}
