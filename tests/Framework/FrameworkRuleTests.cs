// The rules, branches and error paths the framework's features rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Core.Configs;
using Core.LoopSystem;
using Core.Services;
using Core.StatsSystem;
using Cysharp.Threading.Tasks;
using Example;
using GameCore.Configs;
using GameCore.LoopSystem;
using GameCore.Services;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using static Tests.Framework.FrameworkFeatureTests;

namespace Tests.Framework
{
    /// <summary>
    /// Sharing the Framework collection puts these tests on the one FrameworkFixture, with its
    /// booted scene, room server and temporary data path. xUnit runs the tests of one collection
    /// one after another, so each test may change the shared services and scene state.
    /// </summary>
    [Collection(FrameworkCollection.Name)]
    public class FrameworkRuleTests
    {
        /// <summary>
        /// The properties need four kinds of conversion: float, Vector2, enum and int. Id comes
        /// from RemoteConfigDto and takes the second argument to ParseConfig, as the first
        /// assertion shows.
        /// </summary>
        public class ItemDto : RemoteConfigDto
        {
            [ConfigField("price")] public float Price { get; set; }
            [ConfigField("size")] public Vector2 Size { get; set; }
            [ConfigField("atlas")] public AtlasType Atlas { get; set; }
            [ConfigField("count")] public int Count { get; set; }
        }

        [Fact]
        public void ConfigParsingReadsCommaFloatsVectorsAndEnumsAndKeepsDefaultsForMissingOrBadValues()
        {
            // The values show the format the parser is expected to accept: a comma as the decimal
            // mark, so "2,5" becomes 2.5, and a vector as two parenthesised components split by a
            // semicolon, so "(1,5;-2)" becomes (1.5, -2). "count" is absent, so Count stays 0.
            var item = ConfigParserUtil.ParseConfig<ItemDto>(new() { ["price"] = "2,5", ["size"] = "(1,5;-2)", ["atlas"] = "Other" }, "sword");

            Assert.Equal(("sword", 2.5f, new Vector2(1.5f, -2f), AtlasType.Other, 0), (item.Id, item.Price, item.Size, item.Atlas, item.Count));

            // Three values are bad: "cheap" is no number, "(3)" has one component, and "other"
            // differs in case from Other. Each is expected to leave its property at the default:
            // 0, a zero vector and Items. The valid "7" still parses, so one bad field does not
            // stop the rest.
            var bad = ConfigParserUtil.ParseConfig<ItemDto>(new() { ["price"] = "cheap", ["size"] = "(3)", ["atlas"] = "other", ["count"] = "7" }, "bad");
            Assert.Equal((0f, default(Vector2), AtlasType.Items, 7), (bad.Price, bad.Size, bad.Atlas, bad.Count));
        }

        [Fact]
        public void TranslationFallsBackToTheDefaultLanguageThenToTheKeyAndFormatsArguments()
        {
            // This is the live service booted by the fixture, whose boot ran under an en-US UI
            // culture.
            var localization = GameCoreServiceContainer.LocalizationService;
            CoreServiceContainer.RemoteConfigurationService.TryGetSheetInTable("Localization", "main", out var sheet);
            // Writing into the loaded sheet's parsed rows adds the key "greet" with Russian text
            // and an empty English entry. Translating it with English current must then use the
            // Russian text.
            sheet.ParsedData["greet"] = new Dictionary<string, string> { ["ru"] = "Привет, {0}!", ["en"] = "" };
            var heard = new List<string>();
            using var disposables = new CompositeDisposable();

            Assert.Equal("Привет, Ann!", localization.Translate("greet", LocalizationTable.Main, "Ann"));
            // With no arguments the {0} placeholder is returned untouched, so formatting only
            // happens when arguments are passed.
            Assert.Equal("Привет, {0}!", localization.Translate("greet"));
            Assert.Equal("[nothing]", localization.Translate("nothing", LocalizationTable.Main, "Ann"));
            // This service's RemoteConfigurationService is never initialized, so it holds no
            // sheets and the key comes back in brackets.
            var unloaded = new LocalizationService(GameCoreConfigUtil.GameCoreConfiguration, new RemoteConfigurationService(CoreConfigUtil.CoreConfiguration));
            // Frames.Run starts InitializeAsync inside a frame and steps frames until the returned
            // task completes.
            Frames.Run(unloaded.InitializeAsync);
            Assert.Equal("[menu_exit]", unloaded.Translate("menu_exit"));
            // heard.Add is expected to run once at once with the current English text, and again
            // only when the language really changes. "xx" adds nothing and neither does
            // re-selecting en; "ru" then "en" each add one entry, which gives three in all. The
            // subscription ends with disposables at the end of the method.
            localization.TranslateByKey("cotton", heard.Add, disposables);
            localization.ChangeLanguage("xx");
            localization.ChangeLanguage(new Language { LanguageCode = LanguageCode.en });
            localization.ChangeLanguage("ru");
            localization.ChangeLanguage("en");
            Assert.Equal(new[] { "Clap", "Хлопок", "Clap" }, heard);
        }

