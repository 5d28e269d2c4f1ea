/*
 * Source that notifies its dependents by raising OnChanged with itself.
 */
using System;

namespace Core.StatsSystem
{
    public interface IStatDependency
    {
        event Action<IStatDependency> OnChanged;
    }
}
