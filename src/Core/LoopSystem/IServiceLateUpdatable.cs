/*
 * Contract for services that expose a LateUpdate hook, extending IUpdatable.
 */
namespace Core.LoopSystem
{
    public interface IServiceLateUpdatable : IUpdatable
    {
        void LateUpdate();
    }
}
