/*
 * Scene component contract with a transform and async show and hide. The generic variant adds
 * setup from typed arguments.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Core.Services
{
    public interface ISceneViewComponent
    {
        Transform Transform { get; }
        UniTask Show();
        UniTask Hide();
    }
    
    public interface ISceneViewComponent<in TArgs> : ISceneViewComponent 
    {
        void Setup(TArgs args);
    }
}
