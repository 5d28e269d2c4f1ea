/*
 * Generic stat with current, default, min and max values that can also serve as a dependency of
 * other stats. A stat built with a recalculate function and dependencies recomputes its value
 * whenever a dependency raises OnChanged, then notifies its own dependents through
 * IStatDependency.OnChanged before raising its value events. SetCurrentValue writes the value
 * directly, with no equality check or clamping, so every call notifies. Subclasses override
 * NotifyChangedValue and Recalculate to choose which events fire and to bound results.
 */
using System;
using System.Collections.Generic;

namespace Core.StatsSystem
{
    public class Stat<T> : IStatDependency, IStat<T>, IStat
    {
        /// <summary>
        /// Null in the constructors that take no recalculate function, in which case Recalculate
        /// yields default(T).
        /// </summary>
        private readonly Func<Stat<T>, T> _recalculatedValueProvider;

        private T _minValue;
        private T _maxValue;
        private T _defaultValue;
        public virtual event Action<IStat<T>> OnValueChanged;
        public virtual event Action OnValueUpdated;
        public virtual event Action OnMinValueUpdated;
        public virtual event Action OnMaxValueUpdated;
        public virtual event Action OnDefaultValueUpdated;
        
        /// <summary>
        /// Static, so every Stat of the same T shares it; only the base NotifyChangedValue raises
        /// it.
        /// </summary>
        public static event Action<IStat> OnAnyStatChanged;
        
        /// <summary>
        /// Backing for the explicit IStatDependency.OnChanged; stats that list this one as a
        /// dependency subscribe here.
        /// </summary>
        private event Action<IStatDependency> OnChangeSubscribes;
        public string UniqueStatId { get; }

        public T MinValue
        { 
            get => _minValue;  
            set 
            {
                // Setting a bound neither clamps the current value again nor notifies value
                // listeners.
                _minValue = value;
                OnMinValueUpdated?.Invoke();
            }
        }

        public T MaxValue 
        {
            get => _maxValue;  
            set 
            {
                _maxValue = value;
                OnMaxValueUpdated?.Invoke();
            }
        }

        public T DefaultValue 
        {
            get => _defaultValue;
            set 
            {
                _defaultValue = value;
                OnDefaultValueUpdated?.Invoke();
            }
        }

        /// <summary>
        /// The setter is private, so the value changes only through SetCurrentValue, recalculation
        /// or the constructors.
        /// </summary>
        public T CurrentValue { get; private set; }

        T IStat<T>.CurrentValue => CurrentValue;
        T IStat<T>.DefaultValue => DefaultValue;

        /// <summary>
        /// Exposed only through the interface, so subscribers must hold this stat as an
        /// IStatDependency.
        /// </summary>
        event Action<IStatDependency> IStatDependency.OnChanged
        {
            add => OnChangeSubscribes += value;
            remove => OnChangeSubscribes -= value;
        }
        
        /// <param name="uniqueStatId">Unique id.</param>
        /// <param name="defaultValue">Default value of this stat.</param>
        /// <param name="recalculate">Method for calculate this stat.</param>
        /// <param name="dependencies">Stats that dependent for this.</param>
        public Stat(string uniqueStatId, T defaultValue, Func<Stat<T>, T> recalculate, IReadOnlyCollection<IStatDependency> dependencies = null)
        {
            UniqueStatId = uniqueStatId;
            // The current value is set before recalculation, so an identity function such as stat
            // => stat.CurrentValue yields the default.
            CurrentValue = defaultValue;
            DefaultValue = defaultValue;
            _recalculatedValueProvider = recalculate;

            if (dependencies != null)
            {
                foreach (var dependency in dependencies)
                {
                    // These subscriptions are never removed, so each dependency keeps a reference
                    // to this stat.
                    dependency.OnChanged += OnStatDependencyChanged;
                }
            }

            // Computes the first value and raises all events once, before any derived constructor
            // body runs, so an overridden Recalculate sees only fields set so far.
            HandleStatChanged();
        }
        
        // Main constructor
        public Stat(string uniqueStatId, T defaultValue, T maxValue = default, T minValue = default) 
            : this (uniqueStatId, defaultValue, stat => stat.CurrentValue)
        {
            // Chained to the recalculate constructor with an identity function; the bounds are
            // assigned only after its recalculation. Note that maxValue comes before minValue in
            // the parameter list.
            MinValue = minValue;
            MaxValue = maxValue;
            DefaultValue = defaultValue;
        }
        
        
        public Stat(T defaultValue, T maxValue = default, T minValue = default)
        {
            // Every stat built this way shares this id and has no recalculate function or
            // dependencies.
            UniqueStatId = "stat_without_id";
            MinValue = minValue;
            MaxValue = maxValue;
            DefaultValue = defaultValue;
            CurrentValue = defaultValue;
        }
        
        protected Stat(string uniqueStatId, T defaultValue, IEnumerable<IStatDependency> dependencies)
        {
            UniqueStatId = uniqueStatId;
            CurrentValue = defaultValue;
            DefaultValue = defaultValue;

            // The null-forgiving operator only silences the compiler; a null collection throws
            // here. With no provider, a dependency change recalculates to default(T) unless
            // Recalculate is overridden.
            foreach (var dependency in dependencies!)
            {
                dependency.OnChanged += OnStatDependencyChanged;
            }
        }

        public void SetToDefaultValue()
        {
            SetCurrentValue(DefaultValue);
        }

        public void SetCurrentValue(T newValue)
        {
            // Dependents recalculate synchronously within this call, before this stat's own value
            // events fire.
            CurrentValue = newValue;
            OnChangeSubscribes?.Invoke(this);
            NotifyChangedValue();
        }
        
        protected virtual void NotifyChangedValue()
        {
            OnValueChanged?.Invoke(this);
            OnValueUpdated?.Invoke();
            OnAnyStatChanged?.Invoke(this);
        }
        
        protected virtual T Recalculate()
        {
            return _recalculatedValueProvider != null ? _recalculatedValueProvider(this) : default(T);
        }
        
        private void HandleStatChanged()
        {
            CurrentValue = Recalculate();
            OnChangeSubscribes?.Invoke(this);
            NotifyChangedValue();
        }

        private void OnStatDependencyChanged(IStatDependency changedDependency)
        {
            HandleStatChanged();
        }
        
        /// <summary>
        /// Uses EqualityComparer&lt;T&gt;.Default, so floats compare exactly; GameFloatStat
        /// overrides IsDefault with a tolerance.
        /// </summary>
        public virtual bool IsDefault => EqualityComparer<T>.Default.Equals(CurrentValue, DefaultValue);
        public virtual bool IsMinValue => EqualityComparer<T>.Default.Equals(CurrentValue, MinValue);
        public virtual bool IsMaxValue => EqualityComparer<T>.Default.Equals(CurrentValue, MaxValue);
    }

}
