using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions: TypeLetter on the letter, digit, punctuation and space keys, Shift
/// while held, and Caps Lock.
/// </summary>
public class MainInputSystem
{
    public PlayerInputActions PlayerInput { get; } = new PlayerInputActions();

    public class PlayerInputActions
    {
        public InputAction TypeLetter { get; } = new InputAction("TypeLetter");
        public InputAction Shift { get; } = new InputAction("Shift", "<Keyboard>/shift");
        public InputAction Caps { get; } = new InputAction("Caps", "<Keyboard>/capsLock");

        public PlayerInputActions()
        {
            foreach (char c in "abcdefghijklmnopqrstuvwxyz0123456789")
            {
                TypeLetter.AddBinding("<Keyboard>/" + c);
            }
            string[] keys = { "space", "backquote", "minus", "equals", "leftBracket", "rightBracket", "backslash",
                "semicolon", "quote", "comma", "period", "slash" };
            foreach (string key in keys)
            {
                TypeLetter.AddBinding("<Keyboard>/" + key);
            }
        }
    }
}