        [Fact]
        public void SaveSlotsKeepDataAndDetailsUnderPrefixedKeysAndTheNewestSlotIsCurrent()
        {
            var storage = new PlayerPrefsSaveDataStorage();
            var remote = CoreServiceContainer.RemoteConfigurationService;
            var first = new SaveService(storage, new JsonSerializer(), remote);
            Frames.Run(first.InitializeAsync);
            // The 20 ms sleep between the two saves gives slot 1 a later save time than slot 3, so
            // slot 1 must be reported as the last save.
            first.ChangeCurrentCacheSlot(3);
            Frames.Run(first.SaveGame);
            Thread.Sleep(20);
            first.ChangeCurrentCacheSlot(1);
            Frames.Run(first.SaveGame);

            // Slot 1 has two keys: its data under program_save_1 and a second key,
            // program_save_1025, which the test name ties to the slot's details.
            Assert.True(PlayerPrefs.HasKey("program_save_1") && PlayerPrefs.HasKey("program_save_1025") && PlayerPrefs.HasKey("program_save_3"));
            // A second service over the same storage has to read the slots back from PlayerPrefs,
            // so these checks test what was stored, not what the first service held in memory.
            var second = new SaveService(storage, new JsonSerializer(), remote);
            Frames.Run(second.InitializeAsync);
            Assert.Equal(1, second.GetLastSaveSlot());
            Assert.Equal(3, second.GetSaveInSlot(3).SlotIndex);
            Assert.True(second.GetSaveInSlot(3).HasSave);
            // Slot 0 was never saved; it is expected to report no save rather than fail.
            Assert.False(second.GetSaveInSlot(0).HasSave);

            Frames.Run(() => second.DeleteSave(1));
            Assert.False(PlayerPrefs.HasKey("program_save_1") || PlayerPrefs.HasKey("program_save_1025"));
            // Once slot 1 and both its keys are deleted, the newest remaining save is slot 3,
            // which becomes the last save slot.
            Assert.Equal(3, second.GetLastSaveSlot());
            // An empty string must round-trip through the storage unchanged.
            Frames.Run(() => storage.SaveData(5, ""));
            Assert.Equal("", Frames.Run(() => storage.LoadData(5)));
            // Deleting slot 3 leaves no saved slot in PlayerPrefs.
            Frames.Run(() => second.DeleteSave(3));
        }

        [Fact]
        public void PooledAudioReusesDespawnedSourcesAndStopsByType()
        {
            var audio = GameCoreServiceContainer.AudioService;
            Frames.Do(() => audio.Play(Clip.Click));
            // This is the one source playing the click one-shot; the next step waits until the
            // pool deactivates it when the clip ends.
            var click = Playing("click").Single();
            Frames.Until(() => !click.gameObject.activeSelf);
            Frames.Do(() => audio.Play(Clip.Bike));
            // Assert.Same shows that the bike sound took the despawned click source instead of
            // creating a new one.
            Assert.Same(click, Playing("bike").SingleOrDefault());
            audio.StopAllOfType(Clip.Click);
            audio.StopLast(Clip.Click);
            // Stopping by Click leaves the reused source playing, because it now plays Bike.
            Assert.True(click.isPlaying);

            // Looping sounds do not end on their own, so two Kiss plays hold two separate sources
            // at once.
            audio.Play(Clip.Kiss, loop: true);
            var first = Playing("kiss").Single();
            audio.Play(Clip.Kiss, loop: true);
            var last = Playing("kiss").Single(k => k != first);
            audio.StopLast(Clip.Kiss);
            // StopLast despawns only the newer Kiss source; the older one keeps playing until
            // StopAllOfType stops and deactivates it.
            Assert.Equal((true, false), (first.isPlaying, last.gameObject.activeSelf));
            audio.StopAllOfType(Clip.Kiss);
            Assert.False(first.isPlaying || first.gameObject.activeSelf);

            // A one-shot stopped early: its source, reused for another sound, keeps playing when the first one's time is up.
            Frames.Do(() => audio.Play(Clip.Tick));
            var early = Playing("tick").Single();
            audio.StopLast(Clip.Tick);
            Frames.For(0.2);
            // The tick was stopped at once and its source freed, so after 0.2 s the car sound is
            // expected on that same source.
            Frames.Do(() => audio.Play(Clip.Car));
            // This wait brings the time since the tick started to 0.37 s, past the point where the
            // tick's own end would otherwise cut in.
            Frames.For(0.17);
            Assert.Same(early, Playing("car").SingleOrDefault());
        }

