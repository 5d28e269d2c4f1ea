/*
 * Inspector-edited config asset that maps node graph ids to graph assets and looks one up by id,
 * try-get style.
 */
using System.Linq;
using Core.Services;
using UnityEngine;

namespace Core.Configs
{
    [CreateAssetMenu(menuName = AssetMenuPaths.GameConfigurations + nameof(NodeConfig), fileName = nameof(NodeConfig))]
    public class NodeConfig : Config
    {
        [SerializeField] private NodeGraphPairing[] _nodeGraphPairings;

        public bool TryGetNodeGraph(string nodeGraphId, out BaseNodeGraph baseNodeGraph)
        {
            // Linear scan where the first pairing with a matching id wins. A null array would
            // throw, since Linq rejects a null source.
            var pairing = _nodeGraphPairings.FirstOrDefault(x => x.NodeGraphId == nodeGraphId);
            if (pairing != null)
            {
                baseNodeGraph = pairing.NodeGraph;
                return true;
            }

            baseNodeGraph = null;
            return false;
        }
    }
}
