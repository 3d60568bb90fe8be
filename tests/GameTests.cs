/*
 * Plays the game through Program and the stubbed engine and checks what it shows. Each test
 * rebuilds the scene with Program.BuildScene, moves time forward with RunUntil or Program.Wait,
 * and presses keys with Program.Type. It then reads the score, each block's text with its tags
 * stripped, positions, animator tags and audio sources. Because the engine state is static and
 * tests run one at a time, each test starts from the fresh scene that LoadScene makes.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using Xunit;

// The engine's scene and player loop are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    private static void StartGame()
    {
        Program.BuildScene();
        // The intro must end within RunUntil's default 20 seconds of frames.
        Assert.True(RunUntil(() => Program.Find<IntroCutSceneScript>().introCutsceneOver));
    }

    // Runs frames until the condition holds, for at most the given seconds.
    private static bool RunUntil(Func<bool> condition, float seconds = 20)
    {
        // The condition is checked before each frame and once more after the last, so one that
        // already holds returns true without running a frame.
        for (float t = 0; t < seconds; t += Program.FrameStep)
        {
            if (condition())
            {
                return true;
            }
            Engine.RunFrame(Program.FrameStep);
        }
        return condition();
    }

    private static textBlockVisuals[] Blocks()
    {
        return UnityEngine.Object.FindObjectsOfType<textBlockVisuals>();
    }

    private static string Shown(textBlockVisuals block)
    {
        // This strips every rich text tag and leaves only the letters.
        return Regex.Replace(block.GetComponent<TMP_Text>().text, "<[^>]+>", "");
    }

    private static bool IsIn(GameObject go, string state)
    {
        return go.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsTag(state);
    }

    [Fact]
    public void IntroWalksTalksWalksBackAndStartsTheGame()
    {
        Program.BuildScene();
        IntroCutSceneScript intro = Program.Find<IntroCutSceneScript>();
        RobotManagerScript robot = Program.Find<RobotManagerScript>();

        // Three seconds into the intro, the block is still at its start x of 9, and a key press
        // scores nothing.
        Program.Wait(3);
        Assert.Equal(0, intro.textbubble.transform.position.z);
        Assert.Equal(9, Blocks().Single().transform.position.x);
        Program.Type("H");
        Assert.Equal(0, GameManager.instance.GetCurrentScore());

        Assert.True(RunUntil(() => intro.introCutsceneOver));
        // The scientist ends within 0.05 of its start point at x -4.
        Assert.InRange(intro.scientist.transform.position.x, -4, -3.95);
        Assert.False(intro.textbubble.activeSelf);
        Assert.InRange(robot.robot.transform.position.y, 2.5, 3);
        Program.Wait(1);
        // After one second at the running speed of 2, the block has gone from x 9 to about 7.
        Assert.InRange(Blocks().Single().transform.position.x, 6.9, 7.1);
        Program.Type("H");
        Assert.Equal(1, GameManager.instance.GetCurrentScore());
    }

    [Fact]
    public void TypingScoresAndColoursLettersWithShiftAndCapsLock()
    {
        StartGame();
        TypeBlockManager typing = TypeBlockManager.instance;
        GameObject robot = Program.Find<RobotManagerScript>().robot;
        textBlockVisuals block = Blocks().Single();

        // The H matches the text, and the x takes the place of the e. Each letter is preceded by
        // the colour tag for its state.
        Program.Type("Hx");
        string correct = ColorUtility.ToHtmlStringRGBA(typing.correctColor);
        string incorrect = ColorUtility.ToHtmlStringRGBA(typing.incorrectColor);
        string untyped = ColorUtility.ToHtmlStringRGBA(typing.untypedColor);
        Assert.StartsWith($"<color=#{correct}>H<color=#{incorrect}>x<color=#{untyped}>l", block.GetComponent<TMP_Text>().text);
        Assert.True(IsIn(robot, "laughing"));

        // Caps Lock gives W, and Shift with Caps Lock a lowercase o.
        Program.Type("llo, ^wO^rld.");
        Assert.Equal("Hxllo, World.", Shown(block));
        // "Hxllo, World." has 13 letters and one mistake, so the score is 12; the ^ presses add no
        // letters.
        Assert.Equal(12, GameManager.instance.GetCurrentScore());
        Assert.False(IsIn(robot, "laughing"));

        // The block made latest comes last, in the lane below the finished block at y 0.
        textBlockVisuals next = Blocks().Last();
        Assert.Contains(Shown(next), Program.EasyTexts);
        Assert.Equal(0, block.transform.position.y);
        Assert.Equal(-1, next.transform.position.y);
    }

    [Fact]
    public void BlockThatScrollsOffCountsItsUntypedLettersAsErrors()
    {
        StartGame();
        textBlockVisuals block = Blocks().Single();
        Program.Type("He");

        // A destroyed block compares equal to null through the stubbed Object operator, so this
        // waits until the block has been destroyed.
        Assert.True(RunUntil(() => block == null));
        Program.Wait(2 * Program.FrameStep);
        textBlockVisuals next = Blocks().Single();
        Assert.Equal("Hello, World.", Shown(next));
        Assert.Equal(-1, next.transform.position.y);
        // The new block starts at x 9 and has moved at most a little.
        Assert.InRange(next.transform.position.x, 8.9, 9);

        // 11 untyped letters, and 20 errors fail the round.
        Program.Type("00000000");
        Assert.NotEqual(0, GameManager.instance.GameSpeed);
        Program.Type("0");
        Assert.Equal(0, GameManager.instance.GameSpeed);
    }

    [Fact]
    public void ScorePastEachThresholdDrawsMediumThenHardTexts()
    {
        StartGame();
        Program.Type(Shown(Blocks().Last()));
        // Typing the whole first block gives 18, and the seven correct letters below raise it to
        // 25.
        Assert.Equal(18, GameManager.instance.GetCurrentScore());

        // Seven correct letters make 25, which still draws an easy text.
        string text = Shown(Blocks().Last());
        Program.Type(text.Substring(0, 7) + new string('0', text.Length - 7));
        Assert.Equal(25, GameManager.instance.GetCurrentScore());
        Assert.Contains(Shown(Blocks().Last()), Program.EasyTexts);

        Program.Type(Shown(Blocks().Last()));
        Assert.Contains(Shown(Blocks().Last()), Program.MediumTexts);
        Program.Type(Shown(Blocks().Last()));
        Assert.Contains(Shown(Blocks().Last()), Program.HardTexts);
    }

    [Fact]
    public void ErrorsAtTheLimitFailTheRoundAndRestartIt()
    {
        StartGame();
        RobotManagerScript robot = Program.Find<RobotManagerScript>();
        // These twenty wrong letters reach the error limit.
        Program.Type(new string('0', 20));
        Assert.Equal(0, GameManager.instance.GameSpeed);
        float frozenX = Blocks().Last().transform.position.x;
        int score = GameManager.instance.GetCurrentScore();
        // Once the round has failed, key presses neither score nor move the frozen block.
        Program.Type("Hello");
        Assert.Equal(frozenX, Blocks().Last().transform.position.x);
        Assert.Equal(score, GameManager.instance.GetCurrentScore());

        bool floorOpened = false, machineOn = false, machineOffAfter = false;
        float robotLowest = 10, cameraLowest = 10;
        // Every frame of the fall is recorded until GameSpeed is non-zero again, which marks the
        // restart.
        Assert.True(RunUntil(() =>
        {
            floorOpened |= IsIn(robot.floor, "open");
            // machineOffAfter is updated before machineOn, so it can only become true on a later
            // frame than the one where the machine was first seen on.
            machineOffAfter |= machineOn && !IsIn(robot.machine, "on");
            machineOn |= IsIn(robot.machine, "on");
            robotLowest = Math.Min(robotLowest, robot.robot.transform.position.y);
            cameraLowest = Math.Min(cameraLowest, robot.myCamera.transform.position.y);
            return GameManager.instance.GameSpeed != 0;
        }));
        Assert.True(floorOpened);
        Assert.True(robotLowest < -7.5);
        Assert.True(cameraLowest < -1);
        Assert.True(machineOn && machineOffAfter);

        Engine.RunFrame(Program.FrameStep);
        Assert.Equal(1, robot.myCamera.transform.position.y);
        Assert.False(IsIn(robot.floor, "open"));
        Assert.Equal(0, GameManager.instance.GetCurrentScore());
        Assert.Equal("Hello, World.", Shown(Blocks().Single()));
        // Within 2 seconds the robot finishes moving back to its end point.
        Assert.True(RunUntil(() => !robot.moveToEnd, 2));
        Assert.InRange(robot.robot.transform.position.y, 2.5, 3);

        // One key press adds one letter in the new round.
        Program.Type("H");
        Assert.Equal("Hello, World.", Shown(Blocks().Single()));
        Assert.Equal(1, GameManager.instance.GetCurrentScore());
    }

    [Fact]
    public void MusicSpeedsUpAtTheStartAndSlowsDownAtAFail()
    {
        StartGame();
        MusicManagerScript music = Program.Find<MusicManagerScript>();
        Assert.True(music.audioSource_slow.isPlaying);

        // The slow clip is 4 seconds long, so the transition should start within 5.
        Assert.True(RunUntil(() => music.audioSource_transition.isPlaying, 5));
        Assert.False(music.audioSource_slow.isPlaying);
        // The transition clip lasts 2 seconds, so the fast music should follow within 3.
        Assert.True(RunUntil(() => music.audioSource_fast.isPlaying, 3));
        Assert.False(music.audioSource_transition.isPlaying);

        Program.Wait(1);
        Program.Type(new string('0', 20));
        Assert.True(music.audioSource_fast.isPlaying);
        Assert.True(RunUntil(() => music.audioSource_slow.isPlaying, 5));
        Assert.False(music.audioSource_fast.isPlaying);
        Assert.True(music.audioSource_slow.loop);
    }

    [Fact]
    public void RoundFailedDuringTheSpeedUpGoesStraightBackToSlowMusic()
    {
        StartGame();
        MusicManagerScript music = Program.Find<MusicManagerScript>();
        // The round fails before the speed-up has finished.
        Program.Type(new string('0', 20));

        Assert.True(music.audioSource_slow.isPlaying && music.audioSource_slow.loop);
        Assert.True(music.audioSource_slow.time < 0.1);
        Program.Wait(3);
        Assert.True(music.audioSource_slow.isPlaying);
        Assert.False(music.audioSource_transition.isPlaying || music.audioSource_fast.isPlaying);
    }
}
