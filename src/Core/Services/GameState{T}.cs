/*
 * Game state with a typed context, which stays default until SetContext is called.
 */
namespace Core.Services
{
    public abstract class GameState<T> : GameState, IGameState<T> where T : IGameStateContext
    {
        public T Context { get; private set; }

        public void SetContext(T context)
        {
            Context = context;
        }
    }
}
