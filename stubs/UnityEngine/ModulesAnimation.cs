// Stand-in for Unity's animation module (UnityEngine.AnimationModule): an Animator whose state per layer,
// time in state and parameters are plain readable state; clip lengths come from the placeholder model.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HumanBodyBones
    {
        Hips,
        Chest,
        LeftHand,
        RightHand
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;
        public float normalizedTime;
        public float length;

        public bool IsName(string name)
        {
            return m_name != null && (m_name == name || name.EndsWith("." + m_name));
        }
    }

    public class Animator : Behaviour
    {
        public class LayerState
        {
            public string state;
            public float time;
        }

        // The placeholder model's `clip <Name> <seconds>` lines.
        public AnimationClip[] clips = new AnimationClip[0];
        public Dictionary<string, object> parameters = new Dictionary<string, object>();
        public List<LayerState> layers = new List<LayerState>();

        // A copy starts with its own state.
        private void Awake()
        {
            parameters = new Dictionary<string, object>();
            layers = new List<LayerState>();
        }

        private void Update()
        {
            foreach (LayerState layer in layers)
            {
                layer.time += Time.deltaTime;
            }
        }

        private LayerState Layer(int layer)
        {
            if (layer < 0)
            {
                layer = 0;
            }
            while (layers.Count <= layer)
            {
                // A layer starts in its default state: the first clip of the model on the base layer.
                layers.Add(new LayerState { state = layers.Count == 0 ? clips.FirstOrDefault()?.name : null });
            }
            return layers[layer];
        }

        public float ClipLength(string stateName)
        {
            foreach (AnimationClip clip in clips)
            {
                if (string.Equals(clip.name, stateName, System.StringComparison.OrdinalIgnoreCase))
                {
                    return clip.length;
                }
            }
            return 1f;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get
            {
                return new RuntimeAnimatorController { animationClips = clips };
            }
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            LayerState s = Layer(layer);
            s.state = stateName;
            s.time = normalizedTime * ClipLength(stateName);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset = 0f)
        {
            // The transition duration is ignored: the state is entered at once at the offset.
            // Unity blends into it over the given duration.
            Play(stateName, layer, normalizedTimeOffset);
        }

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer)
        {
            Play(stateName, layer, 0f);
        }

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            parameters[name] = value;
        }

        public void SetTrigger(string name)
        {
            // The trigger stays true until it is set again. In Unity, a transition that consumes a
            // trigger resets it.
            parameters[name] = true;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            LayerState s = Layer(layerIndex);
            float length = ClipLength(s.state);
            return new AnimatorStateInfo { m_name = s.state, length = length, normalizedTime = s.time / length };
        }

        // A state change takes effect at once: no layer is ever in a transition.
        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            LayerState s = Layer(layerIndex);
            if (s.state == null)
            {
                return new AnimatorClipInfo[0];
            }
            return new[] { new AnimatorClipInfo { clip = new AnimationClip { name = s.state, length = ClipLength(s.state) } } };
        }

        // The bone is the model's child object named like the bone (e.g. "RightHand", or "mixamorig:RightHand").
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            string bone = humanBoneId.ToString();
            foreach (Transform t in GetComponentsInChildren<Transform>(true))
            {
                if (t.name == bone || t.name.EndsWith(":" + bone))
                {
                    return t;
                }
            }
            return null;
        }
    }
}
