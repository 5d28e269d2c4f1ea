using Core.Services.Nodes;
using Core.Utils;

[NodeProcessor(typeof(EndNode))]
public class EndNodeProcessor : NodeProcessor
{
    public EndNodeProcessor(BaseNode node, BaseNodeGraph graph) : base(node, graph) {}

    /// <summary>
    /// Does not call the next node, so the recursive chain ends here.
    /// </summary>
    public override Cysharp.Threading.Tasks.UniTask Enter(INodeDataContext context)
    {
        CustomDebug.Log($"Graph finished at EndNode ({BaseNode.Id}).");
        return Cysharp.Threading.Tasks.UniTask.CompletedTask;
    }

    /// <summary>
    /// Runs once: from Execute when the chain ends here, or from Stop if the graph is stopped first.
    /// </summary>
    public override void Exit(INodeDataContext context)
    {
        CustomDebug.Log($"Exiting EndNode ({BaseNode.Id}).");
    }
}
