// Stand-in for XNode.NodePort (xNode package): an input or output port of a node and its two-way connections.
using System.Collections.Generic;
using System.Linq;

namespace XNode
{
    public class NodePort
    {
        public enum IO
        {
            Input,
            Output
        }

        private readonly List<NodePort> _connections = new List<NodePort>();

        internal NodePort(string fieldName, bool isInput, Node node)
        {
            this.fieldName = fieldName;
            direction = isInput ? IO.Input : IO.Output;
            this.node = node;
        }

        public string fieldName { get; }

        public Node node { get; }

        public IO direction { get; }

        public bool IsInput => direction == IO.Input;

        public bool IsOutput => direction == IO.Output;

        public bool IsConnected => _connections.Count > 0;

        public NodePort Connection => _connections.FirstOrDefault(p => p != null);

        public List<NodePort> GetConnections()
        {
            return _connections.ToList();
        }

        /// <summary>
        /// xNode warns on each refusal and also refuses two ports of the same direction; here
        /// refusals are silent and ports of any direction link.
        /// </summary>
        public void Connect(NodePort port)
        {
            if (port == null || port == this || _connections.Contains(port))
            {
                return;
            }

            _connections.Add(port);
            port._connections.Add(this);
        }
    }
}
