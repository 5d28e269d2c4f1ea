// Stand-in for XNode.Node (xNode package): a graph node whose ports come from its [Input]/[Output] fields.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace XNode
{
    public abstract class Node : ScriptableObject
    {
        [AttributeUsage(AttributeTargets.Field)]
        public class InputAttribute : Attribute
        {
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class OutputAttribute : Attribute
        {
        }

        [AttributeUsage(AttributeTargets.Class)]
        public class CreateNodeMenuAttribute : Attribute
        {
            public CreateNodeMenuAttribute(string menuName)
            {
                MenuName = menuName;
            }

            public string MenuName { get; }
        }

        public NodeGraph graph;
        private Dictionary<string, NodePort> _ports;

        public IEnumerable<NodePort> Ports => PortMap.Values;

        public IEnumerable<NodePort> Inputs => Ports.Where(p => p.IsInput);

        public IEnumerable<NodePort> Outputs => Ports.Where(p => p.IsOutput);

        private Dictionary<string, NodePort> PortMap => _ports ??= CreatePorts();

        public NodePort GetPort(string fieldName)
        {
            return fieldName != null && PortMap.TryGetValue(fieldName, out var port) ? port : null;
        }

        public NodePort GetInputPort(string fieldName)
        {
            var port = GetPort(fieldName);
            return port is { IsInput: true } ? port : null;
        }

        public NodePort GetOutputPort(string fieldName)
        {
            var port = GetPort(fieldName);
            return port is { IsOutput: true } ? port : null;
        }

        protected virtual void Init()
        {
        }

        /// <summary>
        /// Init runs here only when NodeGraph.AddNode adds the node. xNode calls Init from
        /// OnEnable, so it also runs on every load.
        /// </summary>
        internal void OnAddedToGraph()
        {
            Init();
        }

        private Dictionary<string, NodePort> CreatePorts()
        {
            var ports = new Dictionary<string, NodePort>();
            for (var type = GetType(); type != null && type != typeof(Node); type = type.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                foreach (var field in type.GetFields(flags))
                {
                    var isInput = field.IsDefined(typeof(InputAttribute), false);
                    if ((isInput || field.IsDefined(typeof(OutputAttribute), false)) && !ports.ContainsKey(field.Name))
                    {
                        ports[field.Name] = new NodePort(field.Name, isInput, this);
                    }
                }
            }

            return ports;
        }
    }
}
