// The framework's features, one test each, through the services and scene components of the running boot scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Configs;
using Core.LoopSystem;
using Core.Services;
using Core.StatsSystem;
using Core.Utils;
using Cysharp.Threading.Tasks;
using Example;
using Game.Services;
using GameCore.Configs;
using GameCore.LoopSystem;
using GameCore.Services;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using Xunit;

namespace Tests.Framework
{
    /// <summary>
    /// All tests in the collection share one running program from the fixture. Each test therefore
    /// restores what it changes, such as volume, language, camera and internet settings.
    /// </summary>
    [Collection(FrameworkCollection.Name)]
    public class FrameworkFeatureTests
    {
        private readonly FrameworkFixture _program;

        public FrameworkFeatureTests(FrameworkFixture program) => _program = program;

        /// <summary>
        /// Filled from the en column of a localization sheet; Id comes from the row key.
        /// </summary>
        public class WordDto : RemoteConfigDto
        {
            [ConfigField("en")] public string En { get; set; }
        }

        [Fact]
        public void RemoteConfigAnswersFromTheSheetsLoadedAtStart()
        {
            var remote = CoreServiceContainer.RemoteConfigurationService;

            // The running program's main sheet gives 4 slots.
            Assert.Equal(4, remote.GetConfigRemoteDto<int>("slots_count"));
            Assert.True(remote.TryGetSheetInTable("Localization", "available_translate_language", out var languages));
            // ParsedData is indexed by row key and then by column header, here row en and column
            // value.
            Assert.Equal("true", languages.ParsedData["en"]["value"]);
            Assert.Equal("Door", remote.GetFilledConfig<WordDto>("Localization", "main").Single(w => w.Id == "door").En);
        }

        /// <summary>
        /// Builds a translated label. The fields are set while the object is inactive, so they are
        /// in place before it activates. The local-only flag is true exactly when a local config is
        /// passed.
        /// </summary>
        public static TextMeshProUGUI Translated(string key, LocalizationConfig local = null)
        {
            var label = new GameObject("Label");
            label.SetActive(false);
            Scenes.With(label.AddComponent<TMPTextTranslator>(), "_localizationKey", key, "_isOnlyLocalTranslate", local != null, "_localizationConfig", local);
            label.SetActive(true);
            return label.GetComponent<TextMeshProUGUI>();
        }

        [Fact]
        public void LocalizationPicksTheDeviceLanguageAndRetranslatesOnChange()
        {
            var localization = GameCoreServiceContainer.LocalizationService;
            var local = ScriptableObject.CreateInstance<LocalizationConfig>();
            local.DefaultLanguage = new Language { LanguageCode = LanguageCode.ru };
            local.LanguageGames = new List<Language>();
            local.LocalizationEntries.Add(new LocalizationEntry { Key = "hi", Translations = { new() { LanguageCode = LanguageCode.ru, Translation = "Привет" }, new() { LanguageCode = LanguageCode.en, Translation = "Hello" } } });

            // The list follows config order with ru first, yet en is the current language.
            Assert.Equal(new[] { LanguageCode.ru, LanguageCode.en }, localization.LanguageAvailable.Select(l => l.LanguageCode));
            Assert.Equal(LanguageCode.en, localization.CurrentLanguage.Value.LanguageCode);
            var label = Translated("menu_exit");
            Assert.Equal("Exit", label.text);
            // Only the local config is used for this label, and on an English device it picks the
            // en entry.
            Frames.OnEnglishDevice(() => Assert.Equal("Hello", Translated("hi", local).text));
            // A zh-TW device maps to the plain zh code.
            Frames.OnDevice("zh-TW", () => Assert.Equal(LanguageCode.zh, LanguageDeviceProvider.GetLanguage(LanguageCode.ru)));
            var font = ScriptableObject.CreateInstance<TMP_FontAsset>();
            try
            {
                // Changing the language retranslates the existing label and swaps its font for the
                // language's FontAsset.
                localization.ChangeLanguage(new Language { LanguageCode = LanguageCode.ru, FontAsset = font });
                Assert.Equal("Выход", label.text);
                Assert.Same(font, label.font);
                Assert.Equal("Назад", localization.Translate("back"));
            }
            finally
            {
                // Restored in finally because the other tests share the running program and expect
                // English.
                localization.ChangeLanguage("en");
            }
        }

