// The Unity player's stand-in, scene assets: builds the boot scene (Bootstrap and its config assets) and the game scene.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.Configs;
using Core.Services;
using Game.Configs;
using Game.LoopSystem;
using Game.Services;
using GameCore.Configs;
using GameCore.Services;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;

namespace Example
{
    /// <summary>
    /// Builds the boot and game scenes and offers the reflection and hierarchy helpers the other
    /// setup code uses.
    /// </summary>
    public static class Scenes
    {
        public const string Boot = "Boot";
        public const string Game = "Game";
        /// <summary>
        /// Fields of one class only; With walks the base classes itself.
        /// </summary>
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Set while the boot scene builds; Host resolves every command path from this canvas.
        /// </summary>
        public static Canvas Canvas { get; private set; }

        /// <summary>
        /// Registers a builder per scene name; the game scene's object stays inactive until
        /// GameContext has its SceneName, so, as in Unity, activation callbacks see the field
        /// already set.
        /// </summary>
        public static void Register(string server)
        {
            SceneManager.RegisterScene(Boot, () => BuildBoot(server));
            SceneManager.RegisterScene(Game, () =>
            {
                var root = new GameObject("GameContext");
                root.SetActive(false);
                With(root.AddComponent<GameContext>(), "SceneName", Game);
                root.SetActive(true);
            });
        }

        // Sets serialized members the way Unity's deserialiser does, private ones and auto-property backing fields included.
        public static T With<T>(T target, params object[] pairs)
        {
            // pairs alternate name and value, as With(x, "A", 1, "B", 2); each name is looked for
            // up the base classes, first as a field, then as an auto-property's backing field.
            for (var i = 0; i < pairs.Length; i += 2)
            {
                var name = (string)pairs[i];
                var type = target.GetType();
                FieldInfo field = null;
                for (; field == null && type != null; type = type.BaseType)
                {
                    field = type.GetField(name, Fields) ?? type.GetField($"<{name}>k__BackingField", Fields);
                }
                // A name found on no class leaves field null and the call throws.
                field.SetValue(target, pairs[i + 1]);
            }
            return target;
        }

        // Finds the named child or makes it (with a RectTransform), so components are only added once it has its parent.
        public static GameObject Child(GameObject parent, string name)
        {
            // The first child with exactly that name is returned, which is how repeated calls and
            // shared prefab objects reuse one object.
            for (var i = 0; i < parent.transform.childCount; i++)
            {
                if (parent.transform.GetChild(i).name == name)
                {
                    return parent.transform.GetChild(i).gameObject;
                }
            }
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            child.AddComponent(typeof(RectTransform));
            return child;
        }

        private static T Asset<T>(params object[] pairs) where T : ScriptableObject
        {
            var asset = With(ScriptableObject.CreateInstance<T>(), pairs);
            asset.name = typeof(T).Name;
            return asset;
        }

