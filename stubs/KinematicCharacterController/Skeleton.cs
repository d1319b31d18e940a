// Stand-in for KinematicCharacterController (the character motor library RoR2 uses).
namespace KinematicCharacterController
{
    public class KinematicCharacterMotor : UnityEngine.MonoBehaviour { }
}
