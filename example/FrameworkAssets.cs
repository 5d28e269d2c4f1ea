// Part of the Unity player's stand-in: the scene assets the framework tests use (node graph, atlas sprites, addressable, animation, on-screen log).
using Core.Configs;
using Core.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.U2D;

namespace Example
{
    public static class FrameworkAssets
    {
        public const string GraphId = "intro";

        // Called by the boot scene's builder with its config assets, its root object and its Items atlas.
        public static void Build(CoreConfiguration core, GameObject root, SpriteAtlas items)
        {
            var graph = ScriptableObject.CreateInstance<BaseNodeGraph>();
            Scenes.With(graph, "_graphId", GraphId);
            graph.AddNode<BeginNode>().GetOutputPort("_exit").Connect(graph.AddNode<EndNode>().GetInputPort("_entry"));
            Scenes.With(core.NodeConfig, "_nodeGraphPairings", new[] { new NodeGraphPairing { NodeGraph = graph, NodeGraphId = GraphId } });

            var texture = new Texture2D(32, 32) { name = "items" };
            items.Add(Sprite.Create("coin", texture), Sprite.Create("gem", texture));
            Addressables.Register(typeof(Texture2D).FullName, new Texture2D(64, 64) { name = "addressable" });

            var animated = Scenes.Child(root, "Animated");
            var animation = animated.AddComponent<Animation>();
            var animator = animated.AddComponent<Animator>();
            foreach (var clip in new[] { "show", "hide" })
            {
                animation.AddClip(new AnimationClip { name = clip, length = 0.25f }, clip);
                animator.AddState(clip, 0.25f);
            }

            var log = Scenes.Child(root, "Log");
            Scenes.With(log.AddComponent<LogManager>(), "_log", log.AddComponent<TextMeshProUGUI>());
        }
    }
}
