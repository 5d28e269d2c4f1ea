// Tests of the room server stand-in through the app's own AppService, SignalRClient and RemoteConfigurationService.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Core.Configs;
using Core.Services;
using Cysharp.Threading.Tasks;
using Game.Configs;
using Game.Services;
using GameCore.Services;
using Microsoft.AspNetCore.Builder;
using RoomServer;
using UniRx;
using UnityEngine;
using Xunit;

namespace Tests.RoomServer
{
    /// <summary>
    /// Port 0 makes the OS pick a free loopback port. The listener is stopped before the server
    /// binds to that port.
    /// </summary>
    public class RoomServerFixture : IAsyncLifetime
    {
        private WebApplication _app;

        public string Url { get; private set; }

        public async Task InitializeAsync()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // No --sheets: the default finds src/Sheets above the test's folder.
            _app = RoomServerApp.Build(new[] { "--urls", Url });
            await _app.StartAsync();
        }

        public async Task DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
        }
    }

    /// <summary>
    /// One server is shared by all tests in the class; each test's connected AppService instances
    /// are torn down in DisposeAsync.
    /// </summary>
    public class RoomServerTests : IClassFixture<RoomServerFixture>, IAsyncLifetime
    {
        /// <summary>
        /// Every awaited hub call and wait is limited to this timeout, so a missing reply fails the
        /// test instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
        private readonly RoomServerFixture _server;
        private readonly List<AppService> _apps = new();

        public RoomServerTests(RoomServerFixture server)
        {
            _server = server;
            // xUnit builds a new instance per test, so each test gets its own GameConfiguration
            // pointing at this server's /RoomHub.
            GameConfigUtil.GameConfiguration = ScriptableObject.CreateInstance<GameConfiguration>();
            GameConfigUtil.GameConfiguration.RoomHubUrl = server.Url + "/RoomHub";
        }

        public Task InitializeAsync() => Task.CompletedTask;

        public async Task DisposeAsync()
        {
            foreach (var app in _apps)
            {
                // Each AppService from Connect is deinitialized so its connection closes before
                // the next test.
                await Bounded(app.DeinitializeAsync());
            }
        }

        [Fact]
        public async Task RoomsAreCreatedListedJoinedAndLeft()
        {
            var therapist = await Connect();
            var client = await Connect();

            Assert.True(await Bounded(therapist.TryCreateRoom(101)));
            // A second room with an id that is in use is refused, and the error names that id.
            Assert.False(await Bounded(client.TryCreateRoom(101)));
            Assert.Contains("101", client.Error.Value);
            Assert.Contains(101, await Bounded(client.GetAvailableRoomsAsync()));

            // Counters left on screen from an earlier room give way to this room's own.
            client.PassesCount.Value = 6;
            client.ElapsedTime.Value = 3;
            Assert.True(await Bounded(client.TryJoinRoom(101)));
            Assert.Equal(101, client.RoomId);
            // User counts and reset counters reach each side as server messages, so the test polls
            // instead of asserting at once.
            await Until(() => therapist.UserCount.Value == 2 && client.UserCount.Value == 2 && client.PassesCount.Value == 0 && client.ElapsedTime.Value == 0);

            await Bounded(therapist.UpdateColor(3));
            await Bounded(therapist.UpdateVolume(0.25f));
            await Until(() => client.CurrentColor.Value == 3 && client.CurrentVolume.Value == 0.25f);

            Assert.True(await Bounded(client.TryExitRoom(101)));
            await Until(() => therapist.UserCount.Value == 1);
            Assert.True(await Bounded(therapist.TryExitRoom(101)));
            Assert.DoesNotContain(101, await Bounded(client.GetAvailableRoomsAsync()));
        }

        [Fact]
        public async Task PasswordRoomRefusesUnknownMissingAndWrongPasswords()
        {
            var therapist = await Connect();
            var client = await Connect();
            Assert.True(await Bounded(therapist.TryCreateRoom(102, "secret")));
            // A room created with an empty password counts as having none, so HasPassword is false
            // and the room can be joined without one.
            Assert.True(await Bounded(therapist.TryCreateRoom(103, "")));

            Assert.True(await Bounded(client.HasPassword(102)));
            Assert.False(await Bounded(client.HasPassword(103)));
            Assert.False(await Bounded(client.TryJoinRoom(999)));
            await Until(() => client.Error.Value == "Комната 999 не найдена");
            Assert.False(await Bounded(client.TryJoinRoom(102, "wrong")));
            await Until(() => client.Error.Value == "Неверный пароль");
            Assert.False(await Bounded(client.TryJoinRoom(102)));
            // The failed joins leave the client outside any room, with RoomId 0.
            Assert.Equal(0, client.RoomId);

            Assert.True(await Bounded(client.TryJoinRoom(102, "secret")));
            Assert.True(await Bounded(client.TryJoinRoom(103)));
        }

        [Fact]
        public async Task StartedRoomSendsSyncBouncesPassesTimerAndEnd()
        {
            var therapist = await Connect();
            var client = await Connect();
            Assert.True(await Bounded(therapist.TryCreateRoom(104)));
            Assert.True(await Bounded(client.TryJoinRoom(104)));
            var syncs = 0;
            var bounces = 0;
            var outside = false;
            // RunContinuationsAsynchronously keeps the awaiting test code from running inline on
            // the thread that delivers OnEndTime.
            var ended = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            client.OnSyncState.Subscribe(position =>
            {
                // Server callbacks arrive off the test's thread, hence the interlocked counters.
                Interlocked.Increment(ref syncs);
                outside |= position < 0 || position > 1;
            });
            client.OnBounce.Subscribe(_ => Interlocked.Increment(ref bounces));
            client.OnEndTime.Subscribe(_ => ended.TrySetResult(true));

            var clock = Stopwatch.StartNew();
            await Bounded(therapist.SetTargetDuration(1));
            // A 1 s duration at speed 5 is expected to give 3 to 6 bounces, each counted as a
            // pass, and positions within 0..1.
            await Bounded(therapist.StartMoving(5f));
            await ended.Task.WaitAsync(Timeout);

            Assert.InRange(clock.Elapsed.TotalSeconds, 0.9, 3);
            // Ticks may come late under load; the server moves by real time, so only their arrival counts.
            Assert.True(syncs >= 3, syncs + " syncs");
            Assert.False(outside);
            Assert.InRange(bounces, 3, 6);
            Assert.Equal(bounces, client.PassesCount.Value);
            Assert.Equal(1.0, client.ElapsedTime.Value, 3);
            var syncsAtEnd = syncs;
            await Task.Delay(300);
            // 300 ms after the end, no more syncs arrive, so the server stops ticking the room
            // when the time ends.
            Assert.Equal(syncsAtEnd, syncs);

            await Bounded(therapist.ResetCounters());
            await Until(() => client.PassesCount.Value == 0 && client.ElapsedTime.Value == 0);
        }

        [Fact]
        public async Task RemoteConfigurationReadsTheServedSheets()
        {
            var core = ScriptableObject.CreateInstance<CoreConfiguration>();
            core.RemoteConfig = ScriptableObject.CreateInstance<RemoteConfig>();
            // {0} takes a table's Id and {1} a sheet's Id; both are filled in for each sheet
            // requested from the local server.
            core.RemoteConfig.UrlPattern = _server.Url + "/d/{0}/export?format=csv&gid={1}";
            core.RemoteConfig.GeneralGameTable = new Table { Id = "game_config", Name = RemoteConfig.GeneralGameTableName, Sheets = { new Sheet { Title = RemoteConfig.GeneralSheetName, Id = 0 } } };
            core.RemoteConfig.Tables.Add(new Table
            {
                Id = "localization",
                Name = "Localization",
                Sheets = { new Sheet { Title = "main", Id = 0 }, new Sheet { Title = "available_translate_language", Id = 1 }, new Sheet { Title = "missing", Id = 7 } }
            });
            var remote = new RemoteConfigurationService(core);
            await Bounded(remote.InitializeAsync());

            Assert.Equal(4, remote.GetConfigRemoteDto<int>("slots_count"));
            // The sheet with Id 7 is expected to be absent after InitializeAsync instead of making
            // initialization fail.
            Assert.False(remote.TryGetSheetInTable("Localization", "missing", out _));
            Assert.True(remote.TryGetSheetInTable("Localization", "available_translate_language", out var languages));
            Assert.Equal("true", languages.ParsedData["en"]["value"]);
            Assert.True(remote.TryGetSheetInTable("Localization", "main", out var main));
            foreach (var clip in Enum.GetValues<Clip>())
            {
                // Rows are keyed by the lowercase Clip name; every clip needs both Russian and
                // English text.
                var row = main.ParsedData[clip.ToString().ToLower()];
                Assert.False(string.IsNullOrEmpty(row["ru"]) || string.IsNullOrEmpty(row["en"]), clip.ToString());
            }

            var labels = remote.GetFilledConfig<LabelDto>("Localization", "main");
            // GetFilledConfig yields one LabelDto per row, with the row key as Id.
            Assert.Equal(main.ParsedData.Count, labels.Count);
            var bike = labels.Single(label => label.Id == "bike");
            Assert.Equal(("Велосипед", "Bike"), (bike.Ru, bike.En));
        }

        public class LabelDto : RemoteConfigDto
        {
            [ConfigField("ru")]
            public string Ru { get; set; }

            [ConfigField("en")]
            public string En { get; set; }
        }

        private async Task<AppService> Connect()
        {
            var core = ScriptableObject.CreateInstance<CoreConfiguration>();
            core.InternetCheckConfig = ScriptableObject.CreateInstance<InternetCheckConfig>();
            // The internet check targets the local server's root, so it only needs that server to
            // be reachable.
            core.InternetCheckConfig.TestUrl = _server.Url + "/";
            var app = new AppService(new InternetCheckService(core));
            _apps.Add(app);
            await Bounded(app.InitializeAsync());
            Assert.Null(app.Error.Value);
            return app;
        }

        /// <summary>
        /// A UniTask is turned into a Task so Task.WaitAsync can apply the timeout.
        /// </summary>
        private static async Task Bounded(UniTask task) => await ToTask(task).WaitAsync(Timeout);

        private static async Task<T> Bounded<T>(UniTask<T> task) => await ToTask(task).WaitAsync(Timeout);

        private static async Task ToTask(UniTask task) => await task;

        private static async Task<T> ToTask<T>(UniTask<T> task) => await task;

        /// <summary>
        /// Polls every 20 ms until the condition holds, failing once the shared timeout has passed.
        /// </summary>
        private static async Task Until(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed < Timeout, "timed out waiting for the server's messages");
                await Task.Delay(20);
            }
        }
    }
}