        [Fact]
        public void PauseTogglesOnlyOnPerformedAndAReinitializedServiceTogglesOnce()
        {
            var pause = ServiceContext.ServiceInjector.Get<PauseService>();
            // Started and Canceled phases must leave the pause state alone; only Performed toggles
            // it.
            pause.NotifyChangePause(InputActionPhase.Started);
            pause.NotifyChangePause(InputActionPhase.Canceled);
            Assert.False(pause.IsPause.Value);

            // After deinitialization an escape press no longer reaches the service.
            Frames.Run(pause.DeinitializeAsync);
            InputSystem.PressKey("escape");
            Assert.False(pause.IsPause.Value);
            Frames.Run(pause.InitializeAsync);
            InputSystem.PressKey("escape");
            Assert.True(pause.IsPause.Value);
            InputSystem.PressKey("escape");
            // Each press toggles exactly once after reinitialization. The second press unpauses
            // and restores Time.timeScale to 1.
            Assert.Equal((false, 1f), (pause.IsPause.Value, Time.timeScale));
        }

        [Fact]
        public void GraphsRunAgainAfterFinishingAndUnknownOrUnconnectedOnesAreReported()
        {
            var nodes = CoreServiceContainer.NodeService;
            // The lone graph holds only a BeginNode joined to nothing; AddNode returns that node,
            // and its graph is registered under "lone".
            var lone = ScriptableObject.CreateInstance<BaseNodeGraph>().AddNode<BeginNode>();
            var config = CoreConfigUtil.CoreConfiguration.NodeConfig;
            config.TryGetNodeGraph(FrameworkAssets.GraphId, out var intro);
            Scenes.With(config, "_nodeGraphPairings", new[] { new NodeGraphPairing { NodeGraph = intro, NodeGraphId = FrameworkAssets.GraphId },
                new NodeGraphPairing { NodeGraph = (BaseNodeGraph)lone.graph, NodeGraphId = "lone" } });

            var log = Logged(() =>
            {
                Frames.Run(() => nodes.StartNodeGraph(FrameworkAssets.GraphId));
                // Running the intro graph a second time after it finished must complete again,
                // which gives two "Graph finished at EndNode" lines.
                Frames.Run(() => nodes.StartNodeGraph(FrameworkAssets.GraphId));
                Frames.Run(() => nodes.StartNodeGraph("missing"));
                // Both runs have already finished, so force-stopping the intro graph is expected
                // to log its id as not found.
                nodes.ForceStopNodeGraph(FrameworkAssets.GraphId);
                // A run that throws is still stopped, so the graph can be started again.
                Assert.ThrowsAny<NullReferenceException>(() => Frames.Run(() => nodes.StartNodeGraph("lone")));
                Assert.ThrowsAny<NullReferenceException>(() => Frames.Run(() => nodes.StartNodeGraph("lone")));
            });

            Assert.Equal(2, log.Split("Graph finished at EndNode").Length - 1);
            Assert.Contains("Node graph with ID missing not found.", log);
            Assert.Contains($"Node graph with ID {FrameworkAssets.GraphId} not found.", log);
            // The BeginNode with no connections is expected to report itself invalid.
            Assert.False(lone.IsValid());
        }

