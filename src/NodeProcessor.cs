/*
 * Base for node processors. It holds the node being run and its graph, and ProcessNextNode passes
 * the node's successor back to the graph's Execute, so a chain advances through nested awaits.
 */
using Core.Services;
using Core.Services.Nodes;
using Cysharp.Threading.Tasks;

public abstract class NodeProcessor : INodeProcessor
{
    protected readonly BaseNode BaseNode;
    protected readonly BaseNodeGraph BaseNodeGraph;

    protected NodeProcessor(BaseNode baseNode, BaseNodeGraph nodeGraph)
    {
        BaseNode = baseNode;
        BaseNodeGraph = nodeGraph;
    }

    /// <summary>
    /// Awaits the rest of the chain. The graph exits this processor before it enters the next one.
    /// </summary>
    protected async UniTask ProcessNextNode(int portNumber)
    {
        await BaseNodeGraph.Execute(BaseNode.GetNext(portNumber));
    }
    
    public abstract UniTask Enter(INodeDataContext context);
    public abstract void Exit(INodeDataContext context);
}
