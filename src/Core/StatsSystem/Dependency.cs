/*
 * Links a source stat to dependents: each value change of the source runs the stored function on
 * the new value and then raises OnChanged with this dependency.
 */
using System;

namespace Core.StatsSystem
{
    public class Dependency<T> : IStatDependency
    {
        /// <summary>
        /// Starts with an empty delegate, so raising it needs no null check.
        /// </summary>
        public event Action<IStatDependency> OnChanged = delegate {  };
        private readonly IStat<T> _sourceStat;
        private readonly Func<T, T> _dependencyFunction; 

        public Dependency(IStat<T> sourceStat, Func<T, T> dependencyFunction)
        {
            _sourceStat = sourceStat;
            _dependencyFunction = dependencyFunction;
            // The subscription is never removed, so the source stat keeps a reference to this
            // object.
            _sourceStat.OnValueChanged += OnStatChanged;
        }

        private void OnStatChanged(IStat<T> stat)
        {
            _dependencyFunction.Invoke(stat.CurrentValue);
            OnChanged(this);
        }
    }
}