        [Fact]
        public void StatsClampToTheirLimitsAndTakeOnlyWhatTheyHave()
        {
            // Starts at 50, limited to 0 through 100.
            var health = new GameIntStat("health", 50, 0, 100);
            // 50 + 80 = 130 is clamped to the maximum of 100.
            health.Add(80);
            Assert.True(health.IsMaxValue);
            // Taking 130 from 100 fails and leaves the value unchanged, with a shortfall of 130 −
            // 100 = 30.
            Assert.False(health.TryTakeAndReturnRemainder(130, out var shortfall));
            Assert.Equal((100, 30), (health.CurrentValue, shortfall));
            // An oversized Take does not fail but clamps to the minimum of 0.
            health.Take(500);
            Assert.True(health.IsMinValue);
            // Adding 60 to 0 fits, leaving room of 100 − 60 = 40; the later +50 exceeds that room,
            // fails and keeps 60.
            Assert.True(health.TryAddReturnRemainder(60, out var room));
            Assert.Equal((60, 40), (health.CurrentValue, room));
            Assert.False(health.TryAddReturnRemainder(50, out _));
            Assert.Equal(60, health.CurrentValue);

            var speed = new GameFloatStat("speed", 1f, 0.5f, 2f);
            speed.Add(5f);
            Assert.Equal(2f, speed.CurrentValue);
            // 2.5 is more than the current 2 and fails. 2 − 1.9 = 0.1 is below the minimum, so the
            // value clamps to 0.5.
            Assert.False(speed.TryTake(2.5f));
            Assert.True(speed.TryTake(1.9f));
            Assert.Equal(0.5f, speed.CurrentValue);

            var muted = new GameBoolStat("muted", false);
            GameBoolStat changed = null;
            muted.OnValueChanged += stat => changed = stat;
            // Toggle raises OnValueChanged with the stat itself, and moving off the initial false
            // clears IsDefault.
            muted.Toggle();
            Assert.True(muted.CurrentValue);
            Assert.Same(muted, changed);
            Assert.False(muted.IsDefault);
        }

        [Fact]
        public void ModifiersCountOnlyWhileActiveAndTimedOnesExpire()
        {
            var group = new ModifierGroup<int>();
            var sword = new Modifier<int>("sword", 5);
            // The false argument creates the shield inactive, so it is left out of totals until
            // activated; boost lasts 0.2 s.
            var shield = new Modifier<int>("shield", 3, false);
            var boost = new TimedModifier<int>("boost", 10, 0.2f);
            var raised = new List<string>();
            foreach (var modifier in new[] { sword, shield, boost })
            {
                group.AddModifier(modifier);
                // Handlers are attached after AddModifier, so only later changes are recorded.
                modifier.OnChanged += m => raised.Add(((Modifier<int>)m).ModifierId);
            }

            // 10 + 5 (sword) + 10 (boost) = 25, without the inactive shield.
            Assert.Equal(25, group.CalculateFinalValue(10, (a, b) => a + b));
            shield.Value = 4;
            shield.IsActive = true;
            sword.Value = 6;
            boost.Update();
            // The shield's two changes yield one event in the expected list, and the early boost
            // update raises nothing. The total is 10 + 6 + 4 + 10 = 30.
            Assert.Equal(30, group.CalculateFinalValue(10, (a, b) => a + b));
            Thread.Sleep(250);
            boost.Update();
            // After 250 ms the boost has expired; it is expected to raise one event, not one per
            // update.
            boost.Update();
            group.RemoveModifier("sword");
            Assert.Equal(new[] { "shield", "sword", "boost" }, raised);
            // Sword is removed and boost has expired, so 10 + 4 (shield) = 14.
            Assert.Equal(14, group.CalculateFinalValue(10, (a, b) => a + b));
        }

        /// <summary>
        /// This subclass only exposes View's dynamic-view creation and deletion so the test can
        /// call them.
        /// </summary>
        public class Shelf : View
        {
            public AnimatedButtonView Add(AnimatedButtonView prefab) => CreateDynamicView<AnimatedButtonView, EmptyViewArgs>(new EmptyViewArgs(), prefab, transform);

            public void Clear() => DeleteAllDynamicViews();
        }

