using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class PrefabAttribute : Attribute
{
    // generic attribute allows us to set the name of the prefab in the resources folder for the singleton manager
    public string PrefabName { get; private set; }

    /// <summary>
    /// Passed to Resources.Load, so it is a path under a Resources folder without an extension.
    /// </summary>
    public PrefabAttribute(string name) { 
        PrefabName = name;
    }
}