        [Fact]
        public void SavesGoToFilesNamedWithTheSheetPrefix()
        {
            var saves = GameCoreServiceContainer.SaveService;
            var folder = Path.Combine(_program.DataPath, "Saves");

            // The slot count comes from slots_count in the remote sheet, 4 here.
            Assert.Equal(4, saves.CountSaveSlots);
            saves.ChangeCurrentCacheSlot(2);
            Frames.Run(saves.SaveGame);
            // The file name joins the sheet's prefix with the slot number, so slot 2 gives
            // program_save_2.json.
            Assert.True(File.Exists(Path.Combine(folder, "program_save_2.json")));
            Assert.True(File.Exists(Path.Combine(folder, "program_save_1026.json")));
            Assert.True(Frames.Run(() => saves.HasSave(2)));
            Assert.True(saves.HasSaves());
            Assert.Equal(2, saves.GetLastSaveSlot());
            Frames.Run(() => saves.LoadGame(2));

            // A failed write is reported, and the next save goes through.
            var blocked = Directory.CreateDirectory(Path.Combine(folder, "program_save_3.json"));
            saves.ChangeCurrentCacheSlot(3);
            Assert.Throws<UnauthorizedAccessException>(() => Frames.Run(saves.SaveGame));
            blocked.Delete();
            // Once the directory is gone the same slot saves normally, so the failed attempt
            // leaves nothing blocking later saves.
            Frames.Run(saves.SaveGame);
            Assert.True(File.Exists(blocked.FullName));
            Frames.Run(() => saves.DeleteSave(3));

            Frames.Run(() => saves.DeleteSave(2));
            // Deleting slots 3 and 2 removes every file, including the second file written with
            // slot 2.
            Assert.Empty(Directory.GetFiles(folder));
            Assert.False(saves.HasSaves());
            // -1 means no save slot is left.
            Assert.Equal(-1, saves.GetLastSaveSlot());
        }

        /// <summary>
        /// Collects the active, playing audio sources under the injector's GameObject whose clip
        /// has the given name.
        /// </summary>
        public static List<AudioSource> Playing(string clip) => ServiceContext.ServiceInjector.Get<GameObject>()
            .GetComponentsInChildren<AudioSource>(false).Where(s => s.isPlaying && s.clip.name == clip).ToList();

        [Fact]
        public void AudioPlaysPooledSourcesAtTheMixerVolume()
        {
            var audio = GameCoreServiceContainer.AudioService;
            var mixer = ServiceContext.ServiceInjector.Get<AudioMixer>();
            try
            {
                audio.SetSfxVolume(0.5f);
                audio.SetMusicVolume(0f);
                Frames.Do(() => audio.Play(Clip.Thunder, 0.8f));
                // Played volume is the sfx volume times the clip volume: 0.5 × 0.8 = 0.4, compared
                // to two decimals.
                Assert.Equal(0.4f, Playing("thunder").Single().volume, 2);
                // Music volume 0 is expected to reach the mixer's MusicVolume parameter as -80.
                Assert.True(mixer.GetFloat("MusicVolume", out var music) && music == -80f);

                audio.SetMusicVolume(1f);
                audio.SetPlaylist(new[] { Clip.Tick, Clip.Car });
                Frames.Do(() =>
                {
                    audio.StartPlaylist();
                    // Starting twice in one frame must not start a second track, so only one tick
                    // source plays.
                    audio.StartPlaylist();
                });
                Assert.Single(Playing("tick"));
                // Car is the playlist's second clip and should start after tick.
                Frames.Until(() => Playing("car").Count == 1);
                audio.StopPlaylist();
                // Waits half a second before checking that neither playlist clip still plays.
                Frames.For(0.5);
                Assert.Empty(Playing("car").Concat(Playing("tick")));
            }
            finally
            {
                // Only sfx needs restoring, because music was set back to 1 inside the try.
                audio.SetSfxVolume(1f);
            }
        }

