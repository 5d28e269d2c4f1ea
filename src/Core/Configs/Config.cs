/*
 * Abstract base for the ScriptableObject configuration assets that CoreConfiguration and its
 * sub-configs derive from.
 */
using UnityEngine;

namespace Core.Configs
{
    public abstract class Config : ScriptableObject
    {
    }
}
