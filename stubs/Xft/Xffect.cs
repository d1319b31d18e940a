// Stand-in for the Xffect effect library (Xft): the effect settings the mod changes, as plain fields.
using UnityEngine;

namespace Xft
{
    public class XffectComponent : MonoBehaviour
    {
        public float Scale = 1f;
    }

    public class EffectLayer : MonoBehaviour
    {
        public Color Color1;
        public float MaxScaleCalue = 1f;
    }
}
