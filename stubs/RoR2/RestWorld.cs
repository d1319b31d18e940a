// Stand-in for the rest of Risk of Rain 2's game code the mod uses (RoR2 assembly): camera shake, the components cache,
// navigation graph types.
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    public struct Wave
    {
        public float amplitude;
        public float frequency;
        public float cycleOffset;
    }

    // A camera shake source: lives for its duration around its position.
    public class ShakeEmitter : MonoBehaviour
    {
        public Wave wave;
        public float duration;
        public float radius;
        public bool amplitudeTimeDecay;
        private float m_age;

        public static ShakeEmitter CreateSimpleShakeEmitter(Vector3 position, Wave wave, float duration, float radius, bool amplitudeTimeDecay)
        {
            GameObject emitterObject = new GameObject("ShakeEmitter");
            emitterObject.transform.position = position;
            ShakeEmitter emitter = emitterObject.AddComponent<ShakeEmitter>();
            emitter.wave = wave;
            emitter.duration = duration;
            emitter.radius = radius;
            emitter.amplitudeTimeDecay = amplitudeTimeDecay;
            return emitter;
        }

        private void Update()
        {
            m_age += Time.deltaTime;
            if (m_age >= duration)
            {
                Object.Destroy(gameObject);
            }
        }
    }

    public static class GetComponentsCache<T>
    {
        public static List<T> GetGameObjectComponents(GameObject gameObject)
        {
            return new List<T>(gameObject.GetComponents<T>());
        }
    }
}

namespace RoR2.Navigation
{
    public class MapNodeGroup : MonoBehaviour
    {
        public enum GraphType { Ground }
    }
}
