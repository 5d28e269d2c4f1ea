/*
 * Adds a typed model to a scene view: Setup stores the arguments, then calls the OnSetup hook for
 * subclasses.
 */
namespace Core.Services
{
    public abstract class SceneViewWithArgs<TModel> : SceneViewComponent, ISceneViewComponent<TModel>
        where TModel : ISceneViewModel
    {
        public TModel Model { get; private set; }

        public virtual void Setup(TModel args)
        {
            Model = args;
            OnSetup();
        }
        
        protected virtual void OnSetup() { }
    }
}
