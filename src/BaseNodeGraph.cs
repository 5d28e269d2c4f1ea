/*
 * Runs a node graph one node at a time. Init supplies the processor factory and an optional data
 * context, Start finds the first BeginNode, and Execute creates a processor for each node. Each
 * Execute exits the previous processor before entering the next one, and processors advance by
 * calling Execute again, so the await in Start covers the whole chain. Stop exits whichever
 * processor is current. ValidateGraph walks the output connections from the BeginNode as an editor
 * check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Services;
using Core.Services.Nodes;
using Core.Utils;
using Cysharp.Threading.Tasks;
using UnityEngine;
using XNode;

[CreateAssetMenu(fileName = "BaseNodeGraph", menuName = "NodeGraph/BaseNodeGraph")]
public class BaseNodeGraph : NodeGraph
{
    [SerializeField] 
    private string _graphId;
    private NodeProcessorFactory _nodeProcessorFactory;
    private INodeProcessor _currentProcessor;
    private INodeDataContext _nodeDataContext;
    /// <summary>
    /// Only the factory decides whether the graph counts as initialized; the data context may stay
    /// null.
    /// </summary>
    private bool _isInit => _nodeProcessorFactory != null;
    
    public void Init(NodeProcessorFactory nodeProcessorFactory, INodeDataContext nodeDataContext = null)
    {
        _nodeDataContext = nodeDataContext;
        _nodeProcessorFactory = nodeProcessorFactory;
    }
    
    public void Stop()
    {
        if (!_isInit)
        {
            CustomDebug.Error($"Graph {_graphId} not initialized.");
            return;
        }

        if (_currentProcessor != null)
        {
            _currentProcessor.Exit(_nodeDataContext);
            _currentProcessor = null;
        }

        CustomDebug.Log($"Graph {_graphId} stopped.");
    }
    
    /// <summary>
    /// The exclude list lets a node look for other nodes with its id without matching itself.
    /// </summary>
    public bool ContainsNode(Guid id, params Node[] exclude)
    {
        return nodes.Any(x => x is BaseNode n && n.Id == id && !exclude.Contains(n));
    }
    
    public async UniTask Execute(BaseNode node)
    {
        if (!_isInit)
        {
            CustomDebug.Error($"Graph {_graphId} not initialized.");
            return;
        }

        // At most one processor is current, and the previous one is exited before the next one is
        // created.
        _currentProcessor?.Exit(_nodeDataContext);
        _currentProcessor = null;

        INodeProcessor processor = _nodeProcessorFactory.CreateProcessor(node);
        // For a node type with no registered processor the factory returns null, and the chain
        // ends here with nothing current.
        if (processor != null)
        {
            _currentProcessor = processor;
            // Enter usually calls back into Execute for the next node, so this await returns only
            // after the rest of the chain. Example for Begin to End: Execute(Begin) enters the
            // Begin processor, which calls Execute(End). That call exits Begin, enters End and
            // then exits End.
            await processor.Enter(_nodeDataContext);
        }

        // The EndNode's processor is exited here and cleared, so a later Stop does not exit it again.
        if (node is EndNode)
        {
            _currentProcessor?.Exit(_nodeDataContext);
            _currentProcessor = null;
        }
    }

    public async UniTask Start()
    {
        if (!_isInit)
        {
            CustomDebug.Error($"Graph {_graphId} not initialized.");
            return;
        }
        
        // When several BeginNodes exist, only the first in node order is used.
        var beginNode = nodes.OfType<BeginNode>().FirstOrDefault();
        if (beginNode == null)
        {
            CustomDebug.Error("Graph cannot start: No BeginNode found.");
            return;
        }
        await Execute(beginNode);
    }

    [ContextMenu("Validate Graph")]
    private void ValidateGraph()
    {
        var startNode = nodes.OfType<BeginNode>().FirstOrDefault();

        if (startNode == null)
        {
            CustomDebug.Error("Graph validation failed: No BeginNode found.");
            return;
        }

        HashSet<BaseNode> visitedNodes = new HashSet<BaseNode>();
        Stack<BaseNode> stack = new Stack<BaseNode>();

        // Depth-first walk along output connections, starting from the first BeginNode.
        stack.Push(startNode);
        while (stack.Count > 0)
        {
            BaseNode current = stack.Pop();
            // Add fails for any node popped a second time, whether it was reached through a loop
            // or through a second path, and that ends validation.
            if (!visitedNodes.Add(current))
            {
                CustomDebug.Error($"Graph validation failed: Cycle detected at node {current.name} ({current.Id}).");
                return;
            }

            bool hasOutputConnection = false;
            foreach (var output in current.Outputs)
            {
                foreach (var connection in output.GetConnections())
                {
                    if (connection.node is BaseNode baseNode)
                    {
                        hasOutputConnection = true;
                        stack.Push(baseNode);
                    }
                }
            }

            // EndNodes are expected to have no outputs, so only other dead ends are warned about.
            if (!hasOutputConnection && !(current is EndNode))
            {
                CustomDebug.Warning($"Node {current.name} ({current.Id}) has no output connections.");
            }
        }

        CustomDebug.Log("Graph validation succeeded.");
    }
}
