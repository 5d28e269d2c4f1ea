using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.LoopSystem;
using Cysharp.Threading.Tasks;
using Xunit;

namespace Tests.Core
{
    public class ServiceInjectorTests
    {
        private static readonly List<string> Log = new();

        public ServiceInjectorTests() => Log.Clear();

        public interface IGreeter { }

        public abstract class Probe : Service, IDisposable
        {
            protected override UniTask OnInitializeAsync() => Note("init");
            protected override UniTask OnDeinitializeAsync() => Note("deinit");
            public void Dispose() => Note("dispose");

            private UniTask Note(string what)
            {
                Log.Add($"{what} {GetType().Name}");
                return UniTask.CompletedTask;
            }
        }

        public class First : Probe, IGreeter, IServiceUpdatable, IServiceLateUpdatable, IServiceFixedUpdatable
        {
            public void Update() => Log.Add("update");
            public void LateUpdate() => Log.Add("late");
            public void FixedUpdate() => Log.Add("fixed");
        }

        public class Second : Probe, IGreeter
        {
            public First First { get; }
            public Second(First first) => First = first;
        }

        public class Third : Probe { }

        public class NeedsUri : Probe
        {
            public NeedsUri(Uri uri) { }
        }

        [Fact]
        public async Task RegistrationOrderIsInitializationOrderAndInterfacesGoToFirstImplementer()
        {
            var injector = new ServiceInjector();
            var context = new object();
            injector.Register<Third>(context);
            var first = injector.Register<First>(context);
            var second = injector.Register<Second>(context);

            await injector.InitializeServices();

            Assert.Equal(new[] { "init Third", "init First", "init Second" }, Log);
            Assert.Same(first, second.First);
            Assert.Same(first, injector.Get<IGreeter>());
        }

        [Fact]
        public void ConstructorNeedsRegisteredParameterTypes()
        {
            var injector = new ServiceInjector();
            var context = new object();

            Assert.Null(injector.Register<NeedsUri>(context));
            Assert.Null(injector.Get<NeedsUri>());

            injector.RegisterCustomDependency(new Uri("http://127.0.0.1/"), context);
            Assert.NotNull(injector.Register<NeedsUri>(context));
        }

        [Fact]
        public async Task DeinitializeServicesTouchesOnlyThatContext()
        {
            var injector = new ServiceInjector();
            var kept = new object();
            var dropped = new object();
            injector.Register<Third>(kept);
            injector.Register<First>(dropped);

            await injector.DeinitializeServices(dropped);

            Assert.Equal(new[] { "deinit First", "dispose First" }, Log);
        }

        [Fact]
        public void UpdatablesGetEveryTick()
        {
            var injector = new ServiceInjector();
            injector.Register<First>(new object());
            injector.Register<Third>(new object());

            injector.OnUpdate();
            injector.OnLateUpdate();
            injector.OnFixedUpdate();

            Assert.Equal(new[] { "update", "late", "fixed" }, Log);
        }
    }
}
