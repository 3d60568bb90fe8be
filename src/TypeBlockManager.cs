/*
 * Runs the typing game's text blocks. It picks a target phrase from an easy, medium or hard list
 * according to the current score, spawns a scrolling display for it in one of three vertical
 * lanes, and feeds key presses into the current textBlock. Shift and caps state are kept in fields
 * between input events. A new block is made when a phrase is finished or when its display is
 * destroyed after scrolling away, and WipeTextBlocks clears all displays and starts over.
 */
using System.Collections.Generic;
using UnityEngine;

public class TypeBlockManager : MonoBehaviour
{
    /// <summary>
    /// Single shared instance that textBlockVisuals reads its colours from.
    /// </summary>
    public static TypeBlockManager instance { get; private set; }

    [SerializeField] private List<textBlock> easyTextBlocks;
    [SerializeField] private List<textBlock> mediumTextBlocks;
    [SerializeField] private List<textBlock> hardTextBlocks;
    /// <summary>
    /// Thresholds are strict: a score of 25 still uses easy blocks, 26 switches to medium, and
    /// anything above 50 uses hard.
    /// </summary>
    [SerializeField] private int mediumScoreThreashold = 25;
    [SerializeField] private int hardScoreThreashold = 50;

    /// <summary>
    /// Displays replaced while still on screen, kept so WipeTextBlocks can destroy them.
    /// </summary>
    private List<GameObject> pastTextDisplayGameObjects = new List<GameObject>();

    private textBlock currentTextBlock;

    private MainInputSystem mainInputSystem;

    private bool shiftPressed;

    private bool capsActive;

    [SerializeField] private GameObject textDisplayStartingPoint;
    [SerializeField] private GameObject textDisplayPrefab;

    [SerializeField] private float laneSpacing = 1;

    /// <summary>
    /// Lane index cycles 1, 2, 0; starting at 1 puts the first block on the centre lane.
    /// </summary>
    private int typeLaneInt = 1;

    private GameObject currentTextDisplayGameObject;

    private textBlockVisuals currentTextDisplay;

    System.Random rnd = new System.Random();

    [SerializeField] public Color untypedColor;
    [SerializeField] public Color correctColor;
    [SerializeField] public Color incorrectColor;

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
        rnd = new System.Random();

