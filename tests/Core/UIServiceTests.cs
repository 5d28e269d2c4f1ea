/*
 * Tests the UI service built from a UIConfig whose view entries hold inactive prefab objects found
 * by type. CreateService wires the prefabs into configs and a fresh canvas, and the constructor
 * resets Player before each test.
 */
using Core.Configs;
using Core.Services;
using UnityEngine;
using Xunit;

namespace Tests.Core
{
    public class UIServiceTests
    {
        public class FirstPanel : View, IPanel { }
        public class SecondPanel : View, IPanel { }
        public class Overlay : View { }

        public UIServiceTests() => Player.Reset();

        private static T Prefab<T>() where T : View
        {
            // Left inactive so the prefab itself stays hidden; the created copy is expected to be
            // active, as the first test asserts.
            var gameObject = new GameObject(typeof(T).Name);
            gameObject.SetActive(false);
            return gameObject.AddComponent<T>();
        }

        private static UIService CreateService(out Canvas canvas, params View[] prefabs)
        {
            var uiConfig = ScriptableObject.CreateInstance<UIConfig>();
            foreach (var prefab in prefabs)
            {
                // The id is the prefab object's name, which Prefab sets to the type name.
                var viewConfig = new ViewConfig { Id = prefab.name };
                typeof(ViewConfig).GetProperty(nameof(ViewConfig.Prefab)).SetValue(viewConfig, prefab);
                uiConfig.Views.Add(viewConfig);
            }

            var coreConfiguration = ScriptableObject.CreateInstance<CoreConfiguration>();
            coreConfiguration.UIConfig = uiConfig;
            canvas = new GameObject("Canvas").AddComponent<Canvas>();
            return new UIService(coreConfiguration, canvas);
        }

        [Fact]
        public void CreateInstantiatesUnderCanvasOnceAndDeleteDestroys()
        {
            var prefab = Prefab<FirstPanel>();
            // The prefabs are passed in a different order from the one requested, so lookup goes
            // by type, not position.
            var ui = CreateService(out var canvas, Prefab<SecondPanel>(), prefab);

            var view = ui.CreateView<FirstPanel>();

            Assert.NotSame(prefab, view);
            Assert.Same(canvas.transform, view.transform.parent);
            Assert.True(view.gameObject.activeSelf);
            Assert.NotNull(view.CanvasGroup);
            // A second create returns the existing instance instead of instantiating again.
            Assert.Same(view, ui.CreateView<FirstPanel>());

            ui.DeleteView<FirstPanel>();

            // Unity's overloaded == reports a destroyed object as null even though the C#
            // reference remains.
            Assert.True(view == null);
            Assert.False(ui.HasView<FirstPanel>());
        }

        [Fact]
        public void CloseAllPanelHidesOtherPanelsOnly()
        {
            var ui = CreateService(out _, Prefab<FirstPanel>(), Prefab<SecondPanel>(), Prefab<Overlay>());
            var first = ui.CreateView<FirstPanel>();
            var overlay = ui.CreateView<Overlay>();

            // Closing all panels affects only IPanel views: FirstPanel hides, while the Overlay,
            // which is not a panel, stays active.
            var second = ui.CreateView<SecondPanel>(isClosedAllPanel: true);

            Assert.False(first.gameObject.activeSelf);
            Assert.True(overlay.gameObject.activeSelf);
            Assert.True(second.gameObject.activeSelf);
        }
    }
}
