/*
 * Declares an empty interface in the loop-system namespace; it has no members.
 */
namespace Core.LoopSystem
{
    public interface IUpdatable
    {
    }
}
