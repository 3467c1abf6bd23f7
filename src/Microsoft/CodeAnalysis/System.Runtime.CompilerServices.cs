using System;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Local definition so nullable metadata can be emitted on a runtime that does not ship it.
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute { }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>Indicates that specific reference type members are annotated in some specific manner</summary>
    [System.AttributeUsage(
        System.AttributeTargets.Class |
        System.AttributeTargets.Event |
        System.AttributeTargets.Field |
        System.AttributeTargets.ReturnValue |
        System.AttributeTargets.GenericParameter |
        System.AttributeTargets.Parameter |
        System.AttributeTargets.Property,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// One flag per type position in a member's signature; a single entry applies to all of
        /// them.
        /// </summary>
        public readonly byte[] NullableFlags;

        /// <summary>Initializes the attribute with a single non-default flag.</summary>
        public NullableAttribute(byte flag)
        {
            // Wraps the single flag in an array so readers only handle the array form.
            this.NullableFlags = new byte[] { flag };
        }

        /// <summary>Initializes the attribute with per-member non-default flags.</summary>
        public NullableAttribute(byte[] flags)
        {
            this.NullableFlags = flags;
        }
    }

    /// <summary>Indicates whether reference type members in a type are nullable.</summary>
    [System.AttributeUsage(
        System.AttributeTargets.Class |
        System.AttributeTargets.Delegate |
        System.AttributeTargets.Interface |
        System.AttributeTargets.Method |
        System.AttributeTargets.Struct,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// Default nullability for members of the annotated type or method that carry no
        /// NullableAttribute of their own.
        /// </summary>
        public readonly byte Flag;

        /// <summary>Initializes the attribute with a non-default flag.</summary>
        public NullableContextAttribute(byte flag)
        {
            this.Flag = flag;
        }
    }
}
