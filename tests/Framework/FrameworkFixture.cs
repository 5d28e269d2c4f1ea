// Test fixture and helpers: the room server stand-in and the example's boot scene running in-process, stepped frame by frame.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Example;
using Game.LoopSystem;
using Tests.RoomServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Framework
{
    [CollectionDefinition(Name)]
    public class FrameworkCollection : ICollectionFixture<FrameworkFixture>
    {
        public const string Name = "Framework";
    }

    public sealed class FrameworkFixture : IDisposable
    {
        private readonly RoomServerFixture _server = new();

        public string DataPath { get; } = Directory.CreateTempSubdirectory("framework").FullName;

        public FrameworkFixture()
        {
            _server.InitializeAsync().GetAwaiter().GetResult();
            Application.persistentDataPath = DataPath;
            Player.Reset();
            Scenes.Register(_server.Url);
            SceneManager.LoadSceneAsync(Scenes.Boot);
            Frames.OnEnglishDevice(() => Frames.Until(() => Context<Bootstrap>()?.IsInitialized == true && Context<GameContext>()?.IsInitialized == true, 30));
        }

        private static T Context<T>() where T : UnityEngine.Object =>
            UnityEngine.Object.FindObjectsByType<T>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).FirstOrDefault();

        public void Dispose()
        {
            Player.Reset();
            _server.DisposeAsync().GetAwaiter().GetResult();
        }
    }

    public static class Frames
    {
        // Steps frames (with short sleeps, so real-time waits pass too) until done, failing after the given seconds.
        public static void Until(Func<bool> done, double seconds = 10)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < deadline, "timed out waiting for frames");
                Player.Step();
                Thread.Sleep(5);
            }
        }

        public static void For(double seconds)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            Until(() => DateTime.UtcNow >= end);
        }

        // Starts the call inside a frame (on the main thread, as a game would) and steps until it completes.
        public static T Run<T>(Func<UniTask<T>> call)
        {
            UniTask<T>.Awaiter? awaiter = null;
            Player.Post(() => awaiter = call().GetAwaiter());
            Until(() => awaiter?.IsCompleted == true);
            return awaiter.Value.GetResult();
        }

        public static void Run(Func<UniTask> call) => Run(async () =>
        {
            await call();
            return true;
        });

        public static void Do(Action action) => Run(async () => action());

        // English as the device language (Application.systemLanguage reads the UI culture); the sheets mark it available.
        public static void OnEnglishDevice(Action action) => OnDevice("en-US", action);

        public static void OnDevice(string language, Action action)
        {
            var culture = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo(language);
            try
            {
                action();
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
            }
        }
    }
}