        [Fact]
        public void EscapeTogglesPauseAndTrackersSeeThePress()
        {
            var pause = GameCoreServiceContainer.PauseService;
            var pauseAction = ServiceContext.ServiceInjector.Get<InputActionAsset>().FindAction(InputActionType.Pause.GetInputActionName());
            // The tracker's subscriptions go into this collection and are removed when it is
            // disposed at the end.
            using var disposables = new CompositeDisposable();
            var tracker = new InputStateTracker(GameCoreServiceContainer.InputService, InputActionType.Pause, disposables);

            InputSystem.PressKey("escape");
            Assert.True(pause.IsPause.Value);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(tracker.Started);
            // Started reads true once for the press and false on the next read.
            Assert.False(tracker.Started);
            Assert.False(tracker.Momentary);
            // A second press turns pause off and brings the time scale back to 1.
            InputSystem.PressKey("escape");
            Assert.False(pause.IsPause.Value);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("Escape", pauseAction.GetDisplayName());
            Assert.Equal("Escape", pauseAction.GetShortDisplayName());
            Assert.False(pauseAction.HasHoldInteraction());
            Assert.Equal("input_action_pause", InputActionType.Pause.GetLocalizedKey());
        }

        [Fact]
        public void InternetCheckReachesTheServerAndJudgesItsSpeed()
        {
            var internet = CoreServiceContainer.InternetCheckService;
            var config = CoreConfigUtil.CoreConfiguration.InternetCheckConfig;
            var (url, threshold) = (config.TestUrl, config.MinSpeedThreshold);

            // The cached result of the check made at start already says available.
            Assert.True(internet.CacheAvailableValue);
            Assert.True(Frames.Run(internet.IsInternetAvailable));
            // Two bytes ("ok") in real time: far below the 25 KB/s threshold.
            Assert.InRange(Frames.Run(internet.CheckInternetSpeed), 0, config.MinSpeedThreshold);
            // With the threshold above the measured speed, the connection counts as not fast
            // enough.
            Assert.False(Frames.Run(internet.IsInternetFastEnough));
            try
            {
                // A negative threshold accepts any measured speed, even 0.
                config.MinSpeedThreshold = -1;
                Assert.True(Frames.Run(internet.IsInternetFastEnough));
                // A path the server does not serve makes the check fail, and the cached value
                // follows it.
                config.TestUrl = url + "missing";
                Assert.False(Frames.Run(internet.IsInternetAvailable));
                Assert.False(internet.CacheAvailableValue);
            }
            finally
            {
                (config.TestUrl, config.MinSpeedThreshold) = (url, threshold);
                // Rerun with the real URL so the cached value is true again for other tests.
                Frames.Run(internet.IsInternetAvailable);
            }
        }

        /// <summary>
        /// Captures whatever the action writes to Console.Error and restores the previous writer
        /// even if the action throws.
        /// </summary>
        public static string Logged(Action action)
        {
            var error = Console.Error;
            using var log = new StringWriter();
            Console.SetError(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetError(error);
            }
            return log.ToString();
        }

        [Fact]
        public void NodeGraphWalksFromBeginToEnd()
        {
            CoreConfigUtil.CoreConfiguration.NodeConfig.TryGetNodeGraph(FrameworkAssets.GraphId, out var graph);
            var end = graph.nodes.OfType<EndNode>().Single();

            // The graph's finish and stop messages are expected on the error stream captured here.
            var log = Logged(() => Frames.Run(() => CoreServiceContainer.NodeService.StartNodeGraph(FrameworkAssets.GraphId)));

            // The finish line names the graph's single EndNode by its Id.
            Assert.Contains($"Graph finished at EndNode ({end.Id})", log);
            Assert.Contains($"Graph {FrameworkAssets.GraphId} stopped.", log);
            Assert.True(graph.nodes.OfType<BeginNode>().Single().IsValid());
            Assert.True(end.IsValid());
        }

        [Fact]
        public void StatsFollowTheirDependencies()
        {
            var level = new Stat<int>("level", 1, 10, 1);
            // Damage is computed as level × 5 and declares level as its dependency. Setting level
            // to 3 therefore makes damage 15.
            var damage = new Stat<int>("damage", 0, _ => level.CurrentValue * 5, new IStatDependency[] { new Dependency<int>(level, v => v) });
            var health = new GameIntStat("health", 50, 0, 100);
            var changes = 0;
            // Counts change events on health only.
            health.OnValueChanged += _ => changes++;

            level.SetCurrentValue(3);
            // Health goes from 50 to 65 with this single Add, so exactly one change event fires.
            health.Add(damage.CurrentValue);

            Assert.Equal(15, damage.CurrentValue);
            Assert.Equal(65, health.CurrentValue);
            Assert.Equal(1, changes);
        }

