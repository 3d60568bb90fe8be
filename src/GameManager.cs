using UnityEngine;

/// <summary>
/// The game's flow: begins the intro, starts the game at its end, counts the round's score and
/// errors, fails the round at the error limit and restarts it once the robot's fall is over.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance { get; private set; }

    [SerializeField] private IntroCutSceneScript introCutScene;
    [SerializeField] private RobotManagerScript robotManager;
    [SerializeField] private MusicManagerScript musicManager;
    [SerializeField] private float runningSpeed = 2;
    [SerializeField] private int errorLimit = 20;

    /// <summary>
    /// How fast the blocks scroll; 0 until the game starts and while a failed round plays out.
    /// </summary>
    public float GameSpeed { get; private set; }

    private int currentScore;
    private int currentErrors;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this);
        }
        else
        {
            instance = this;
        }
    }

    private void Start()
    {
        introCutScene.beginIntroCutscene = true;
    }

    public void StartGame()
    {
        GameSpeed = runningSpeed;
        TypeBlockManager.instance.StartTakingTypeInput();
        musicManager.speedUpStart = true;
    }

    public void RestartGame()
    {
        currentScore = 0;
        currentErrors = 0;
        // After the reset, so the new block comes from the easy texts.
        TypeBlockManager.instance.WipeTextBlocks();
        StartGame();
    }

    public int GetCurrentScore()
    {
        return currentScore;
    }

    public void AddToCurrentScore(int score)
    {
        currentScore += score;
        robotManager.laughingState = false;
    }

    public void AddToCurrentErrors(int errors)
    {
        currentErrors += errors;
        robotManager.laughingState = true;

        // GameSpeed is 0 outside a running round, so a round fails once.
        if (currentErrors >= errorLimit && GameSpeed != 0)
        {
            GameSpeed = 0;
            TypeBlockManager.instance.StopTakingTypeInput();
            robotManager.failedState = true;
            musicManager.speedDownStart = true;
        }
    }
}
