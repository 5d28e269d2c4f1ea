/*
 * Per-node handler, entered asynchronously and exited synchronously with the node's data context.
 */
using Core.Configs;
using Core.Services.Nodes;
using Cysharp.Threading.Tasks;

namespace Core.Services
{
    public interface INodeProcessor
    {
        UniTask Enter(INodeDataContext nodeDataContext);
        void Exit(INodeDataContext nodeDataContext);
    }
}
