// Stand-in for the Unity engine's Animator, StateMachineBehaviour and audio (UnityEngine): the
// animator records the states and parameters the code sets and, as clips would, sends the
// animation events the host registers for a state to its object after their time. Audio sources
// hold their clip and play state; nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>What is known of a state when it is entered.</summary>
    public struct AnimatorStateInfo
    {
        public int shortNameHash;
        public float length;
        public float normalizedTime;
        public bool IsName(string name) { return shortNameHash == Animator.StringToHash(name); }
    }

    /// <summary>A script on an animator state.</summary>
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>Plays named states per layer; fires the host's registered events and state scripts.</summary>
    public class Animator : Behaviour
    {
        /// <summary>An animation event: the method sent to the object this long into the state.</summary>
        public class StateEvent { public string state; public float time; public string method; }

        public float speed = 1f;
        public bool applyRootMotion;
        /// <summary>Events the host registers, as the clips of each state would hold them.</summary>
        public List<StateEvent> events = new List<StateEvent>();
        /// <summary>Scripts on states, keyed by state name ("" = every state).</summary>
        public Dictionary<string, List<StateMachineBehaviour>> stateScripts = new Dictionary<string, List<StateMachineBehaviour>>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        Dictionary<int, string> states = new Dictionary<int, string>();
        Dictionary<int, float> stateTimes = new Dictionary<int, float>();
        Dictionary<int, float> transitionEnds = new Dictionary<int, float>();

        public static int StringToHash(string name) { return name.GetHashCode(); }

        /// <summary>The state now playing on a layer (stand-in only: for the host and tests).</summary>
        public string CurrentState(int layer = 0) { return states.TryGetValue(layer, out string s) ? s : null; }

        public void Play(string stateName) { Play(stateName, 0); }
        public void Play(string stateName, int layer) { Enter(stateName, layer, 0f); }
        public void CrossFadeInFixedTime(string stateName, float transitionDuration) { Enter(stateName, 0, transitionDuration); }
        public void CrossFadeInFixedTime(string stateName, float transitionDuration, int layer) { Enter(stateName, layer < 0 ? 0 : layer, transitionDuration); }
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Enter(stateName, 0, normalizedTransitionDuration); }

        void Enter(string stateName, int layer, float transition)
        {
            states[layer] = stateName;
            stateTimes[layer] = 0f;
            transitionEnds[layer] = transition;
            AnimatorStateInfo info = new AnimatorStateInfo { shortNameHash = StringToHash(stateName) };
            foreach (string key in new[] { "", stateName })
                if (stateScripts.TryGetValue(key, out List<StateMachineBehaviour> list))
                    foreach (StateMachineBehaviour smb in list.ToArray()) smb.OnStateEnter(this, info, layer);
        }

        void Update()
        {
            foreach (int layer in new List<int>(states.Keys))
            {
                if (!states.ContainsKey(layer)) continue;
                string state = states[layer];
                float before = stateTimes[layer];
                float after = before + Time.deltaTime * speed;
                stateTimes[layer] = after;
                foreach (StateEvent e in events.ToArray())
                    if (e.state == state && (e.time > before || (before == 0f && e.time == 0f)) && e.time <= after)
                    {
                        if (states[layer] != state) break;
                        gameObject.SendMessage(e.method, SendMessageOptions.DontRequireReceiver);
                    }
            }
        }

        public bool IsInTransition(int layerIndex)
        {
            return stateTimes.TryGetValue(layerIndex, out float t) && transitionEnds.TryGetValue(layerIndex, out float end) && t < end;
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string s = CurrentState(layerIndex) ?? "";
            return new AnimatorStateInfo { shortNameHash = StringToHash(s), normalizedTime = stateTimes.TryGetValue(layerIndex, out float t) ? t : 0f };
        }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
        public void SetTrigger(string name) { bools[name] = true; }
        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }
        public float GetLayerWeight(int layerIndex) { return layerWeights.TryGetValue(layerIndex, out float w) ? w : layerIndex == 0 ? 1f : 0f; }
        public void Rebind() { states.Clear(); stateTimes.Clear(); }
    }

    /// <summary>A sound asset (its length only).</summary>
    public class AudioClip : Object
    {
        public float length = 1f;
    }

    /// <summary>Plays a clip: holds its clip, volume, pitch and loop; a non-looping clip ends after its length.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public bool mute;
        public float spatialBlend;
        public float time;
        bool playing;
        public bool isPlaying { get { return playing; } }

        public void Play() { playing = clip != null; time = 0f; }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }

        void Update()
        {
            if (!playing) return;
            time += Time.unscaledDeltaTime * Mathf.Abs(pitch);
            if (time >= clip.length)
            {
                if (loop) time = 0f;
                else playing = false;
            }
        }
    }

    /// <summary>The listener of the scene.</summary>
    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }
}
