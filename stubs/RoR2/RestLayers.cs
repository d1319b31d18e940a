// Stand-in for Risk of Rain 2's LayerIndex (RoR2 assembly): the game's physics layers by name, as layer numbers and masks.
using UnityEngine;

namespace RoR2
{
    public struct LayerIndex
    {
        public int intVal;

        public LayerMask mask => 1 << intVal;

        private static LayerIndex Get(string layerName) => new LayerIndex { intVal = LayerMask.NameToLayer(layerName) };

        public static readonly LayerIndex defaultLayer = Get("Default");
        public static readonly LayerIndex world = Get("World");
        public static readonly LayerIndex entityPrecise = Get("EntityPrecise");
        public static readonly LayerIndex fakeActor = Get("FakeActor");
    }
}
