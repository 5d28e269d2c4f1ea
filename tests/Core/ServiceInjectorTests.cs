/*
 * Tests the service injector: registration, constructor injection, initialization order,
 * per-context release and update ticks. Probe services log "what TypeName" into a static list that
 * the constructor clears, and each test compares the exact sequence. A context is any object, and
 * DeinitializeServices releases the services registered with that object.
 */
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

        /// <summary>
        /// Implements IDisposable so the log shows whether the injector disposes a service after
        /// deinitializing it.
        /// </summary>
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

        /// <summary>
        /// Implements IGreeter and all three tick interfaces. Second also implements IGreeter, so
        /// the interface lookup has two candidates.
        /// </summary>
        public class First : Probe, IGreeter, IServiceUpdatable, IServiceLateUpdatable, IServiceFixedUpdatable
        {
            public void Update() => Log.Add("update");
            public void LateUpdate() => Log.Add("late");
            public void FixedUpdate() => Log.Add("fixed");
        }

        public class Second : Probe, IGreeter
        {
            public First First { get; }
            /// <summary>
            /// The injector fills this parameter with the First already registered.
            /// </summary>
            public Second(First first) => First = first;
        }

        public class Third : Probe { }

        /// <summary>
        /// Uri is never registered as a service, so only a custom dependency can satisfy this
        /// constructor.
        /// </summary>
        public class NeedsUri : Probe
        {
            public NeedsUri(Uri uri) { }
        }

        public class Slow : Service
        {
            /// <summary>
            /// Static because the injector constructs Slow itself; the test sets a fresh source
            /// before registering it.
            /// </summary>
            public static UniTaskCompletionSource Gate;

            /// <summary>
            /// Initialization stays pending until the test completes the gate.
            /// </summary>
            protected override UniTask OnInitializeAsync() => Gate.Task;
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

            // Initialization follows registration order: Third goes first although nothing depends
            // on it.
            Assert.Equal(new[] { "init Third", "init First", "init Second" }, Log);
            Assert.Same(first, second.First);
            // IGreeter resolves to First, the earlier of its two implementers.
            Assert.Same(first, injector.Get<IGreeter>());
        }

        [Fact]
        public async Task AnotherContextMayRegisterWhileAnInitializationAwaits()
        {
            var injector = new ServiceInjector();
            Slow.Gate = new UniTaskCompletionSource();
            injector.Register<Slow>(new object());
            // Not awaited yet, so the injector is left mid-initialization while Slow's gate is
            // closed.
            var initializing = injector.InitializeServices();

            injector.Register<Third>(new object());
            Slow.Gate.TrySetResult();
            await initializing;
            await injector.InitializeServices();

            // Across both passes Third logs exactly one init; Slow logs nothing because it is not
            // a Probe.
            Assert.Equal(new[] { "init Third" }, Log);
        }

        [Fact]
        public void ConstructorNeedsRegisteredParameterTypes()
        {
            var injector = new ServiceInjector();
            var context = new object();

            // A constructor that cannot be satisfied makes Register return null rather than throw,
            // and nothing is left registered.
            Assert.Null(injector.Register<NeedsUri>(context));
            Assert.Null(injector.Get<NeedsUri>());

            injector.RegisterCustomDependency(new Uri("http://127.0.0.1/"), context);
            Assert.NotNull(injector.Register<NeedsUri>(context));
        }

        [Fact]
        public async Task DeinitializeServicesTouchesOnlyThatContextAndForgetsItsServices()
        {
            var injector = new ServiceInjector();
            var kept = new object();
            var dropped = new object();
            injector.Register<Third>(kept);
            injector.Register<First>(dropped);
            await injector.InitializeServices();
            // Cleared so only what follows the release is compared.
            Log.Clear();

            await injector.DeinitializeServices(dropped);
            // First belonged to the dropped context, so this tick must not reach it; no update
            // line appears.
            injector.OnUpdate();
            // Registered into kept this time. With the old First gone, IGreeter now resolves to
            // this new instance.
            var again = injector.Register<First>(kept);
            await injector.InitializeServices();

            // Deinit precedes dispose, and Third in the kept context is untouched.
            Assert.Equal(new[] { "deinit First", "dispose First", "init First" }, Log);
            Assert.Same(again, injector.Get<IGreeter>());
        }

        [Fact]
        public async Task AnUnregisteredServiceIsNotReleasedAgainWithItsContext()
        {
            var injector = new ServiceInjector();
            var context = new object();
            injector.Register<First>(context);

            injector.UnRegister<First>();
            await injector.DeinitializeServices(context);

            // Across UnRegister and the later release of the context, First is deinitialized once
            // and never disposed.
            Assert.Equal(new[] { "deinit First" }, Log);
        }

        [Fact]
        public void UpdatablesGetEveryTick()
        {
            var injector = new ServiceInjector();
            // Each service goes into its own context and neither is initialized, yet ticks still
            // reach First. Third implements no tick interface.
            injector.Register<First>(new object());
            injector.Register<Third>(new object());

            injector.OnUpdate();
            injector.OnLateUpdate();
            injector.OnFixedUpdate();

            // Each tick method reaches only the matching interface, in call order.
            Assert.Equal(new[] { "update", "late", "fixed" }, Log);
        }
    }
}
