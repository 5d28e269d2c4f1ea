// Stand-in for UnityEngine.InputSystem actions (Unity Input System): assets, maps and actions bound to control paths.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }

    public struct InputBinding
    {
        public string path { get; set; }
    }

    public class InputControl
    {
        internal InputControl(string path)
        {
            this.path = path;
            name = path.Substring(path.LastIndexOf('/') + 1);
            displayName = string.Concat(name.Select((c, i) => i == 0 ? char.ToUpperInvariant(c).ToString()
                : char.IsUpper(c) ? " " + c : c.ToString()));
        }

        public string path { get; }

        public string name { get; }

        public string displayName { get; }

        public string shortDisplayName => null;
    }

    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> _maps = new List<InputActionMap>();

        // HOST builder (the Input System has it as an editor/setup extension).
        public InputActionMap AddActionMap(string name)
        {
            var map = new InputActionMap(name);
            _maps.Add(map);
            return map;
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            var slash = actionNameOrId.IndexOf('/');
            var mapName = slash < 0 ? null : actionNameOrId.Substring(0, slash);
            var actionName = actionNameOrId.Substring(slash + 1);
            var action = _maps.Where(m => mapName == null || string.Equals(m.name, mapName, StringComparison.OrdinalIgnoreCase))
                .Select(m => m.FindAction(actionName)).FirstOrDefault(a => a != null);
            if (action == null && throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in '{name}'", nameof(actionNameOrId));
            }

            return action;
        }

        public void Enable()
        {
            _maps.ForEach(m => m.Enable());
        }

        public void Disable()
        {
            _maps.ForEach(m => m.Disable());
        }
    }

    public sealed class InputActionMap
    {
        private readonly List<InputAction> _actions = new List<InputAction>();

        public InputActionMap(string name = null)
        {
            this.name = name;
        }

        public string name { get; }

        // HOST builder, after the Input System's AddAction(name, type, binding, interactions) setup extension.
        public InputAction AddAction(string name, string binding = null, string interactions = null)
        {
            var action = new InputAction(name, binding, interactions);
            _actions.Add(action);
            return action;
        }

        public InputAction FindAction(string nameOrId)
        {
            return _actions.Find(a => string.Equals(a.name, nameOrId, StringComparison.OrdinalIgnoreCase));
        }

        public void Enable()
        {
            _actions.ForEach(a => a.Enable());
        }

        public void Disable()
        {
            _actions.ForEach(a => a.Disable());
        }
    }

    public sealed class InputAction
    {
        public struct CallbackContext
        {
            internal CallbackContext(InputAction action, InputActionPhase phase)
            {
                this.action = action;
                this.phase = phase;
            }

            public InputAction action { get; }

            public InputActionPhase phase { get; }
        }

        private readonly List<InputBinding> _bindings = new List<InputBinding>();

        internal InputAction(string name, string binding, string interactions)
        {
            this.name = name;
            this.interactions = interactions ?? string.Empty;
            if (binding != null)
            {
                _bindings.Add(new InputBinding { path = binding });
            }
        }

        public event Action<CallbackContext> started;

        public event Action<CallbackContext> performed;

        public event Action<CallbackContext> canceled;

        public string name { get; }

        public string interactions { get; }

        public IReadOnlyList<InputBinding> bindings => _bindings;

        /// <summary>
        /// Makes a new control per binding straight from the binding path, with no device lookup;
        /// Unity resolves bindings to device controls, whose paths look like /Keyboard/space.
        /// </summary>
        public IReadOnlyList<InputControl> controls => _bindings.Select(b => new InputControl(b.path)).ToList();

        public bool enabled => InputSystem.Enabled.Contains(this);

        public InputActionPhase phase { get; private set; }

        public void Enable()
        {
            if (!enabled)
            {
                InputSystem.Enabled.Add(this);
                phase = InputActionPhase.Waiting;
            }
        }

        public void Disable()
        {
            InputSystem.Enabled.Remove(this);
            phase = InputActionPhase.Disabled;
        }

        /// <summary>
        /// Fires started, performed and canceled back to back and ignores interactions; in Unity
        /// the phases follow the control's input over time, shaped by the action's interactions.
        /// </summary>
        internal void Press()
        {
            phase = InputActionPhase.Started;
            started?.Invoke(new CallbackContext(this, phase));
            phase = InputActionPhase.Performed;
            performed?.Invoke(new CallbackContext(this, phase));
            phase = InputActionPhase.Canceled;
            canceled?.Invoke(new CallbackContext(this, phase));
            phase = enabled ? InputActionPhase.Waiting : InputActionPhase.Disabled;
        }
    }
}
