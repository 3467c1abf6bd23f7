using System;
using UnityEngine;

// Inspector attributes of the Galnefen framework. They sit in the global namespace because most of
// their users (MeshGenerator.cs, RenderOrder.cs, AoeData.cs ...) do not import Galnefen.Attributes.
// They only carry what the inspector would read: the controlling field and the values that
// show or hide the marked field.

/// <summary>Shows the field only while the bool field named boolField is true.</summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class ShowIfBoolAttribute : PropertyAttribute
{
    public readonly string boolField;

    public ShowIfBoolAttribute(string boolField)
    {
        this.boolField = boolField;
    }
}

/// <summary>Hides the field while the bool field named boolField is true.</summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class HideIfBoolAttribute : PropertyAttribute
{
    public readonly string boolField;

    public HideIfBoolAttribute(string boolField)
    {
        this.boolField = boolField;
    }
}

/// <summary>Shows the field only while the enum field named enumField holds one of the named values.</summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class ShowIfEnumAttribute : PropertyAttribute
{
    public readonly string enumField;
    public readonly string[] values;

    public ShowIfEnumAttribute(string enumField, params string[] values)
    {
        this.enumField = enumField;
        this.values = values;
    }
}

/// <summary>Hides the field while the enum field named enumField holds one of the named values.</summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class HideIfEnumAttribute : PropertyAttribute
{
    public readonly string enumField;
    public readonly string[] values;

    public HideIfEnumAttribute(string enumField, params string[] values)
    {
        this.enumField = enumField;
        this.values = values;
    }
}

/// <summary>Edits an int or string field as a choice among the project's sorting layers.</summary>
[AttributeUsage(AttributeTargets.Field)]
public class SortingLayerAttribute : PropertyAttribute
{
}
