/*
 * Base class for UI views. The RectTransform and CanvasGroup are looked up once, on first use, and
 * then cached. Child views are built from a prefab and then given their arguments.
 */
using UnityEngine;

namespace Core.Services
{
    [RequireComponent(typeof(RectTransform), typeof(CanvasGroup))]
    public abstract class View : SceneViewComponent, IView
    {
        private RectTransform _rectTransform;
        private CanvasGroup _canvasGroup;

        public RectTransform RectTransform => _rectTransform ??= GetComponent<RectTransform>();
        public CanvasGroup CanvasGroup => _canvasGroup ??= GetComponent<CanvasGroup>();

        protected TView CreateDynamicView<TView, TArgs>(TArgs args, TView prefab, Transform parent)
            where TView : View, IView<TArgs>
            where TArgs : IViewArgs
        {
            var instance = CreateDynamicView<TView>(prefab, parent);

            // A null instance skips Setup and is returned to the caller as null.
            if (instance != null)
            {
                instance.Setup(args);
            }

            return instance;
        }
    }
}
