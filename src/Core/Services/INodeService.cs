/*
 * Starts a node graph by id asynchronously with an optional data context, and force-stops one by
 * id.
 */
using Core.Services.Nodes;
using Cysharp.Threading.Tasks;

namespace Core.Services
{
    public interface INodeService
    {
        UniTask StartNodeGraph(string nodeGraphId, INodeDataContext nodeDataContext = null);
        void ForceStopNodeGraph(string nodeGraphId);
    }
}
