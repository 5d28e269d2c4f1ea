/*
 * Boolean stat whose only change is Toggle, which flips the value through SetCurrentValue and so
 * raises this class's own change events every time.
 */
using System;

namespace Core.StatsSystem
{
    public class GameBoolStat : Stat<bool>
    {
        public event Action<GameBoolStat> OnValueChanged;
        public event Action OnValueUpdated;
        
        /// <summary>
        /// Passes false as both the max and the min value.
        /// </summary>
        public GameBoolStat(string uniqueStatId, bool defaultValue) : base(uniqueStatId, defaultValue, false, false)
        {
            DefaultValue = defaultValue;
        }

        public new bool CurrentValue 
        {
            get => base.CurrentValue;
            private set => SetCurrentValue(value);
        }

        public void Toggle()
        {
            CurrentValue = !CurrentValue;
        }
        
        /// <summary>
        /// Raises only this class's events, not the base events or the static OnAnyStatChanged.
        /// </summary>
        protected override void NotifyChangedValue()
        {
            OnValueChanged?.Invoke(this);
            OnValueUpdated?.Invoke();
        }
    }
}
