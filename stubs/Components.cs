// Stands in for the Unity engine: the Animator, the AudioSource, the Camera and the sprite
// renderer. Nothing is drawn or heard; the animator's states and the audio's time run for real.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The state machines live in controller assets that the repository does not have; in their
    /// place the scene gives the animator its transitions. States are named by their tags, and
    /// the first state is untagged ("").
    /// </summary>
    public class Animator : Component
    {
        private readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        private readonly List<(string from, string to, string parameter, bool value, float exitTime)> transitions =
            new List<(string, string, string, bool, float)>();
        private string state = "";
        private float timeInState;

        /// <summary>
        /// from leads to to once the bool parameter has value (no parameter: no condition) and
        /// exitTime seconds have passed in from, where the asset would wait for a clip.
        /// </summary>
        public void AddTransition(string from, string to, string parameter, bool value, float exitTime = 0)
        {
            transitions.Add((from, to, parameter, value, exitTime));
        }

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(state);
        }

        internal override void EngineUpdate()
        {
            timeInState += Time.deltaTime;
            foreach (var t in transitions)
            {
                if (t.from == state && timeInState >= t.exitTime
                    && (t.parameter == null || parameters.GetValueOrDefault(t.parameter) == t.value))
                {
                    state = t.to;
                    timeInState = 0;
                    return;
                }
            }
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string tag;

        internal AnimatorStateInfo(string tag)
        {
            this.tag = tag;
        }

        public bool IsTag(string tag)
        {
            return this.tag == tag;
        }
    }

    /// <summary>
    /// A silent placeholder of a given length in seconds.
    /// </summary>
    public class AudioClip : Object
    {
        public float length { get; }

        public AudioClip(float length)
        {
            this.length = length;
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        public float time;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            time = 0;
        }

        // A clip stops at its end unless it loops.
        internal override void EngineUpdate()
        {
            if (!isPlaying)
            {
                return;
            }
            time += Time.deltaTime;
            if (time >= clip.length)
            {
                time = loop ? time - clip.length : 0;
                isPlaying = loop;
            }
        }
    }

    public class Camera : Component
    {
    }

    public class SpriteRenderer : Component
    {
    }
}
