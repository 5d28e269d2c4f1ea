/*
 * Declares an empty interface in the nodes namespace; it has no members.
 */
namespace Core.Services.Nodes
{
    public interface INodeDataContext
    {
    }
}