        [Fact]
        public void DynamicViewsReuseDespawnedCopiesAndButtonsCallTheirListeners()
        {
            var prefab = new GameObject("Button");
            prefab.SetActive(false);
            var shelf = new GameObject("Shelf").AddComponent<Shelf>();
            var first = shelf.Add(prefab.AddComponent<AnimatedButtonView>());
            var second = shelf.Add(prefab.GetComponent<AnimatedButtonView>());
            // Clear is expected to deactivate the copies rather than destroy them, which lets the
            // next Add reuse one.
            shelf.Clear();
            Assert.False(first.gameObject.activeSelf || second.gameObject.activeSelf);
            var button = shelf.Add(prefab.GetComponent<AnimatedButtonView>());
            Assert.Contains(button, new[] { first, second });
            Assert.True(button.gameObject.activeSelf);
            Assert.NotNull(button.Args);

            var calls = new List<string>();
            button.AddOnDownClickListener(() => calls.Add("down"));
            button.AddOnUpClickListener(() => calls.Add("up"));
            button.AddOnClickListener(() => calls.Add("click"));
            button.AddOnClickListener(() => calls.Add("click2"));
            button.OnPointerDown(null);
            Frames.For(0.3);
            // After 0.3 s of being held, the button is expected to be scaled to 0.95, within three
            // decimal places.
            Assert.Equal(0.95f, button.RectTransform.localScale.x, 3);
            button.OnPointerUp(null);
            button.OnPointerClick(null);
            button.Disabled = true;
            button.OnPointerDown(null);
            button.OnPointerClick(null);
            // Only "click2" appears, so the later AddOnClickListener is the one that fires. The
            // presses after Disabled is set add nothing.
            Assert.Equal(new[] { "down", "up", "click2" }, calls);
        }

        [Fact]
        public void ShowHideAdaptersFinishWhenTheClipEnds()
        {
            // The scene is expected to hold exactly one active Animation, with the Animator on the
            // same object.
            var animation = UnityEngine.Object.FindObjectsByType<Animation>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).Single();
            var animator = animation.GetComponent<Animator>();
            var clips = new AnimationShowHideAdapter(animation, "show", "hide");
            var states = new AnimatorShowHideAdapter(animator, "show", "hide");
            var scene = new AnimatorSceneViewAdapter(animator, "show", "hide");

            foreach (var play in new Func<UniTask>[] { clips.PlayShowAnimation, clips.PlayHideAnimation, states.PlayShowAnimation, states.PlayHideAnimation, scene.PlayShowAnimation, scene.PlayHideAnimation })
            {
                var start = Time.time;
                Frames.Run(play);
                // Each play must end with its clip, 0.25 s to 1 s of game time after it starts.
                Assert.InRange(Time.time - start, 0.25f, 1f);
            }

            var missing = new AnimationShowHideAdapter(animation, "fly", "land");
            var missingStart = Time.time;
            Frames.Run(missing.PlayShowAnimation);
            // Clip names the Animation doesn't have must finish almost at once instead of waiting.
            Assert.True(Time.time - missingStart < 0.25f);

            // Deactivated while playing: the awaited animation ends at once.
            foreach (var play in new Func<UniTask>[] { clips.PlayShowAnimation, states.PlayShowAnimation, scene.PlayShowAnimation })
            {
                try
                {
                    Frames.Run(async () =>
                    {
                        // The play starts first and one frame passes, so the object is deactivated
                        // while the animation is really running.
                        var playing = play();
                        await UniTask.Yield();
                        animation.gameObject.SetActive(false);
                        await playing;
                    });
                }
                finally
                {
                    // The object is reactivated even when the run fails, so later tests still find
                    // the Animation.
                    animation.gameObject.SetActive(true);
                }
            }
        }

        public class Ticks : IServiceUpdatable
        {
            public int Count;

            public void Update() => Count++;
        }

        [Fact]
        public void UpdatablesAreTickedOnceAFrameWhateverTheNumberOfContexts()
        {
            var ticks = new Ticks();
            var owner = new object();
            // Two ServiceContexts are present; one Step must still tick the registered updatable
            // only once.
            Assert.Equal(2, UnityEngine.Object.FindObjectsByType<ServiceContext>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).Length);
            ServiceContext.ServiceInjector.RegisterCustomDependency(ticks, owner);
            try
            {
                Player.Step();
                Assert.Equal(1, ticks.Count);
            }
            finally
            {
                // Unregistering in finally keeps this counter out of frames stepped by later
                // tests.
                ServiceContext.ServiceInjector.UnRegisterCustomDependency(ticks, owner);
            }
        }
    }
}