        [Fact]
        public void ViewsAreShownHiddenAndAddedThroughTheUIService()
        {
            var ui = CoreServiceContainer.UIService;
            var menu = ui.GetView<MenuPanel>();
            // The menu panel is already active under the root canvas after boot.
            Assert.True(menu.gameObject.activeInHierarchy);
            Assert.Same(ui.RootCanvas.transform, menu.transform.parent);

            Frames.Run(ui.HideView<MenuPanel>);
            Assert.False(menu.gameObject.activeSelf);
            Frames.Run(ui.ShowView<MenuPanel>);
            Assert.True(menu.gameObject.activeSelf);

            var extra = new GameObject("Extra").AddComponent<AnimatedButtonView>();
            ui.AddView(extra);
            Assert.True(ui.HasView<AnimatedButtonView>());
            // Once a view is added, CreateView returns that instance instead of instantiating a
            // prefab.
            Assert.Same(extra, ui.CreateView<AnimatedButtonView>());
            ui.DeleteView<AnimatedButtonView>();
            // GetView returns null after deletion.
            Assert.Null(ui.GetView<AnimatedButtonView>());

            // A hide during a show cancels the show, which is then no longer animating.
            var slow = new GameObject("Slow").AddComponent<SlowView>();
            // Not awaited, so Hide runs while the 5000 ms show animation is still pending.
            Frames.Do(() => slow.Show().Forget());
            Frames.Run(slow.Hide);
            // The show should stop animating well before its delay would have run out.
            Frames.Until(() => !slow.IsAnimatingShow, 2);
            Assert.False(slow.gameObject.activeSelf);
        }

        public class SlowView : View
        {
            /// <summary>
            /// Long enough that Hide always lands in the middle of the show.
            /// </summary>
            protected override UniTask AnimateShow() => UniTask.Delay(5000);
        }

        [Fact]
        public void AssetsCameraCursorLogStatesAndSerializer()
        {
            var texture = Frames.Run(CoreServiceContainer.ResourceService.LoadResourceByTypeAsync<Texture2D>);
            Assert.Equal("addressable", texture.name);
            CoreServiceContainer.ResourceService.ReleaseResource(typeof(Texture2D).FullName);
            Assert.True(GameCoreServiceContainer.AtlasSpriteService.TryGetSprite("gem", AtlasType.Items, out var gem));
            Assert.Equal("items", gem.texture.name);
            // The same sprite name is not found in a different atlas type.
            Assert.False(GameCoreServiceContainer.AtlasSpriteService.TryGetSprite("gem", AtlasType.Other, out _));

            var cameras = GameCoreServiceContainer.CameraService;
            var main = cameras.MainCamera;
            var other = new GameObject("Other Camera").AddComponent<Camera>();
            cameras.ChangeMainCamera(other);
            // Changing the main camera also sets the root canvas's world camera.
            Assert.Same(other, CoreServiceContainer.UIService.RootCanvas.worldCamera);
            // Put back for the other tests.
            cameras.ChangeMainCamera(main);

            CursorUtil.DisableCursor();
            Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
            CursorUtil.EnableCursor();
            Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));

            // The warning is expected to reach the on-screen log, wrapped in a color tag.
            CustomDebug.Warning("low battery", true);
            // Exactly one active LogManager must exist for Single to pass.
            var screenLog = UnityEngine.Object.FindObjectsByType<LogManager>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).Single();
            Assert.EndsWith("<color=#FFEB04FF>low battery</color>", screenLog.GetComponent<TextMeshProUGUI>().text);

            // After boot the game state machine sits in the menu state.
            Assert.IsType<MenuState>(CoreServiceContainer.GameStateService.CurrentState);
            Assert.Equal(VariantConfig.Main, ServiceContext.ServiceInjector.Get<ABTestService>().VariantConfig);
            var serializer = ServiceContext.ServiceInjector.Get<ISerializer>();
            // A round trip through the registered serializer keeps both the slot index and the
            // days.
            var slot = serializer.Deserialize<SaveSlot>(serializer.Serialize(new SaveSlot(3) { SaveGameDays = 7 }));
            Assert.Equal((3, 7), (slot.SlotIndex, slot.SaveGameDays));
        }
    }
}
