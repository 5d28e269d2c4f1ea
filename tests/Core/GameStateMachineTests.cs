/*
 * Tests the game state machine, its states and the state service against a shared log. Each logged
 * state appends "what TypeName" to the log on enter, exit, update and dispose. The constructor
 * clears the log before every test, which is sound only because the assembly runs tests one at a
 * time. Each test compares the whole sequence, so any change in when states are entered, exited,
 * updated or disposed shows up as a different order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.LoopSystem;
using Core.Services;
using Cysharp.Threading.Tasks;
using Xunit;

namespace Tests.Core
{
    public class GameStateMachineTests
    {
        /// <summary>
        /// Static so that state instances built by the machine itself, not by the test, can still
        /// write to it.
        /// </summary>
        private static readonly List<string> Log = new();

        public GameStateMachineTests() => Log.Clear();

        public class Logged : GameState
        {
            protected override UniTask OnEnter() => Note("enter");
            protected override UniTask OnExit() => Note("exit");
            protected override void OnUpdate() => Note("update");

            public override void Dispose()
            {
                Note("dispose");
                base.Dispose();
            }

            private UniTask Note(string what)
            {
                Log.Add($"{what} {GetType().Name}");
                return UniTask.CompletedTask;
            }
        }

        public class A : Logged { }
        /// <summary>
        /// B logs nothing, so switching to it adds only the previous state's own lines.
        /// </summary>
        public class B : GameState { }
        public class Sub : Logged { }
        public class WithContext : GameState<GameStateContext> { }

        [Fact]
        public void CachedStateIsReusedUnlessMarkedForRemoval()
        {
            var machine = new GameStateMachine();
            // With false, A stays cached after it is left and the later switch returns the same
            // instance. B is switched with true, so after it is left the next switch builds a new
            // one.
            machine.SwitchState<A>(false);
            var kept = machine.CurrentState;
            machine.SwitchState<B>(true);
            var removable = machine.CurrentState;
            machine.SwitchState<A>(false);
            Assert.Same(kept, machine.CurrentState);

            machine.SwitchState<B>(true);
            Assert.NotSame(removable, machine.CurrentState);
        }

        [Fact]
        public void RemovedStateExitsBeforeDisposeAndIsNotDisposedWhenEnteredAgain()
        {
            var machine = new GameStateMachine();
            machine.SwitchState<A>(true);
            // Switching to the same removable type logs exit A then enter A with no dispose
            // between them; the dispose only comes once B replaces it.
            machine.SwitchState<A>(true);
            machine.SwitchState<B>(false);

            Assert.Equal(new[] { "enter A", "exit A", "enter A", "exit A", "dispose A" }, Log);
        }

        [Fact]
        public void ContextIsSetOnEverySwitch()
        {
            var machine = new GameStateMachine();
            var first = new GameStateContext(null);
            var second = new GameStateContext(new B());

            machine.SwitchState<WithContext, GameStateContext>(first, false);
            var state = (WithContext)machine.CurrentState;
            machine.SwitchState<B>(false);
            // The cached WithContext instance is reused, but its context is replaced by the one
            // passed on this switch.
            machine.SwitchState<WithContext, GameStateContext>(second, false);

            Assert.Same(state, machine.CurrentState);
            Assert.Same(second, state.Context);
        }

        [Fact]
        public void SubstateFollowsItsParent()
        {
            var parent = new A();
            parent.SetSubstate(new Sub());
            parent.Update();
            parent.Exit();
            parent.Dispose();

            // Expected order: the substate enters when it is set, updates after its parent, exits
            // before its parent and is disposed after it.
            Assert.Equal(new[] { "enter Sub", "update A", "update Sub", "exit Sub", "exit A", "dispose A", "dispose Sub" }, Log);
        }

        [Fact]
        public async Task InjectorTicksAndDisposesTheStateService()
        {
            var injector = new ServiceInjector();
            var context = new object();
            injector.Register<GameStateService>(context);
            IGameStateService service = injector.Get<IGameStateService>();

            service.SwitchState<A>(endScene: false);
            injector.OnUpdate();
            await injector.DeinitializeServices(context);

            // There is no exit line, so deinitializing the context disposes the current state
            // without exiting it.
            Assert.Equal(new[] { "enter A", "update A", "dispose A" }, Log);
        }
    }
}
