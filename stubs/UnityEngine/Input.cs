// Stand-in for the Unity engine's Input System: actions made on first use, performed and canceled by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : Component
    {
        // The project's actions asset, which every scene's PlayerInput shares.
        public InputActionAsset actions { get; set; }
    }

    public class InputActionAsset
    {
        readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>();
        public InputAction this[string name] => actions.TryGetValue(name, out var a) ? a : actions[name] = new InputAction();
    }

    // Actions start enabled, as the actions asset's default map does under PlayerInput.
    public class InputAction
    {
        bool enabled = true;
        object value;

        public event Action<CallbackContext> performed, canceled;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;
        public T ReadValue<T>() where T : struct => value is T v ? v : default;

        /// <summary>Host: performs the action with a value (a button's is null); a disabled action fires nothing.</summary>
        public void Perform(object newValue = null)
        {
            if (!enabled) return;
            value = newValue;
            performed?.Invoke(new CallbackContext());
        }

        /// <summary>Host: cancels the action, as a released button or a stick back at rest.</summary>
        public void Cancel()
        {
            if (!enabled) return;
            value = null;
            canceled?.Invoke(new CallbackContext());
        }

        public struct CallbackContext { }
    }
}
