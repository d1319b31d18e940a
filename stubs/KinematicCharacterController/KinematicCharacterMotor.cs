// Stand-in for KinematicCharacterController (the character motor library RoR2 uses): the motor RoR2's CharacterMotor drives.
using UnityEngine;
namespace KinematicCharacterController
{
    public class KinematicCharacterMotor : MonoBehaviour
    {
        // Read by RoR2.CharacterMotor: while set, the next motor step does not snap the character to the ground.
        internal bool mustUnground;

        public void ForceUnground()
        {
            mustUnground = true;
        }

        public void SetPosition(Vector3 position, bool bypassInterpolation = true)
        {
            transform.position = position;
        }

        public void RebuildCollidableLayers()
        {
            // The stand-in's motor only collides with the ground plane, so there are no layers to rebuild.
        }
    }
}
