/*
 * Value with an id and an on/off switch that raises OnChanged when consumers need to know: a Value
 * change notifies only while active, and IsActive notifies on every real flip.
 */
using System;

namespace Core.StatsSystem
{
    public class Modifier<T> : IStatDependency
    {
        public string ModifierId { get; }

        private T _value;
        public T Value
        {
            get => _value;
            set
            {
                _value = value;
                if (IsActive)
                {
                    OnChanged?.Invoke(this);
                }
            }
        }

        private bool _isActive;
        public bool IsActive
        {
            get => _isActive;
            set
            {
                // Setting the same state again raises nothing.
                if (_isActive == value) return;

                _isActive = value;
                OnChanged?.Invoke(this);
            }
        }

        public event Action<IStatDependency> OnChanged;

        public Modifier(string modifierId, T value, bool? isActive = null)
        {
            ModifierId = modifierId;
            _value = value;
            // A null isActive means active; construction raises no event.
            _isActive = isActive ?? true;
        }
    }
}
