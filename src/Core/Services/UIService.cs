/*
 * Creates, caches, shows and hides UI views, keeping one instance per requested type. CreateView
 * reuses the cached view or instantiates the first matching prefab from UIConfig, then shows it or
 * leaves it inactive; ShowView and HideView only act on views already cached, and DeleteView
 * destroys one and forgets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Configs;
using Core.LoopSystem;
using Core.Utils;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Core.Services
{
    public class UIService : Service, IUIService
    {
        private readonly UIConfig _uiConfig;
        /// <summary>
        /// Keyed by the generic type argument used at the call, not the instance's runtime type.
        /// </summary>
        private readonly Dictionary<Type, View> _views = new();

        public Canvas RootCanvas { get; }

        public UIService(CoreConfiguration coreConfiguration, Canvas canvas)
        {
            _uiConfig = coreConfiguration.UIConfig;
            RootCanvas = canvas;
        }

        public bool HasView<TView>() where TView : View => _views.ContainsKey(typeof(TView));

        public void AddView<TView>(TView view) where TView : View => _views[typeof(TView)] = view;

        public TView GetView<TView>() where TView : View =>
            _views.TryGetValue(typeof(TView), out var view) ? (TView)view : null;

        public TView CreateView<TView>(Transform parent = null, bool isClosedAllPanel = false, bool isShow = true)
            where TView : View
        {
            var view = GetView<TView>();

            if (view == null)
            {
                // OfType also matches subclasses of TView; the first in the config's list wins.
                var prefab = _uiConfig.Views.Select(x => x.Prefab).OfType<TView>().FirstOrDefault();

                if (prefab == null)
                {
                    CustomDebug.Error($"No view prefab of type {typeof(TView)} in UIConfig.");
                    return null;
                }

                // parent matters only on first creation; a cached view keeps its place.
                view = Object.Instantiate(prefab, parent != null ? parent : RootCanvas.transform);
                _views[typeof(TView)] = view;
            }

            if (isClosedAllPanel)
            {
                // Hides every other cached view implementing IPanel without awaiting; views that
                // are not panels stay as they are.
                foreach (var other in _views.Values.Where(x => x != view && x is IPanel))
                {
                    other.Hide().Forget();
                }
            }

            if (isShow)
            {
                view.Show().Forget();
            }
            else
            {
                // Left inactive without running the view's Hide.
                view.gameObject.SetActive(false);
            }

            return view;
        }

        public async UniTask ShowView<TView>() where TView : View
        {
            var view = GetView<TView>();

            if (view == null)
            {
                CustomDebug.Error($"View {typeof(TView)} is not created.");
                return;
            }

            await view.Show();
        }

        public async UniTask HideView<TView>() where TView : View
        {
            var view = GetView<TView>();

            if (view == null)
            {
                CustomDebug.Error($"View {typeof(TView)} is not created.");
                return;
            }

            await view.Hide();
        }

        public void DeleteView<TView>() where TView : View, IView
        {
            // Destroys only a view still in the cache; one Unity has already destroyed compares
            // equal to null and is just dropped.
            if (_views.Remove(typeof(TView), out var view) && view != null)
            {
                Object.Destroy(view.gameObject);
            }
        }
    }
}
