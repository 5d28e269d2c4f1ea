/*
 * Psychologist menu state: entering creates MenuPsychologistPanel through the UI service, and
 * leaving hides it, both completing synchronously.
 */
using Core.LoopSystem;
using Core.Services;
using Cysharp.Threading.Tasks;

namespace Game.Services
{
    public class MenuPsychologistState : GameState
    {
        private IUIService _uiService => CoreServiceContainer.UIService;
        
        protected override UniTask OnEnter()
        {
            _uiService.CreateView<MenuPsychologistPanel>();
            return UniTask.CompletedTask;
        }

        protected override UniTask OnExit()
        {
            _uiService.HideView<MenuPsychologistPanel>();
            return UniTask.CompletedTask;
        }
    }
}
