/*
 * Holds one target phrase and the player's progress on it, reporting each keystroke to GameManager
 * as score or errors.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class textBlock
{
    public string text;

    private int currentCharacterIndex;
    private string inputText = "";

    private List<int> errorIndexes = new List<int>();

    public textBlock(string t)
    {
        text = t;
        inputText = "";
        currentCharacterIndex = 0;
        errorIndexes = new List<int>();
    }


    /// <summary>
    /// Each call appends one character and compares it at the current position, so a wrong key
    /// still advances. It returns true on the final character and adds a 5-point bonus only if the
    /// whole input matches the text.
    /// </summary>
    public bool charInput(char c)
    {
        inputText += c.ToString();
        if (text[currentCharacterIndex] != inputText[currentCharacterIndex])
        {
            errorIndexes.Add(currentCharacterIndex);
            GameManager.instance.AddToCurrentErrors(1);
        }
        else
        {
            GameManager.instance.AddToCurrentScore(1);
        }

        if (currentCharacterIndex < text.Length - 1)
        {
            currentCharacterIndex++;
            return false;
        }
        else
        {
            if (text == inputText)
            {
                GameManager.instance.AddToCurrentScore(5);
            }
            return true;
        }
    }

    public string getInput()
    {
        return inputText;
    }

    public List<int> getErrorIndexes()
    {
        return errorIndexes;
    }
}
