/*
 * Identifies which sprite atlas to search: items or other.
 */
using System;

namespace GameCore.Configs
{
    [Serializable]
    public enum AtlasType
    {
        Items,
        Other,
    }
}
