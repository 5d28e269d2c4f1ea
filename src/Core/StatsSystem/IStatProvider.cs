/*
 * Exposes a sequence of stats through GetStats.
 */
using System.Collections.Generic;

namespace Core.StatsSystem
{
    public interface IStatProvider
    {
        IEnumerable<IStat> GetStats();
    }
}
