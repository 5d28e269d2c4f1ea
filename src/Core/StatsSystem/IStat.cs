/*
 * Observable stat contracts: an id, change events for the value, min, max and default, and flags
 * for those boundaries. The covariant generic form adds typed values and an event that passes the
 * stat itself.
 */
using System;

namespace Core.StatsSystem
{
    public interface IStat
    {
        string UniqueStatId { get; }
        event Action OnValueUpdated;
        event Action OnMinValueUpdated;
        event Action OnMaxValueUpdated;
        event Action OnDefaultValueUpdated;

        bool IsDefault { get; }
        bool IsMinValue { get; }
        bool IsMaxValue { get; }
    }

    public interface IStat<out T> : IStat
    {
        event Action<IStat<T>> OnValueChanged;

        T CurrentValue { get; }
        T MinValue { get; }
        T MaxValue { get; }
        T DefaultValue { get; }
    }
}
