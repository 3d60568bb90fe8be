using UnityEngine;

/// <summary>
/// Swaps music slow -&gt; transition -&gt; fast on speedUpStart, and fast -&gt; slow on
/// speedDownStart, advancing one step per frame.
/// </summary>
public class MusicManagerScript : MonoBehaviour
{
    public AudioSource audioSource_slow;
    public AudioSource audioSource_transition;
    public AudioSource audioSource_fast;
    public bool speedUpStart;
    public bool speedDownStart;
    private int step = 0;
    private int stepSlow = 0;
    private bool interupted;

    // Start is called before the first frame update
    void Start()
    {
        
    }
    void Update()
    {
        //Interupt both just in case
        if (speedUpStart && speedDownStart)
        {
            speedDownStart = false;
            speedUpStart = false;
            interupted = true;
        }

        // if interupted by restart during start
        if(interupted)
        {
            if (step == 0 || step == 1)
            {
                audioSource_slow.Play();
                audioSource_slow.loop = true;
                step = 0;
                interupted = false;
            }
            else if (!audioSource_transition.isPlaying)
            {
                audioSource_slow.Play();
                audioSource_slow.loop = true;
                step = 0;
                interupted = false;
            }
        }

        //play speedUP
        if (speedUpStart && step == 0)
        {   // set step = 1 and set slow_audio loop to false

            // Turning loop off lets the current slow clip finish naturally; step 1 waits for that
            // end before the transition.
            audioSource_slow.loop = false;
            step = 1;
        }
        else if (!audioSource_slow.isPlaying && step == 1)
        {   // set step = 2 and play transition sound

            audioSource_transition.Play();
            step = 2;
        }
        else if(!audioSource_transition.isPlaying && step == 2)
        {   // play fast music and set fast to loop, set step = 0
            audioSource_fast.Play();
            audioSource_fast.loop = true;

            speedUpStart = false;
            step = 0;
        }

        //play speedDown
        if (speedDownStart && stepSlow == 0)
        {   // set stepSlow = 1 and set fast_audio loop to false

            // Same pattern: the fast clip plays out before slow music resumes.
            audioSource_fast.loop = false;
            stepSlow = 1;
        }
        else if (!audioSource_fast.isPlaying && stepSlow == 1)
        {   // play slow music and set slow to loop
            audioSource_slow.Play();
            audioSource_slow.loop = true;

            speedDownStart = false;
            stepSlow = 0;
        }
    }
}
