/*
 * Plays the intro cutscene once another script sets beginIntroCutscene. The scientist walks from
 * the start point to the end point and starts talking, and the text bubble is shown. Once the
 * bubble's animator has passed a state tagged "speech" and then reaches one tagged "empty", the
 * bubble is hidden. The scientist then walks back, and GameManager.instance.StartGame is called.
 * Each Update moves one step along this sequence, using the moveToEnd, moveToStart and spoke
 * flags.
 */
using UnityEngine;

public class IntroCutSceneScript : MonoBehaviour
{
    public GameObject scientist;
    public GameObject textbubble;
    public GameObject startPoint;
    public GameObject endPoint;
    public GameObject bubblePoint;
    /// <summary>
    /// Units per second along x. The arrival check uses &lt;=, so the end point must lie in the
    /// direction this sign moves; with the default of -1, that means to the left of the start.
    /// </summary>
    public float walkSpeed = -1.0f;
    public bool beginIntroCutscene;
    private bool moveToEnd;
    private bool moveToStart;
    /// <summary>
    /// Tracked here rather than read back from the transform, because every frame rewrites the
    /// position with z set to 0.
    /// </summary>
    private float currentXpos;
    private float currentYpos;
    private Animator controllerScientist;
    private Animator controllerBubble;
    /// <summary>
    /// Keeps the "empty" check from firing before any speech has played, so the walk back only
    /// starts after the bubble has talked.
    /// </summary>
    private bool spoke;

    public bool introCutsceneOver;

    // Start is called before the first frame update
    void Start()
    {
        scientist.transform.position = startPoint.transform.position;
        currentXpos = scientist.transform.position.x;
        currentYpos = scientist.transform.position.y;

        Vector3 temp = bubblePoint.transform.position;
        textbubble.transform.position = new Vector3(temp.x, temp.y, 1);

        controllerScientist = scientist.GetComponent<Animator>();
        controllerBubble = textbubble.GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // start Cutscene
        if (beginIntroCutscene)
        {
            // Clearing the trigger in the same frame means the cutscene starts only once per
            // request.
            moveToEnd = true;
            moveToStart = false;
            beginIntroCutscene = false;
        }

        // walk towards the end point
        if(moveToEnd)
        {
            // With the default speed of -1 and a deltaTime of 0.02, x drops by 0.02 this frame.
            float newXpos = currentXpos + walkSpeed * Time.deltaTime;
            scientist.transform.position = new Vector3(newXpos,currentYpos, 0);
            currentXpos = newXpos;

            // The overshoot is not clamped, so the scientist stops at most one step past the end
            // point.
            if (currentXpos <= endPoint.transform.position.x)
            {
                moveToEnd = false;
                controllerScientist.SetBool("talk", true);
                Vector3 temp = bubblePoint.transform.position;
                textbubble.transform.position = new Vector3(temp.x, temp.y, 0);
                textbubble.SetActive(true);
                controllerBubble.SetBool("isTalking", true);
            }
        }

        // wait for speech
        if (controllerBubble.GetCurrentAnimatorStateInfo(0).IsTag("speech"))
        {
            // Cleared once speech has begun, so the bubble animator can go on to its "empty"
            // state.
            controllerBubble.SetBool("isTalking", false);
            spoke = true;
        }

        // stop speech and empty bubble
        if (controllerBubble.GetCurrentAnimatorStateInfo(0).IsTag("empty") && spoke)
        {
            spoke = false;
            textbubble.SetActive(false);
            Vector3 temp = bubblePoint.transform.position;
            textbubble.transform.position = new Vector3(temp.x, temp.y, 1);
            moveToStart = true;
            controllerScientist.SetBool("talk", false);
        }

        // walk back to the start point
        if (moveToStart)
        {
            // The sign is flipped, so the walk back uses the same speed in the opposite direction:
            // +1 per second with the default.
            float newXpos = currentXpos + walkSpeed * -1 * Time.deltaTime;
            scientist.transform.position = new Vector3(newXpos, currentYpos, 0);
            currentXpos = newXpos;

            if (currentXpos >= startPoint.transform.position.x)
            {
                moveToStart = false;
                introCutsceneOver = true;
                // moveToStart was cleared just above, so StartGame runs only once per cutscene.
                GameManager.instance.StartGame();
            }
        }
    }
}
