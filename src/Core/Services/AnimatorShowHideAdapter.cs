/*
 * Plays an Animator state by name and lets callers await its end. If the animator is missing, its
 * object inactive or the name empty, it logs a warning and returns at once. A per-frame callback
 * run by AsyncUpdateLoop completes a UniTaskCompletionSource in two cases: layer 0's current state
 * matches the name with normalized time at least 1, or the object is gone or inactive.
 */
using Core.Utils;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Core.Services
{
    public class AnimatorShowHideAdapter
    {
        private readonly Animator _animator;
        private readonly string _showName;
        private readonly string _hideName;

        public AnimatorShowHideAdapter(Animator animator, string showName, string hideName)
        {
            _animator = animator;
            _showName = showName;
            _hideName = hideName;
        }

        public async UniTask PlayShowAnimation()
        {
            if (_animator == null || !_animator.gameObject.activeInHierarchy || string.IsNullOrEmpty(_showName))
            {
                CustomDebug.Warning("Animator or Show Trigger Name is not set, or the Animator's GameObject is destroyed.");
                return;
            }

            // The name is passed to Animator.Play as a state name; no trigger is set.
            _animator.Play(_showName);
            await WaitForAnimationCompletion(_showName);
        }

        public async UniTask PlayHideAnimation()
        {
            if (_animator == null || !_animator.gameObject.activeInHierarchy || string.IsNullOrEmpty(_hideName))
            {
                CustomDebug.Warning("Animator or Hide Trigger Name is not set, or the Animator's GameObject is destroyed.");
                return;
            }

            _animator.Play(_hideName);
            await WaitForAnimationCompletion(_hideName);
        }
        
        private async UniTask WaitForAnimationCompletion(string animationName)
        {
            var animationCompletionSource = new UniTaskCompletionSource();
            AsyncUpdateLoop(() =>
            {
                if (_animator == null || !_animator.gameObject.activeInHierarchy)
                {
                    animationCompletionSource.TrySetResult();
                    return;
                }

                var stateInfo = _animator.GetCurrentAnimatorStateInfo(0);

                // Example: a 0.5-second state reaches normalizedTime 1.0 about 0.5 seconds after
                // it starts. Until the named state is current, IsName is false and the wait goes
                // on.
                if (stateInfo.IsName(animationName) && stateInfo.normalizedTime >= 1.0f)
                {
                    animationCompletionSource.TrySetResult();
                }
            });

            await animationCompletionSource.Task;
        }

        /// <summary>
        /// This method is async void, so nothing awaits it. It calls the callback each frame until
        /// the animator is null or inactive; calls after the source completes do nothing.
        /// </summary>
        private async void AsyncUpdateLoop(System.Action onUpdate)
        {
            while (true)
            {
                if (_animator == null || !_animator.gameObject.activeInHierarchy)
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
