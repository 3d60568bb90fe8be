/*
 * Runs the robot's round cycle as a chain of public flags, one step per Update. The robot first
 * descends from the start point to the end point. When failedState is set, the floor opens and the
 * failure animation plays. Once the floor animator reaches a state tagged "open", the robot falls
 * to the fall point and is put back at the start. The camera then pans down to cameraYvalue and
 * back up to its original height, switching the machine animation on and off along the way.
 * Finally the descent restarts and GameManager.instance.RestartGame is called.
 */
using UnityEngine;

public class RobotManagerScript : MonoBehaviour
{
    public GameObject robot;
    public GameObject startPoint;
    public GameObject endPoint;
    /// <summary>
    /// Starts true, so the robot drops into place on the first frames.
    /// </summary>
    public bool moveToEnd = true;

    public GameObject fallPoint;
    /// <summary>
    /// This one vertical speed drives both the entry descent and the fall through the floor.
    /// </summary>
    public float fallSpeed = -10f;
    public Camera myCamera;
    public GameObject cameraPoint;
    /// <summary>
    /// The lowest camera height in the pan. With the default fall speed of -1, going from y 0 down
    /// to -1.2 takes 1.2 seconds.
    /// </summary>
    public float cameraYvalue = -1.2f;
    public float cameraFallSpeed = -1.0f;
    private float cameraYpos;

    public GameObject floor;
    private Animator controllerFloor;

    public GameObject machine;
    public Animator controllerMachine;

    public bool moveToFall;
    public bool cameraFall;
    public bool cameraRise;
    private float currentXpos;
    private float currentYpos;
    private Animator controllerRobot;
    public bool laughingState;
    public bool failedState;
    private SpriteRenderer robotRender;

    // Start is called before the first frame update
    void Start()
    {
        // robot 
        robot.transform.position = startPoint.transform.position;
        currentXpos = robot.transform.position.x;
        currentYpos = robot.transform.position.y;

        // camera
        cameraPoint.transform.position = myCamera.transform.position;
        // The line above stores the camera's starting position in cameraPoint, which the upward
        // pan later uses as its target.
        cameraYpos = myCamera.transform.position.y;

        controllerRobot = robot.GetComponent<Animator>();
        controllerFloor = floor.GetComponent<Animator>();
        controllerMachine = machine.GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // flow
        controllerRobot.SetBool("isLaughing", laughingState);

        // move to end point and return to idle state
        if(moveToEnd)
        {
            float newYpos = currentYpos + fallSpeed * Time.deltaTime;
            robot.transform.position = new Vector3(currentXpos, newYpos, 0);
            currentYpos = newYpos;

            // Arrival compares y only, and the overshoot is not clamped.
            if (currentYpos <= endPoint.transform.position.y)
            {
                moveToEnd = false;
                controllerRobot.SetBool("isFailure", false);
                controllerRobot.SetBool("isLaughing", false);
            }
        }

        // open floor and play failure animation
        if (failedState)
        {
            // These are set again every frame until the floor animator reports its "open" state.
            controllerFloor.SetBool("open", true);
            controllerRobot.SetBool("isFailure", true);
        }

        // wait for floor to open
        if (controllerFloor.GetCurrentAnimatorStateInfo(0).IsTag("open") && failedState)
        {
            // Clearing failedState here ensures the fall starts only once.
            moveToFall = true;
            failedState = false;
        }
        //falling
        if (moveToFall)
        {
            float newYpos = currentYpos + fallSpeed * Time.deltaTime;
            robot.transform.position = new Vector3(currentXpos, newYpos, 0);
            currentYpos = newYpos;

            //prepare for respawn
            if (currentYpos <= fallPoint.transform.position.y)
            {
                moveToFall = false;
                // The robot is put back at the start point, so the next descent begins from there.
                robot.transform.position = startPoint.transform.position;
                currentXpos = robot.transform.position.x;
                currentYpos = robot.transform.position.y;
                // Starts the camera pan, and turns the machine animation on for its duration.
                cameraFall = true;
                controllerMachine.SetBool("isOn", true);
            }
        }

        // camera cutscene
        // go down
        if(cameraFall)
        {
            // move camera down and stop the machine
            float newCameraYpos = cameraYpos + cameraFallSpeed * Time.deltaTime;
            // The x and z values are fixed here, so any other camera x or z is overwritten during
            // the pan.
            myCamera.transform.position = new Vector3(0.74f, newCameraYpos, -10);
            cameraYpos = newCameraYpos;

            // The machine is switched off once the camera passes y 0, which can happen before the
            // lowest point is reached.
            if(cameraYpos <= 0.0f)
            {
                controllerMachine.SetBool("isOn", false);
            }

            // switch state to cameraRise
            if(cameraYpos <= cameraYvalue)
            {
                // The camera always switches straight to rising once it hits the lowest point.
                cameraFall = false;
                cameraRise = true;
            }
        }

        // go up
        if(cameraRise)
        {
            // The sign is flipped, so the camera rises at the same speed it fell.
            float newCameraYpos = cameraYpos + cameraFallSpeed * -1 * Time.deltaTime;
            myCamera.transform.position = new Vector3(0.74f, newCameraYpos, -10);
            cameraYpos = newCameraYpos;

            // The position is snapped exactly to the stored height to remove any overshoot.
            if (cameraYpos >= cameraPoint.transform.position.y)
            {
                //ensure end pos
                myCamera.transform.position = new Vector3(0.74f, cameraPoint.transform.position.y, -10);

                // reset others
                cameraRise = false;
                // Restarts the entry descent and closes the floor for the next round.
                moveToEnd = true;
                controllerFloor.SetBool("open", false);

                // restart game
                GameManager.instance.RestartGame();
            }
        }
    }
}
