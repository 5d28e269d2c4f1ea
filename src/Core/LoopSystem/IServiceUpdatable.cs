/*
 * Contract for services that expose an Update hook, extending IUpdatable.
 */
namespace Core.LoopSystem
{
    public interface IServiceUpdatable : IUpdatable
    {
        void Update();
    }
}
