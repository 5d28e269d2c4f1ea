/*
 * Holds modifiers and folds the active ones onto a base value in insertion order, using a combine
 * function supplied by the caller.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.StatsSystem
{
    public class ModifierGroup<T>
    {
        private readonly List<Modifier<T>> _modifiers = new ();

        public void AddModifier(Modifier<T> modifier)
        {
            _modifiers.Add(modifier);
            // A modifier added twice is listed, and so combined, twice.
            modifier.OnChanged += OnModifierChanged;
        }

        public void RemoveModifier(string modifierId)
        {
            // Removes only the first modifier with this id; an unknown id does nothing.
            var modifier = _modifiers.FirstOrDefault(m => m.ModifierId == modifierId);
            if (modifier != null)
            {
                _modifiers.Remove(modifier);
                modifier.OnChanged -= OnModifierChanged;
            }
        }

        public T CalculateFinalValue(T baseValue, System.Func<T, T, T> combine)
        {
            var result = baseValue;
            // Inactive modifiers are skipped. Example with addition: base 10, active +5 and
            // inactive +3 gives 15.
            foreach (var modifier in _modifiers.Where(m => m.IsActive))
            {
                result = combine(result, modifier.Value);
            }

            return result;
        }

        private void OnModifierChanged(IStatDependency dependency)
        {
        }
    }
}
