// Stand-in for Unity.Properties: the property bag types src/'s generated bags derive from and register. Nothing here reads a
// bag (the save system serializes by fields through Newtonsoft.Json), so registering keeps nothing.
using System;
using System.Collections.Generic;

namespace Unity.Properties
{
    /// <summary>Asks the code generator for a bag; src/ keeps the generated bags itself (Unity/Properties/Generated).</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class GeneratePropertyBagAttribute : Attribute { }

    public abstract class Property<TContainer, TValue>
    {
        public abstract string Name { get; }
        public abstract bool IsReadOnly { get; }
        public abstract TValue GetValue(ref TContainer container);
        public abstract void SetValue(ref TContainer container, TValue value);

        protected void AddAttributes(IEnumerable<Attribute> attributes) { }
    }

    public abstract class PropertyBag<TContainer> { }

    public abstract class ContainerPropertyBag<TContainer> : PropertyBag<TContainer>
    {
        protected void AddProperty<TValue>(Property<TContainer, TValue> property) { }
    }

    public static class PropertyBag
    {
        public static void Register<TContainer>(PropertyBag<TContainer> propertyBag) { }
        public static void RegisterList<TContainer, TList, TElement>() where TList : IList<TElement> { }
    }
}

namespace Unity.Properties.Reflection
{
    // src/ imports this namespace and uses nothing from it; a namespace exists in an assembly only through a type in it.
    internal static class NamespaceMarker { }
}
