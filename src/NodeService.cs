/*
 * Starts node graphs that it looks up by ID in the node config and tracks the ones currently
 * running under their IDs. A start initializes the graph with a fresh processor factory and the
 * caller's context, awaits the whole run, and then always stops the graph and forgets it.
 * ForceStopNodeGraph does the same stop and removal on demand.
 */
using System.Collections.Generic;
using Core.Configs;
using Core.LoopSystem;
using Core.Services;
using Core.Services.Nodes;
using Core.Utils;
using Cysharp.Threading.Tasks;
using UnityEngine;

public class NodeService : Service, INodeService
{
    private readonly NodeConfig _nodeConfig;
    private readonly Dictionary<string, BaseNodeGraph> _currentNodeGraphs = new();
    
    public NodeService(CoreConfiguration coreConfiguration)
    {
        _nodeConfig = coreConfiguration.NodeConfig;
    }

    public async UniTask StartNodeGraph(string nodeGraphId, INodeDataContext nodeDataContext = null)
    {
        if (_nodeConfig.TryGetNodeGraph(nodeGraphId, out var nodeGraph))
        {
            // A graph already running under this ID makes TryAdd fail, so the call returns at once
            // and does not start it again.
            if (_currentNodeGraphs.TryAdd(nodeGraphId, nodeGraph))
            {
                // A new factory is built for every start and registers the processors again
                // against this graph.
                nodeGraph.Init(new NodeProcessorFactory(nodeGraph), nodeDataContext);
                // Start completes only when the whole chain has finished, after which the graph is
                // stopped and released, also when a processor throws.
                try
                {
                    await nodeGraph.Start();
                }
                finally
                {
                    ForceStopNodeGraph(nodeGraphId);
                }
            }
        }
        else
        {
            CustomDebug.Error($"Node graph with ID {nodeGraphId} not found.");
        }
    }

    /// <summary>
    /// Also runs from the finally in StartNodeGraph, so an earlier forced stop leaves that later
    /// call with only a log line.
    /// </summary>
    public void ForceStopNodeGraph(string nodeGraphId)
    {
        if (_currentNodeGraphs.TryGetValue(nodeGraphId, out var nodeGraph))
        {
            nodeGraph.Stop();
            _currentNodeGraphs.Remove(nodeGraphId);
        }
        else
        {
            CustomDebug.Log($"Node graph with ID {nodeGraphId} not found.");
        }
    }
}
