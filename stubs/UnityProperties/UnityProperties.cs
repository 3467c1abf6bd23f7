// Stand-in for Unity.Properties: property bags that name a container type's properties and read/write them by ref; registered bags are what Unity.Serialization (stand-in) walks.
using System;
using System.Collections.Generic;

namespace Unity.Properties
{
    /// <summary>Asks the code generator for a bag; src/ keeps the generated bags itself (Unity/Properties/Generated).</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class GeneratePropertyBagAttribute : Attribute { }

    /// <summary>Untyped access for the serializer: the container and value are boxed.</summary>
    internal interface IUntypedProperty
    {
        string Name { get; }
        bool IsReadOnly { get; }
        Type ValueType { get; }
        object GetBoxed(object container);
        /// <summary>Returns the container: the same object for a class, a new box for a struct.</summary>
        object SetBoxed(object container, object value);
    }

    public abstract class Property<TContainer, TValue> : IUntypedProperty
    {
        readonly List<Attribute> attributes = new List<Attribute>();

        public abstract string Name { get; }
        public abstract bool IsReadOnly { get; }
        public abstract TValue GetValue(ref TContainer container);
        public abstract void SetValue(ref TContainer container, TValue value);

        protected void AddAttributes(IEnumerable<Attribute> attributes) => this.attributes.AddRange(attributes);

        Type IUntypedProperty.ValueType => typeof(TValue);

        object IUntypedProperty.GetBoxed(object container)
        {
            var typed = (TContainer)container;
            return GetValue(ref typed);
        }

        object IUntypedProperty.SetBoxed(object container, object value)
        {
            var typed = (TContainer)container;
            SetValue(ref typed, (TValue)value);
            return typed;
        }
    }

    internal interface IPropertyBag
    {
        Type ContainerType { get; }
        IReadOnlyList<IUntypedProperty> Properties { get; }
    }

    public abstract class PropertyBag<TContainer> : IPropertyBag
    {
        Type IPropertyBag.ContainerType => typeof(TContainer);
        IReadOnlyList<IUntypedProperty> IPropertyBag.Properties => UntypedProperties;
        internal abstract IReadOnlyList<IUntypedProperty> UntypedProperties { get; }
    }

    /// <summary>A bag whose properties are added one by one, in the order they are visited and written.</summary>
    public abstract class ContainerPropertyBag<TContainer> : PropertyBag<TContainer>
    {
        readonly List<IUntypedProperty> properties = new List<IUntypedProperty>();
        internal override IReadOnlyList<IUntypedProperty> UntypedProperties => properties;

        protected void AddProperty<TValue>(Property<TContainer, TValue> property) => properties.Add(property);
    }

    public static class PropertyBag
    {
        static readonly Dictionary<Type, IPropertyBag> bags = new Dictionary<Type, IPropertyBag>();

        public static void Register<TContainer>(PropertyBag<TContainer> propertyBag) => bags[typeof(TContainer)] = propertyBag;

        /// <summary>Lists are walked element by element by the serializer itself, so a list type needs no bag of its own here.</summary>
        public static void RegisterList<TContainer, TList, TElement>() where TList : IList<TElement> { }

        internal static IPropertyBag Get(Type containerType) => bags.TryGetValue(containerType, out IPropertyBag bag) ? bag : null;
    }
}

namespace Unity.Properties.Reflection
{
    // src/ imports this namespace and uses nothing from it; a namespace exists in an assembly only through a type in it.
    internal static class NamespaceMarker { }
}
