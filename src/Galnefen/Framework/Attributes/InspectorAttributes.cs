using System;
using UnityEngine;

// Inspector attributes of the Galnefen framework. They sit in the global namespace because most of
// their users (MeshGenerator.cs, RenderOrder.cs, AoeData.cs ...) do not import Galnefen.Attributes.
// Only the inspector would read their arguments (the controlling field and the values that
// show or hide the marked field), so they keep none.

/// <summary>Shows the field only while the bool field named boolField is true.</summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class ShowIfBoolAttribute : PropertyAttribute
{
    public ShowIfBoolAttribute(string boolField)
    {
    }
}

/// <summary>Hides the field while the bool field named boolField is true.</summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class HideIfBoolAttribute : PropertyAttribute
{
    public HideIfBoolAttribute(string boolField)
    {
    }
}

/// <summary>Shows the field only while the enum field named enumField holds one of the named values.</summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class ShowIfEnumAttribute : PropertyAttribute
{
    public ShowIfEnumAttribute(string enumField, params string[] values)
    {
    }
}

/// <summary>Hides the field while the enum field named enumField holds one of the named values.</summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class HideIfEnumAttribute : PropertyAttribute
{
    public HideIfEnumAttribute(string enumField, params string[] values)
    {
    }
}

/// <summary>Edits an int or string field as a choice among the project's sorting layers.</summary>
[AttributeUsage(AttributeTargets.Field)]
public class SortingLayerAttribute : PropertyAttribute
{
}