        mainInputSystem = new MainInputSystem();
    }

    private void Start()
    {
        NewTextBlock(0, false);
    }

    private void Update()
    {
        // Unity's null check turns true once the display destroys itself past its cutoff; while
        // game speed is zero no replacement is made.
        if (currentTextDisplayGameObject == null && GameManager.instance.GameSpeed != 0)
        {
            // Characters never typed count as errors, e.g. a 10-character phrase with 4 typed adds
            // 6.
            int errors = currentTextBlock.text.Length - currentTextBlock.getInput().Length;
            NewTextBlock(0, false);
            GameManager.instance.AddToCurrentErrors(errors);
        }
    }

    public void StartTakingTypeInput()
    {
        mainInputSystem.PlayerInput.TypeLetter.Enable();
        // Handlers added here are removed in StopTakingTypeInput, so alternating the two calls
        // keeps each handler subscribed once.
        mainInputSystem.PlayerInput.TypeLetter.performed += TypeLetterInput;

        mainInputSystem.PlayerInput.Shift.Enable();
        mainInputSystem.PlayerInput.Shift.performed += ShiftOn;
        mainInputSystem.PlayerInput.Shift.canceled += ShiftOff;

        mainInputSystem.PlayerInput.Caps.Enable();
        mainInputSystem.PlayerInput.Caps.performed += CapsToggle;
    }

    public void StopTakingTypeInput()
    {
        mainInputSystem.PlayerInput.TypeLetter.Disable();
        mainInputSystem.PlayerInput.TypeLetter.performed -= TypeLetterInput;

        mainInputSystem.PlayerInput.Shift.Disable();
        mainInputSystem.PlayerInput.Shift.performed -= ShiftOn;
        mainInputSystem.PlayerInput.Shift.canceled -= ShiftOff;

        mainInputSystem.PlayerInput.Caps.Disable();
        mainInputSystem.PlayerInput.Caps.performed -= CapsToggle;
    }

    private void TypeLetterInput(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        bool shouldBeCapital = false;
        char typedCharacter = ' ';

        // The space key's display name is a word, so it maps to a space; other keys use the first
        // character of their display name.
        if (context.control.displayName.ToLower() == "space")
        {
            typedCharacter = ' ';
        }
        else
        {
            typedCharacter = context.control.displayName[0];
        }

        // Caps lock and shift each flip the case, so both together give lower case.
        if (capsActive)
        {
            shouldBeCapital = !shouldBeCapital;
        }

        if (shiftPressed)
        {
            shouldBeCapital = !shouldBeCapital;
        }

        if (shouldBeCapital)
        {
            typedCharacter = char.ToUpper(typedCharacter);
        }
        else
        {
            typedCharacter = char.ToLower(typedCharacter);
        }

        // charInput returns true after the last character, so the finished phrase is drawn once
        // more before a random new block replaces it.
        if (currentTextBlock.charInput(typedCharacter))
        {
            UpdateTextDisplay();
            NewTextBlock(0, true);
        }
        else
        {
            UpdateTextDisplay();
        }

        return;
    }

    private void ShiftOn(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        shiftPressed = true;
    }

    private void ShiftOff(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        shiftPressed = false;
    }

    private void CapsToggle(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        capsActive = !capsActive;
    }

    //if random == false, pick the text block at specificIndex, otherwise pick a random one
    private void NewTextBlock(int specificIndex = 0, bool random = false)
    {
        // Each difficulty list needs at least one entry, because a non-random call with an
        // out-of-range specificIndex falls back to index 0. A fresh textBlock is built from the
        // chosen entry's text, so the list's entries keep no typing progress.
        int score = GameManager.instance.GetCurrentScore();
        if (score > hardScoreThreashold)
        {
            int blockToUse = 0;
            if (random)
            {
                blockToUse = rnd.Next(hardTextBlocks.Count);
            }
            else if (hardTextBlocks.Count > specificIndex)
            {
                blockToUse = specificIndex;
            }
            currentTextBlock = new textBlock(hardTextBlocks[blockToUse].text);
        }
        else if (score > mediumScoreThreashold)
        {
            int blockToUse = 0;
            if (random)
            {
                blockToUse = rnd.Next(mediumTextBlocks.Count);
            }
            else if (mediumTextBlocks.Count > specificIndex)
            {
                blockToUse = specificIndex;
            }
            currentTextBlock = new textBlock(mediumTextBlocks[blockToUse].text);
        }
        else
        {
            int blockToUse = 0;
            if (random)
            {
                blockToUse = rnd.Next(easyTextBlocks.Count);
            }
            else if (easyTextBlocks.Count > specificIndex)
            {
                blockToUse = specificIndex;
            }
            currentTextBlock = new textBlock(easyTextBlocks[blockToUse].text);
        }

        // The cast skips Unity's null overload, so a display already destroyed by scrolling still
        // has a non-null reference and is added to the past list.
        if ((object)currentTextDisplayGameObject != null)
        {
            pastTextDisplayGameObjects.Add(currentTextDisplayGameObject);
        }

        currentTextDisplayGameObject = Instantiate(textDisplayPrefab, textDisplayStartingPoint.transform, true);
        currentTextDisplay = currentTextDisplayGameObject.GetComponent<textBlockVisuals>();
        currentTextDisplay.transform.localPosition = Vector3.zero;
        currentTextDisplay.ShiftVertical(GetTypeLaneOffset());
        // Cycling after reading the offset places the first three blocks at 0, -laneSpacing and
        // +laneSpacing, then repeats.
        CycleTypeLane();

        UpdateTextDisplay();
    }

    private void CycleTypeLane()
    {
        typeLaneInt++;
        if (typeLaneInt > 2)
        {
            typeLaneInt = 0;
        }
    }

    private float GetTypeLaneOffset()
    {
        if (typeLaneInt == 0)
        {
            return laneSpacing;
        }
        else if (typeLaneInt == 1)
        {
            return 0;
        }
        else if (typeLaneInt == 2)
        {
            return laneSpacing * -1;
        }
        return 0;
    }

    private void UpdateTextDisplay()
    {
        string rawMessage = currentTextBlock.getInput();
        // Shows typed characters, wrong ones included, followed by the rest of the target; e.g.
        // target hello with input hw shows hwllo.
        rawMessage += currentTextBlock.text.Substring(rawMessage.Length);

        currentTextDisplay.SetTextInfo(rawMessage, currentTextBlock.getInput().Length, currentTextBlock.getErrorIndexes());
    }

    public void WipeTextBlocks()
    {
        Destroy(currentTextDisplayGameObject);
        foreach (GameObject g in pastTextDisplayGameObjects)
        {
            Destroy(g);
        }
        // Default arguments pick index 0 of the list for the current score.
        NewTextBlock();
    }
}
