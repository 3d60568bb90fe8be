// The start of the game. It does the Unity engine's part and no more: builds the scene in code, as
// the scene file would hold it, runs the frames, and presses the keys typed on standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Each frame that the start and the tests run sets Time.deltaTime to this sixtieth of a
    /// second, so Wait(1) runs 60 frames.
    /// </summary>
    public const float FrameStep = 1f / 60;

    /// <summary>
    /// The pools for TypeBlockManager's three difficulties; the tests look a drawn block's text up
    /// in these arrays to tell which pool it came from.
    /// </summary>
    public static readonly string[] EasyTexts = { "Hello, World.", "type the text", "keep calm and type" };
    public static readonly string[] MediumTexts = { "The robot waits for your mistakes.", "Every letter counts, so type well." };
    public static readonly string[] HardTexts = { "Pack my box with FIVE dozen liquor jugs.", "Quick zephyrs blow, vexing daft Jim." };

    /// <summary>
    /// Plays the intro, then each line of standard input: its characters pressed as keys (an
    /// uppercase letter with Shift held, ^ as Caps Lock), or one second passing on an empty line.
    /// </summary>
    public static void Main()
    {
        // Standard input is read only after the intro has ended, so no key is pressed during the
        // intro.
        BuildScene();
        PlayIntro();
        Console.WriteLine(Screen());
        // ReadLine gives null at the end of input, and that ends the program.
        for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
        {
            if (line.Length == 0)
            {
                // An empty line presses nothing and runs 60 frames.
                Wait(1);
            }
            else
            {
                Type(line);
            }
            Console.WriteLine(Screen());
        }
    }

    public static void BuildScene()
    {
        // LoadScene destroys any earlier scene and disables every input action before this lambda
        // runs, so each call starts fresh, as each test relies on. Awake runs only after the
        // lambda returns, so every field set here is in place before any script sees it.
        Engine.LoadScene(() =>
        {
            GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();

            IntroCutSceneScript intro = new GameObject("Intro").AddComponent<IntroCutSceneScript>();
            intro.scientist = WithAnimator(new GameObject("Scientist"));
            // The bubble goes from its untagged state to "speech" while isTalking is true, and
            // back to "empty" once isTalking is false and it has spent at least 2 seconds in
            // "speech".
            intro.textbubble = WithAnimator(new GameObject("TextBubble"), ("", "speech", "isTalking", true, 0), ("speech", "empty", "isTalking", false, 2));
            intro.startPoint = Point("IntroStart", -4, -2);
            intro.endPoint = Point("IntroEnd", -6, -2);
            intro.bubblePoint = Point("BubblePoint", -5.5f, -0.5f);

            MusicManagerScript music = new GameObject("Music").AddComponent<MusicManagerScript>();
            // The clips last 4, 2 and 4 seconds. Only the slow source loops, and it is the only
            // one playing when the scene starts.
            music.audioSource_slow = Audio(music.gameObject, 4);
            music.audioSource_transition = Audio(music.gameObject, 2);
            music.audioSource_fast = Audio(music.gameObject, 4);
            music.audioSource_slow.loop = true;
            music.audioSource_slow.Play();

            RobotManagerScript robot = new GameObject("RobotManager").AddComponent<RobotManagerScript>();
            // Screen and the tests read the robot's "laughing" tag, which these transitions enter
            // on isLaughing true and leave on false.
            robot.robot = WithAnimator(new GameObject("Robot"), ("", "laughing", "isLaughing", true, 0), ("laughing", "", "isLaughing", false, 0));
            robot.startPoint = Point("RobotStart", 4, 8);
            robot.endPoint = Point("RobotEnd", 4, 3);
            robot.fallPoint = Point("RobotFall", 4, -8);
            // The camera starts at y 1, and the restart test expects it back at exactly that
            // height.
            robot.myCamera = Point("Camera", 0.74f, 1, -10).AddComponent<Camera>();
            robot.cameraPoint = Point("CameraPoint", 0, 0);
            // With open true the floor goes to "opening". A transition with a null parameter has
            // no condition, so after 1 second it moves on to "open", and it leaves "open" once
            // open is false.
            robot.floor = WithAnimator(new GameObject("Floor"), ("", "opening", "open", true, 0), ("opening", "open", null, false, 1), ("open", "", "open", false, 0));
            robot.machine = WithAnimator(new GameObject("Machine"), ("", "on", "isOn", true, 0), ("on", "", "isOn", false, 0));

            TypeBlockManager typing = new GameObject("TypeBlockManager").AddComponent<TypeBlockManager>();
            // Serialize writes by reflection, which reaches non-public fields as well as public
            // ones.
            Serialize(typing, "easyTextBlocks", EasyTexts.Select(t => new textBlock(t)).ToList());
            Serialize(typing, "mediumTextBlocks", MediumTexts.Select(t => new textBlock(t)).ToList());
            Serialize(typing, "hardTextBlocks", HardTexts.Select(t => new textBlock(t)).ToList());
            Serialize(typing, "textDisplayStartingPoint", Point("TextStart", 9, 0));
            // MakePrefab takes the TextBlock object out of the scene, so it gets no frames and
            // FindObjectsOfType never returns it; only copies made by Instantiate show up as
            // blocks.
            GameObject prefab = Engine.MakePrefab(Point("TextBlock", 9, 0));
            // blockText points at the prefab's own TMP_Text. Instantiate remaps that reference so
            // each copy's blockText points at the copy's own TMP_Text.
            Serialize(prefab.AddComponent<textBlockVisuals>(), "blockText", prefab.AddComponent<TMP_Text>());
            Serialize(typing, "textDisplayPrefab", prefab);
            // ColorUtility turns 0.6 into 153, hex 99, so untyped letters are tagged #999999FF.
            typing.untypedColor = new Color(0.6f, 0.6f, 0.6f);
            typing.correctColor = new Color(0.2f, 0.8f, 0.2f);
            typing.incorrectColor = new Color(0.9f, 0.1f, 0.1f);

            // GameManager's references are set last. Its Start runs on the first frame and starts
            // the intro.
            Serialize(gameManager, "introCutScene", intro);
            Serialize(gameManager, "robotManager", robot);
            Serialize(gameManager, "musicManager", music);
        });
    }

    public static void PlayIntro()
    {
        // There is no frame limit: this returns only once the intro script sets introCutsceneOver.
        while (!Find<IntroCutSceneScript>().introCutsceneOver)
        {
            Engine.RunFrame(FrameStep);
        }
    }

    public static void Wait(float seconds)
    {
        // The frame count is rounded, so Wait(1) gives 60 frames, Wait(2 * FrameStep) gives 2, and
        // less than half a frame gives none.
        for (int i = 0; i < Math.Round(seconds / FrameStep); i++)
        {
            Engine.RunFrame(FrameStep);
        }
    }

    /// <summary>
    /// Presses each character's key, with one frame after each.
    /// </summary>
    public static void Type(string keys)
    {
        Keyboard keyboard = Keyboard.current;
        foreach (char c in keys)
        {
            // The lookup ignores case, so both 'H' and 'h' find the h key. A character with no
            // key, such as '!', is skipped and runs no frame.
            InputControl key = c == '^' ? keyboard.capsLockKey
                : c == ' ' ? keyboard.spaceKey : keyboard.FindKeyOnCurrentKeyboardLayout(c.ToString());
            if (key == null)
            {
                continue;
            }
            // Only uppercase letters get Shift. Shift is pressed before the key and released after
            // it, so actions bound to it see it held across the key press.
            bool shift = char.IsUpper(c);
            if (shift)
            {
                keyboard.Press(keyboard.shiftKey);
            }
            keyboard.Press(key);
            keyboard.Release(key);
            if (shift)
            {
                keyboard.Release(keyboard.shiftKey);
            }
            // One frame runs for every pressed key, Caps Lock included.
            Engine.RunFrame(FrameStep);
        }
    }

    /// <summary>
    /// What the screen shows: the score, the robot and the camera, the music, and each block in
    /// its lane with the colours that TextMeshPro gives its letters.
    /// </summary>
    public static string Screen()
    {
        RobotManagerScript robot = Find<RobotManagerScript>();
        MusicManagerScript music = Find<MusicManagerScript>();
        // These are the names of the sources playing now; when none is playing, the line shows
        // "none".
        var playing = new[] { ("slow", music.audioSource_slow), ("transition", music.audioSource_transition), ("fast", music.audioSource_fast) }
            .Where(p => p.Item2.isPlaying).Select(p => p.Item1);
        bool laughing = robot.robot.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsTag("laughing");
        var screen = new StringBuilder($"score {GameManager.instance.GetCurrentScore()}"
            + $"  robot y {robot.robot.transform.position.y:0.00}{(laughing ? " laughing" : "")}"
            + $"  camera y {robot.myCamera.transform.position.y:0.00}  music {string.Join(" ", playing.DefaultIfEmpty("none"))}\n");
        // The top lane comes first, because blocks are ordered by descending y.
        foreach (textBlockVisuals block in Object.FindObjectsOfType<textBlockVisuals>().OrderByDescending(b => b.transform.position.y))
        {
            // Each <color=#RRGGBBAA> tag becomes a 24-bit ANSI foreground escape, and the alpha
            // byte is dropped. For example, <color=#999999FF> becomes ESC[38;2;153;153;153m, and
            // each </color> becomes a reset.
            string text = Regex.Replace(block.GetComponent<TMP_Text>().text, "<color=#(..)(..)(..)..>",
                m => $"\u001b[38;2;{Convert.ToInt32(m.Groups[1].Value, 16)};{Convert.ToInt32(m.Groups[2].Value, 16)};{Convert.ToInt32(m.Groups[3].Value, 16)}m");
            screen.Append($"  lane {block.transform.position.y,2:0}  x {block.transform.position.x,6:0.00}  {text.Replace("</color>", "\u001b[0m")}\n");
        }
        return screen.ToString();
    }

    public static T Find<T>() where T : Object
    {
        // Only objects in the scene are searched, so prefabs and destroyed objects are never
        // found. First throws if there is no match.
        return Object.FindObjectsOfType<T>().First();
    }

    private static GameObject Point(string name, float x, float y, float z = 0)
    {
        GameObject point = new GameObject(name);
        point.transform.position = new Vector3(x, y, z);
        return point;
    }

    /// <summary>
    /// Each tuple becomes one transition. With none, as for the scientist, the animator stays in
    /// its untagged state.
    /// </summary>
    private static GameObject WithAnimator(GameObject go, params (string from, string to, string parameter, bool value, float exitTime)[] transitions)
    {
        Animator animator = go.AddComponent<Animator>();
        foreach (var t in transitions)
        {
            animator.AddTransition(t.from, t.to, t.parameter, t.value, t.exitTime);
        }
        return go;
    }

    private static AudioSource Audio(GameObject go, float clipLength)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        // The clip has only a length. The source advances its own time each frame and stops or
        // loops at that length.
        source.clip = new AudioClip(clipLength);
        return source;
    }

    // Sets a serialized field, as loading the scene file would.
    private static void Serialize(object target, string field, object value)
    {
        // GetField finds neither a misspelled name nor a private field declared on a base type. It
        // then returns null, and SetValue throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
