// Stand-in for xNode: node graphs as ScriptableObjects. src/ marks no field as a port and connects none, so an input always
// gives its fallback.
using System;
using UnityEngine;

namespace XNode
{
    public abstract class NodeGraph : ScriptableObject { }

    public abstract class Node : ScriptableObject
    {
        /// <summary>The value of an output port; a node overrides this for each output it has.</summary>
        public virtual object GetValue(NodePort port) => null;

        /// <summary>The value coming into the input port fieldName, or fallback when it is not connected (none is here).</summary>
        public T GetInputValue<T>(string fieldName, T fallback = default) => fallback;

        [AttributeUsage(AttributeTargets.Class)]
        public class NodeWidthAttribute : Attribute
        {
            public NodeWidthAttribute(int width) { }
        }
    }

    public class NodePort
    {
        public string fieldName { get; }
    }
}
