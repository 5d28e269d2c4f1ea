/*
 * Client menu state: entering creates MenuClientPanel through the UI service, leaving hides it,
 * and both steps complete synchronously.
 */
using Core.Services;
using Core.LoopSystem;
using Cysharp.Threading.Tasks;

namespace Game.Services
{
    public class MenuClientState : GameState
    {
        private IUIService _uiService => CoreServiceContainer.UIService;

        protected override UniTask OnEnter()
        {
            _uiService.CreateView<MenuClientPanel>();
            return UniTask.CompletedTask;
        }

        protected override UniTask OnExit()
        {
            _uiService.HideView<MenuClientPanel>();
            return UniTask.CompletedTask;
        }
    }
}
