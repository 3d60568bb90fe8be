/*
 * Moves one phrase display leftward each frame at the game speed, destroys it past a cutoff, and
 * redraws its text with per-character colour tags taken from the manager's colours.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class textBlockVisuals : MonoBehaviour
{
    [SerializeField] private TMP_Text blockText;

    [SerializeField] private float MovementCutoff = -15;

    private string Text = "";

    private int CurrentIndex;

    private List<int> ErrorIndexes = new List<int>();



    private void Awake()
    {
        // The cutoff mirrors the x position the object has when it wakes, e.g. waking at x = 12
        // destroys it once x drops below -12.
        MovementCutoff = -1 * transform.position.x;
        blockText.ForceMeshUpdate(false, false);
    }

    void Update()
    {
        transform.Translate(Vector3.left * (Time.deltaTime * GameManager.instance.GameSpeed));
        if (transform.position.x < MovementCutoff)
        {
            Destroy(this.gameObject);
        }
        UpdateBlockText();
    }

    public void ShiftVertical(float distance)
    {
        transform.Translate(new Vector3(0, distance, 0));
    }

    public void SetTextInfo(string text, int currentIndex, List<int> errorIndexes)
    {
        this.Text = text;
        this.CurrentIndex = currentIndex;
        // The list is stored by reference, so errors the textBlock adds later appear on the next
        // redraw.
        this.ErrorIndexes = errorIndexes;
    }

    public void UpdateBlockText()
    {
        blockText.text = Text;

        string untypedColorString = ColorUtility.ToHtmlStringRGBA(TypeBlockManager.instance.untypedColor);
        string correctColorString = ColorUtility.ToHtmlStringRGBA(TypeBlockManager.instance.correctColor);
        string errorColorString = ColorUtility.ToHtmlStringRGBA(TypeBlockManager.instance.incorrectColor);

        List<string> colorList = new List<string>();
        foreach (int i in Enumerable.Range(0, Text.Length))
        {
            colorList.Add("<color=#" + untypedColorString + ">");
        }

        // Characters before the typed count are first marked correct, then error indexes overwrite
        // them, so the error colour wins.
        for (int i = 0; i < CurrentIndex; i++)
        {
            colorList[i] = "<color=#" + correctColorString + ">";
        }

        foreach (int n in ErrorIndexes)
        {
            colorList[n] = "<color=#" + errorColorString + ">";
        }

        var outputString = "";
        foreach (int i in Enumerable.Range(0, Text.Length))
        {
            // Each character gets its own opening colour tag, and a single closing tag ends the
            // string.
            outputString += colorList[i] + Text[i].ToString();
        }

        blockText.text = outputString + "</color>";
    }
}
