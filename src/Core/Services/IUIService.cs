/*
 * View registry under a root canvas, keyed by generic view type: views are checked, added,
 * created, shown, hidden, deleted and fetched. Deleting also requires the type to implement IView.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Core.Services
{
    public interface IUIService
    {
        Canvas RootCanvas { get; }

        bool HasView<TView>() 
            where TView : View;

        void AddView<TView>(TView view)
            where TView : View;
        
        TView CreateView<TView>(Transform parent = null, bool isClosedAllPanel = false, bool isShow = true) 
            where TView : View;

        UniTask ShowView<TView>()
            where TView : View;

        UniTask HideView<TView>()
            where TView : View;

        void DeleteView<TView>() 
            where TView : View, IView;

        TView GetView<TView>() 
            where TView : View;
    }
}
