/*
 * Contract for services that expose a FixedUpdate hook, extending IUpdatable.
 */
namespace Core.LoopSystem
{
    public interface IServiceFixedUpdatable : IUpdatable
    {
        void FixedUpdate();
    }
}
