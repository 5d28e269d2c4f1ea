/*
 * Main menu state: it creates MenuPanel on entry and hides it on exit; AppClientPanel's exit
 * button switches to this state.
 */
using Core.LoopSystem;
using Core.Services;
using Cysharp.Threading.Tasks;

namespace Game.Services
{
    public class MenuState : GameState
    {
        private IUIService _uiService => CoreServiceContainer.UIService;

        protected override UniTask OnEnter()
        {
            _uiService.CreateView<MenuPanel>();
            return UniTask.CompletedTask;
        }

        protected override UniTask OnExit()
        {
            _uiService.HideView<MenuPanel>();
            return UniTask.CompletedTask;
        }
    }
}
