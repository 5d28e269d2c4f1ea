/*
 * View contract exposing its RectTransform and CanvasGroup, with async show and hide. The generic
 * form adds setup from typed arguments.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Core.Services
{
    public interface IView
    {
        RectTransform RectTransform { get; }
        CanvasGroup CanvasGroup { get; }

        UniTask Show();
        UniTask Hide();
    }
    
    public interface IView<in TArgs> : IView
    {
        void Setup(TArgs args);
    }
}
