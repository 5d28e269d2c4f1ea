using System;
using System.Collections.Generic;

namespace Core.StatsSystem
{
    public class GameFloatStat : Stat<float>
    {
        public event Action<GameFloatStat> OnValueChanged;
        public event Action OnValueUpdated;
        /// <summary>
        /// Used only by IsDefault. E.g. current 4.995 and default 5 differ by 0.005, which is under
        /// 0.01, so the stat counts as default.
        /// </summary>
        public float Tolerance { get; set; } = 0.01f;
        
        /// <summary>
        /// The arguments are passed as (maxValue, minValue) to match the base parameter order.
        /// </summary>
        public GameFloatStat(string uniqueStatId, float defaultValue, float minValue = float.MinValue, float maxValue = float.MaxValue) 
            : base(uniqueStatId, defaultValue, maxValue, minValue)
        {
            DefaultValue = defaultValue;
            // SetToDefaultValue goes through base SetCurrentValue, not the clamping setter, so a
            // default outside [min, max] is stored as is.
            SetToDefaultValue();
        }
        
        /// <param name="uniqueStatId">Unique id.</param>
        /// <param name="defaultValue">Default value of this stat.</param>
        /// <param name="recalculate">Method for calculating this stat.</param>
        /// <param name="minValue">Min value for clamping.</param>
        /// <param name="maxValue">Max value for clamping.</param>
        /// <param name="dependencies">Stats that dependent on this stat.</param>
        public GameFloatStat(string uniqueStatId, float defaultValue, Func<Stat<float>, float> recalculate, float minValue = float.MinValue, float maxValue = float.MaxValue, IReadOnlyCollection<IStatDependency> dependencies = null) 
            : base(uniqueStatId, defaultValue, recalculate, dependencies)
        {
            // The base constructor already ran Recalculate while MinValue and MaxValue were 0, so
            // that first result was clamped to 0. The limits are set here, and the value is then
            // reset to defaultValue, unclamped.
            DefaultValue = defaultValue;
            MinValue = minValue;
            MaxValue = maxValue;
            SetToDefaultValue();
        }

        /// <summary>
        /// Only Add, Take and TryTake pass through this clamp. Math.Clamp throws ArgumentException
        /// if MinValue is greater than MaxValue. E.g. max 100, current 95, Add(10) gives 100.
        /// </summary>
        public new float CurrentValue 
        {
            get => base.CurrentValue;
            private set
            {
                float clampedValue = Math.Clamp(value, MinValue, MaxValue);  // Применяем clamp
                SetCurrentValue(clampedValue);
            }
        }

        // Тригерит евенты каждый вызов, даже если значения идентичны.
        public void Add(float value)
        {
            CurrentValue += value;
        }

        public void Take(float value)
        {
            CurrentValue -= value;
        }
        
        /// <summary>
        /// The check is against 0, not MinValue. E.g. min 10, current 12: TryTake(5) returns true
        /// and the result clamps to 10. A negative value always passes and adds.
        /// </summary>
        public bool TryTake(float value)
        {
            if (CurrentValue - value < 0)
            {
                // Вычитание приведет к отрицательному значению, возвращаем false
                return false;
            }

            CurrentValue -= value;  // Успешное вычитание
            return true;
        }

        protected override float Recalculate()
        {
            float recalculatedValue = base.Recalculate();
            return Math.Clamp(recalculatedValue, MinValue, MaxValue); // Применяем clamping к пересчитанному значению
        }

        protected override void NotifyChangedValue()
        {
            OnValueChanged?.Invoke(this);
            OnValueUpdated?.Invoke();
        }
        
        /// <summary>
        /// Tolerance applies only here; IsMinValue and IsMaxValue still compare exactly.
        /// </summary>
        public override bool IsDefault => Math.Abs(CurrentValue - DefaultValue) < Tolerance;
    }
}
