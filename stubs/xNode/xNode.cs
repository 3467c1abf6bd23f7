// Stand-in for xNode: node graphs as ScriptableObjects; a node's ports are its fields marked [Input]/[Output], an input reads the value its connected output's node gives.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace XNode
{
    public abstract class NodeGraph : ScriptableObject
    {
        [SerializeField] public List<Node> nodes = new List<Node>();
    }

    public abstract class Node : ScriptableObject
    {
        public enum IO { Input, Output }

        [SerializeField] public NodeGraph graph;
        [SerializeField] public Vector2 position;

        Dictionary<string, NodePort> ports;

        /// <summary>The value of an output port; a node overrides this for each output it has.</summary>
        public virtual object GetValue(NodePort port)
        {
            Debug.LogWarning("No GetValue(NodePort port) override defined for " + GetType());
            return null;
        }

        public NodePort GetPort(string fieldName)
        {
            if (ports == null)
            {
                ports = new Dictionary<string, NodePort>();
                for (Type t = GetType(); t != typeof(Node); t = t.BaseType)
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsDefined(typeof(InputAttribute))) ports[field.Name] = new NodePort(field.Name, IO.Input, this);
                        else if (field.IsDefined(typeof(OutputAttribute))) ports[field.Name] = new NodePort(field.Name, IO.Output, this);
                    }
            }
            return ports.TryGetValue(fieldName, out NodePort port) ? port : null;
        }

        /// <summary>The value coming into the input port fieldName, or fallback when it has none or is not connected.</summary>
        public T GetInputValue<T>(string fieldName, T fallback = default)
        {
            NodePort port = GetPort(fieldName);
            return port != null && port.IsConnected ? port.GetInputValue<T>() : fallback;
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class InputAttribute : Attribute { }

        [AttributeUsage(AttributeTargets.Field)]
        public class OutputAttribute : Attribute { }

        [AttributeUsage(AttributeTargets.Class)]
        public class NodeWidthAttribute : Attribute
        {
            public int width;
            public NodeWidthAttribute(int width) { this.width = width; }
        }
    }

    public class NodePort
    {
        public string fieldName { get; }
        public Node.IO direction { get; }
        public Node node { get; }
        readonly List<NodePort> connections = new List<NodePort>();

        public NodePort(string fieldName, Node.IO direction, Node node)
        {
            this.fieldName = fieldName;
            this.direction = direction;
            this.node = node;
        }

        public bool IsConnected => connections.Count > 0;

        public void Connect(NodePort port)
        {
            if (port == null || port == this || connections.Contains(port)) return;
            connections.Add(port);
            port.connections.Add(this);
        }

        /// <summary>An input's value: what the node of the first connected output gives for that output.</summary>
        public T GetInputValue<T>()
        {
            NodePort output = connections.Count > 0 ? connections[0] : null;
            return output != null && output.node.GetValue(output) is T value ? value : default;
        }
    }
}
