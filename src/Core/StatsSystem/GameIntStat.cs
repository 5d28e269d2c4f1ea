/*
 * Integer stat clamped to MinValue and MaxValue, with helpers that add or take amounts and report
 * how far the result lands from a bound. Writes go through the CurrentValue setter, which skips a
 * value equal to the current one and clamps before calling SetCurrentValue. Recalculation from
 * dependencies is clamped the same way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.StatsSystem
{
    public class GameIntStat : Stat<int>
    {
        public event Action<GameIntStat> OnValueChanged;
        public event Action OnValueUpdated;

        /// <param name="uniqueStatId">Unique id.</param>
        /// <param name="defaultValue">Default value of this stat.</param>
        /// <param name="minValue">Min value for clamping.</param>
        /// <param name="maxValue">Max value for clamping.</param>
        public GameIntStat(string uniqueStatId, int defaultValue, int minValue = int.MinValue, int maxValue = int.MaxValue)
            : base(uniqueStatId, defaultValue, maxValue, minValue)
        {
            DefaultValue = defaultValue;
            // The base constructor already ran Recalculate while MinValue and MaxValue were still
            // zero, which clamped the value to 0; this restores the default.
            SetToDefaultValue();
        }
        
        /// <summary>
        /// Unnamed stat; the base sets the current value directly, without recalculating or
        /// clamping.
        /// </summary>
        public GameIntStat(int defaultValue, int minValue = int.MinValue, int maxValue = int.MaxValue)
            : base(defaultValue, maxValue, minValue)
        {
            DefaultValue = defaultValue;
            MinValue = minValue;
            MaxValue = maxValue;
            
        }

        public GameIntStat(string uniqueStatId, int defaultValue, Func<Stat<int>, int> recalculate, int minValue = int.MinValue, int maxValue = int.MaxValue, IReadOnlyCollection<IStatDependency> dependencies = null)
            : base(uniqueStatId, defaultValue, recalculate, dependencies)
        {
            DefaultValue = defaultValue;
            MinValue = minValue;
            MaxValue = maxValue;
            // As above: during base construction the recalculated value was clamped against zero
            // bounds, so the stat starts at the default and not at the recalculate result.
            SetToDefaultValue();
        }

        public new int CurrentValue
        {
            get => base.CurrentValue;
            set
            {
                // The equality test uses the unclamped value: at MaxValue 10, Add(5) from 10 still
                // calls SetCurrentValue(10) and raises events.
                if (value != base.CurrentValue)
                {
                    int clampedValue = Math.Clamp(value, MinValue, MaxValue);
                    SetCurrentValue(clampedValue);
                }
            }
        }
        
        public void Add(int value)
        {
            CurrentValue += value;
        }

        public void Take(int value)
        {
            // The result clamps at MinValue, which defaults to int.MinValue, so the value can go
            // negative.
            CurrentValue -= value;
        }
        
        public int AddAndReturnRemainder(int value)
        {
            // The remainder is computed before adding. Example: MaxValue 10, CurrentValue 7, value
            // 5 gives -2, and the add stores 10; a negative result is the part that did not fit.
            var remainder = MaxValue - (CurrentValue + value);
            Add(value);
            return remainder;
        }
        
        public int ReturnAddedRemainder(int value)
        {
            // Same formula as AddAndReturnRemainder, without changing the value.
            return MaxValue - (CurrentValue + value);
        }
        
        public bool TryAddReturnRemainder(int value, out int remainder)
        {
            remainder = MaxValue - (CurrentValue + value);

            // Refuses any add that would pass MaxValue and leaves the value unchanged: at 7 of 10,
            // adding 2 succeeds with remainder 1, and adding 5 fails with -2.
            if (remainder < 0)
            {
                return false;
            }

            Add(value);
            return true;
        }
        
        public bool TryTakeAndReturnRemainder(int value,out int remainder)
        {
            remainder =  CurrentValue - value;

            if (remainder < 0)
            {
                // On failure the remainder is the shortfall: taking 5 from 3 reports 2.
                remainder = Mathf.Abs(remainder);
                return false;
            }

            // On success the remainder is always 0, not the amount left.
            remainder = 0;
            Take(value);
            return true;
        }

        protected override int Recalculate()
        {
            var recalculatedValue = base.Recalculate();
            // Clamps the value recalculated from dependencies to the current bounds.
            return Math.Clamp(recalculatedValue, MinValue, MaxValue);
        }

        protected override void NotifyChangedValue()
        {
            // Raises only this class's events, not the base events or the static OnAnyStatChanged.
            OnValueChanged?.Invoke(this);
            OnValueUpdated?.Invoke();
        }
    }
}
