// Stand-in for XNode.NodeGraph (xNode package): a graph asset holding its nodes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XNode
{
    public abstract class NodeGraph : ScriptableObject
    {
        public List<Node> nodes = new List<Node>();

        public T AddNode<T>() where T : Node
        {
            return (T)AddNode(typeof(T));
        }

        public virtual Node AddNode(Type type)
        {
            var node = (Node)CreateInstance(type);
            node.name = type.Name;
            node.graph = this;
            nodes.Add(node);
            node.OnAddedToGraph();
            return node;
        }
    }
}
