/*
 * Modifier that switches itself off once a number of seconds, measured on the wall clock, has
 * passed since construction; Update must be polled for that to happen.
 */
using System;

namespace Core.StatsSystem
{
    public class TimedModifier<T> : Modifier<T>
    {
        private readonly float _duration;
        private DateTime _startTime;

        public TimedModifier(string modifierId, T value, float duration) : base(modifierId, value)
        {
            _duration = duration;
            _startTime = DateTime.Now;
        }
        
        public bool IsExpired => (DateTime.Now - _startTime).TotalSeconds >= _duration;

        public void Update()
        {
            // Only deactivates; the modifier stays in any group it belongs to.
            if (IsExpired && IsActive) IsActive = false;
        }
    }
}