        private static void BuildBoot(string server)
        {
            // Prefabs are assets in Unity; here they are inactive templates kept across scene loads.
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            Object.DontDestroyOnLoad(prefabs);
            var root = new GameObject("Bootstrap");
            // Bootstrap's object stays inactive until every child, asset and field is in place.
            root.SetActive(false);
            Canvas = Child(root, "Canvas").AddComponent<Canvas>();
            var listener = Child(root, "AudioListener");
            listener.AddComponent<AudioListener>();
            // The sound source template sits under prefabs, so it stays inactive and survives
            // scene loads.
            var sfx = Child(prefabs, "AudioSource").AddComponent<AudioSource>();
            var mixer = Asset<AudioMixer>();
            mixer.Expose("MusicVolume", 0f);
            mixer.Expose("SfxVolume", 0f);
            var input = Asset<InputActionAsset>();
            input.AddActionMap("Player").AddAction("Pause", "<Keyboard>/escape");

            // {0} takes a table Id and {1} a sheet Id when RemoteConfigurationService formats it:
            // table localization, sheet 1 gives the server followed by
            // /d/localization/export?format=csv&gid=1.
            var remote = Asset<RemoteConfig>("UrlPattern", server + "/d/{0}/export?format=csv&gid={1}");
            remote.GeneralGameTable = new Table { Id = "game_config", Name = RemoteConfig.GeneralGameTableName, Sheets = { new Sheet { Title = RemoteConfig.GeneralSheetName, Id = 0 } } };
            remote.Tables.Add(new Table { Id = "localization", Name = "Localization", Sheets = { new Sheet { Title = "main", Id = 0 }, new Sheet { Title = "available_translate_language", Id = 1 } } });
            var ui = Asset<UIConfig>();
            // Each view config gets the prefab Prefabs builds; UIService later finds a prefab by
            // its type.
            foreach (var view in new[] { typeof(MenuPanel), typeof(MenuPsychologistPanel), typeof(MenuClientPanel), typeof(AppPanel), typeof(AppClientPanel) })
            {
                ui.Views.Add(With(new ViewConfig { Id = view.Name }, "Prefab", Prefabs.Build(view, prefabs)));
            }
            // NodeConfig starts with no pairings; FrameworkAssets.Build replaces them with the
            // intro graph's.
            var core = Asset<CoreConfiguration>("InternetCheckConfig", Asset<InternetCheckConfig>("TestUrl", server + "/"),
                "RemoteConfig", remote, "UIConfig", ui, "NodeConfig", Asset<NodeConfig>("_nodeGraphPairings", new NodeGraphPairing[0]));

            var font = Asset<TMP_FontAsset>();
            // One Sound per Clip value, each a 0.3 second clip named by the lower-cased value.
            var sounds = System.Enum.GetValues<Clip>().Select(c => With(new Sound(), "Type", c, "Clip", AudioClip.Create(c.ToString().ToLower(), 0.3f))).ToList();
            var atlas = new SpriteAtlas();
            // The atlas starts with a blank sprite; FrameworkAssets.Build adds coin and gem to the
            // same atlas.
            atlas.Add(Sprite.Create("blank", new Texture2D(1, 1)));
            var gameCore = Asset<GameCoreConfiguration>(
                "LocalizationConfig", Asset<LocalizationConfig>("DefaultLanguage", new Language { LanguageCode = LanguageCode.ru, FontAsset = font },
                    "LanguageGames", new List<Language> { new() { LanguageCode = LanguageCode.ru, FontAsset = font }, new() { LanguageCode = LanguageCode.en, FontAsset = font } },
                    "TableLocalizationConfigs", new List<TableLocalizationConfig> { new() { LocalizationTable = LocalizationTable.Main, ListName = "main" } },
                    "NameTable", "Localization"),
                "AudioConfig", Asset<AudioConfig>("_soundPrefabBindings", new List<SoundPrefabBinding> { With(new SoundPrefabBinding(), "AudioSourcePrefab", sfx, "Sounds", sounds) }),
                "SceneConfig", Asset<SceneConfig>("GameSceneName", Game),
                "AtlasSpriteConfig", Asset<AtlasSpriteConfig>("_spriteAtlasList", new List<AtlasSprite> { new() { AtlasType = AtlasType.Items, SpriteAtlas = atlas } }));
            var game = Asset<GameConfiguration>("RoomHubUrl", server + "/RoomHub",
                "Colors", new List<Color> { Color.white, Color.red, Color.green, Color.blue, Color.yellow, Color.gray });

            // Runs while root is still inactive, so the graph pairing, sprites and the Animated
            // and Log children exist before Bootstrap is activated.
            FrameworkAssets.Build(core, root, atlas);
            With(root.AddComponent<Bootstrap>(), "SceneName", Boot, "_gameConfiguration", game, "_uiMainCanvas", Canvas,
                "_rootTransform", Child(root, "Root").transform, "_coreConfiguration", core, "_gameCoreConfiguration", gameCore,
                "_mainCamera", Child(root, "Main Camera").AddComponent<Camera>(), "_audioMixer", mixer, "_inputActionAsset", input,
                "_audioListener", listener);
            // Activation comes last, once all of Bootstrap's fields are set.
            root.SetActive(true);
        }
    }
}
