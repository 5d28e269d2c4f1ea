/*
 * Handles a BeginNode by executing the node behind its exit straight away. Enter therefore
 * completes only when that downstream chain does, and Exit does nothing.
 */
using Core.Services.Nodes;
using Core.Utils;
using Cysharp.Threading.Tasks;

[NodeProcessor(typeof(BeginNode))]
public class BeginNodeProcessor : NodeProcessor
{
    public BeginNodeProcessor(BaseNode node, BaseNodeGraph graph) : base(node, graph) {}

    public override async UniTask Enter(INodeDataContext context)
    {
        await ProcessNextNode(0);
    }

    public override void Exit(INodeDataContext context)
    {
    }
}
