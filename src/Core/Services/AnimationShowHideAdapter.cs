/*
 * Plays a named clip on a legacy Animation component and lets callers await its end. Each Play
 * method first checks that the component exists, its object is active in the hierarchy, the name
 * is set and the clip exists. If any check fails, it logs a warning and returns at once. After
 * Play, WaitForAnimationCompletion hands a per-frame check to AsyncUpdateLoop. That check
 * completes a UniTaskCompletionSource when the clip stops playing or the object is gone or
 * inactive.
 */
using Core.Utils;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Core.Services
{
    public class AnimationShowHideAdapter
    {
        private readonly Animation _animation;
        private readonly string _showName;
        private readonly string _hideName;

        public AnimationShowHideAdapter(Animation animation, string showName, string hideName)
        {
            _animation = animation;
            _showName = showName;
            _hideName = hideName;
        }

        public async UniTask PlayShowAnimation()
        {
            if (_animation == null || !_animation.gameObject.activeInHierarchy || string.IsNullOrEmpty(_showName))
            {
                CustomDebug.Warning("Animation or Show Animation Name is not set, or the Animation's GameObject is destroyed.");
                return;
            }

            // A name that passes the checks above but has no clip in the component returns here
            // without playing anything.
            if (_animation.GetClip(_showName) == null)
            {
                CustomDebug.Warning($"Animation clip with name '{_showName}' not found.");
                return;
            }

            _animation.Play(_showName);
            await WaitForAnimationCompletion(_showName);
        }

        public async UniTask PlayHideAnimation()
        {
            if (_animation == null || !_animation.gameObject.activeInHierarchy || string.IsNullOrEmpty(_hideName))
            {
                CustomDebug.Warning("Animation or Hide Animation Name is not set, or the Animation's GameObject is destroyed.");
                return;
            }

            if (_animation.GetClip(_hideName) == null)
            {
                CustomDebug.Warning($"Animation clip with name '{_hideName}' not found.");
                return;
            }

            _animation.Play(_hideName);
            await WaitForAnimationCompletion(_hideName);
        }

        private async UniTask WaitForAnimationCompletion(string animationName)
        {
            var animationCompletionSource = new UniTaskCompletionSource();

            // AsyncUpdateLoop is not awaited: it runs on its own, and this method waits only on
            // the completion source.
            AsyncUpdateLoop(() =>
            {
                // Проверяем, уничтожен ли объект анимации
                if (_animation == null || !_animation.gameObject.activeInHierarchy)
                {
                    animationCompletionSource.TrySetResult();
                    return;
                }

                // Проверяем, завершена ли анимация
                if (_animation.GetClip(animationName) != null && !_animation.IsPlaying(animationName))
                {
                    // TrySetResult ignores completions after the first, so repeat calls from the
                    // loop on later frames do nothing.
                    animationCompletionSource.TrySetResult();
                }
            });

            await animationCompletionSource.Task;
        }

        /// <summary>
        /// Runs the callback once per frame through UniTask.Yield. The loop exits only when the
        /// animation component is null or its object inactive, not when the source completes.
        /// </summary>
        private async void AsyncUpdateLoop(System.Action onUpdate)
        {
            while (true)
            {
                if (_animation == null || !_animation.gameObject.activeInHierarchy)
                {
                    // One last call lets the callback complete the awaited source.
                    onUpdate?.Invoke();
                    break;
                }
                
                onUpdate?.Invoke();
                
                await UniTask.Yield();
            }
        }
    }
}
