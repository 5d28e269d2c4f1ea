/*
 * Unity-serializable pair that ties a BaseNodeGraph asset to a string identifier.
 */
using System;
using Core.Services;

namespace Core.Configs
{
    [Serializable]
    public class NodeGraphPairing
    {
        public BaseNodeGraph NodeGraph;
        public string        NodeGraphId;
    }
}
