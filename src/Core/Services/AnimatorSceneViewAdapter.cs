/*
 * Plays an Animator state by name and awaits its end by polling layer 0 each frame, with no
 * warnings. A missing animator, inactive object or empty name returns at once. The wait ends when
 * the object is gone or inactive, or when the current state matches the name and its normalized
 * time reaches 1.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Core.Services
{
    public class AnimatorSceneViewAdapter
    {
        private readonly Animator _animator;
        private readonly string _showName;
        private readonly string _hideName;

        public AnimatorSceneViewAdapter(Animator animator, string showName, string hideName)
        {
            _animator = animator;
            _showName = showName;
            _hideName = hideName;
        }

        public async UniTask PlayShowAnimation()
        {
            if (_animator == null || !_animator.gameObject.activeInHierarchy || string.IsNullOrEmpty(_showName))
            {
                return;
            }

            _animator.Play(_showName);
            await WaitForAnimationCompletion(_showName);
        }

        public async UniTask PlayHideAnimation()
        {
            if (_animator == null || !_animator.gameObject.activeInHierarchy || string.IsNullOrEmpty(_hideName))
            {
                return;
            }

            _animator.Play(_hideName);
            await WaitForAnimationCompletion(_hideName);
        }
        
        private async UniTask WaitForAnimationCompletion(string animationName)
        {
            while (true)
            {
                if (_animator == null || !_animator.gameObject.activeInHierarchy)
                    break;

                var stateInfo = _animator.GetCurrentAnimatorStateInfo(0);
                
                // normalizedTime counts completed cycles, so 1.0 means one full pass: for a
                // 2-second state, about 2 seconds after it starts. The IsName check keeps the wait
                // going while a different state is still current.
                if (stateInfo.IsName(animationName) && stateInfo.normalizedTime >= 1.0f)
                    break;

                await UniTask.Yield();
            }
        }
    }
}
