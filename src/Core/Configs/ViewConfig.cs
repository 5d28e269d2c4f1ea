/*
 * Serializable pairing of a string id with a view prefab, set in the inspector.
 */
using System;
using Core.Services;
using UnityEngine;

namespace Core.Configs
{
    [Serializable]
    public class ViewConfig
    {
        [field: SerializeField] public string Id { get; set; }
        [field: SerializeField] public View Prefab { get; private set; }
    }
}
