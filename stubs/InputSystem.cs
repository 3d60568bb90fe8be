// Stands in for the Unity engine's Input System: actions bound to keyboard keys, and a keyboard
// that the start and the tests press and release keys on.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        private static readonly List<InputAction> all = new List<InputAction>();

        private readonly List<string> bindings = new List<string>();

        public string name { get; }

        public bool enabled { get; private set; }

        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction(string name = null, string binding = null)
        {
            this.name = name;
            if (binding != null)
            {
                AddBinding(binding);
            }
            all.Add(this);
        }

        /// <summary>
        /// A path such as "&lt;Keyboard&gt;/a".
        /// </summary>
        public void AddBinding(string path)
        {
            bindings.Add(path);
        }

        public void Enable()
        {
            enabled = true;
        }

        public void Disable()
        {
            enabled = false;
        }

        internal static void DisableAll()
        {
            all.ForEach(a => a.Disable());
            all.Clear();
        }

        // A key press performs, its release cancels, every enabled action bound to the key.
        internal static void Route(InputControl control, bool pressed)
        {
            foreach (InputAction action in all.ToList())
            {
                if (action.enabled && action.bindings.Contains("<Keyboard>/" + control.name))
                {
                    (pressed ? action.performed : action.canceled)?.Invoke(new CallbackContext(control));
                }
            }
        }

        public struct CallbackContext
        {
            public InputControl control { get; }

            internal CallbackContext(InputControl control)
            {
                this.control = control;
            }
        }
    }

    public class InputControl
    {
        public string name { get; }

        public string displayName { get; }

        internal InputControl(string name, string displayName)
        {
            this.name = name;
            this.displayName = displayName;
        }
    }

    public class Keyboard
    {
        /// <summary>
        /// Here Keyboard.current is one fixed keyboard that always exists. In Unity it is null when
        /// no keyboard is present.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard();

        private readonly List<InputControl> keys = new List<InputControl>();

        public InputControl spaceKey { get; } = new InputControl("space", "Space");
        public InputControl shiftKey { get; } = new InputControl("shift", "Shift");
        public InputControl capsLockKey { get; } = new InputControl("capsLock", "Caps Lock");

        private Keyboard()
        {
            foreach (char c in "abcdefghijklmnopqrstuvwxyz0123456789")
            {
                keys.Add(new InputControl(c.ToString(), char.ToUpper(c).ToString()));
            }
            string[] punctuation = { "backquote`", "minus-", "equals=", "leftBracket[", "rightBracket]", "backslash\\",
                "semicolon;", "quote'", "comma,", "period.", "slash/" };
            foreach (string p in punctuation)
            {
                keys.Add(new InputControl(p.Substring(0, p.Length - 1), p.Substring(p.Length - 1)));
            }
            keys.AddRange(new[] { spaceKey, shiftKey, capsLockKey });
        }

        /// <summary>
        /// The key whose display name this is, in any case, or null.
        /// </summary>
        public InputControl FindKeyOnCurrentKeyboardLayout(string displayName)
        {
            return keys.FirstOrDefault(k => string.Equals(k.displayName, displayName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Press and Release call the bound actions' performed and canceled handlers at once,
        /// inside the call. Unity's Keyboard has no such methods; there, key input arrives as
        /// events that the input system processes in its own update.
        /// </summary>
        public void Press(InputControl key)
        {
            InputAction.Route(key, true);
        }

        public void Release(InputControl key)
        {
            InputAction.Route(key, false);
        }
    }
}
