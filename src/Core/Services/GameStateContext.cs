/*
 * Carries the state that was active before a switch into the next state; IsPreviousState is true
 * when one was given.
 */
namespace Core.Services
{
    public class GameStateContext : IGameStateContext
    {
        public IGameState PreviousGameState { get; }
        
        public bool IsPreviousState => PreviousGameState != null;
        
        public GameStateContext(IGameState previousGameState)
        {
            PreviousGameState = previousGameState;
        }
    }
}
