/*
 * View base that stores typed arguments and then calls OnSetup, so subclasses can read Args inside
 * OnSetup.
 */
namespace Core.Services
{
    public abstract class ViewWithArgs<TArgs> : View, IView<TArgs> where TArgs : IViewArgs
    {
        public TArgs Args { get; private set; }
        
        public virtual void Setup(TArgs args)
        {
            Args = args;
            OnSetup();
        }

        protected virtual void OnSetup(){}
    }
}
