/*
 * Runs the duo final Kamehameha state with a charge effect. The effect appears once the state is
 * more than three seconds old, follows the midpoint of the hands each frame, and is destroyed when
 * the state exits.
 */
using EntityStates;
using NS_KingModUtilities;
using RoR2;
using UnityEngine;

namespace NS_Goku {
    public class DuoFinalKamehamehaSkill_Goku : DuoFinalKamehamehaSkill {
        #region Properties

        private bool m_spawnedChargeFX;

        #endregion

        #region Main State

        public override void OnEnter() {
            base.OnEnter();
        }

        void SpawnChargeFX() {
            currentChargeFX = MainPlugin.SpawnFX(GokuAssets
                .GodFistKamehamehaChargeFX, Vector3.zero, Quaternion.identity, -1);
        }

        //handJoint of both hands for Goku is at his "neck",
        //instead of his hand (since they're both together).
        protected override Vector3 GetMoveToPositionOffset() {
            // The offset keeps the base magnitude but points the opposite way.
            return base.GetMoveToPositionOffset() * -1;
        }

        public override void Update() {
            base.Update();
            // m_spawnedChargeFX limits this to one spawn per state, and only after fixedAge passes
            // 3 seconds.
            if (!m_spawnedChargeFX && fixedAge > 3f) {
                m_spawnedChargeFX = true;
                SpawnChargeFX();
            }

            // Unity's implicit bool check also fails for a destroyed object, so nothing tries to
            // move the effect before it spawns or after OnExit.
            if (currentChargeFX && HasValidHandBones())
                currentChargeFX.transform.position = GetCentreHandsPosition();
        }

        public override void OnExit() {
            base.OnExit();
            
            if (currentChargeFX) Destroy(currentChargeFX);
            currentChargeFX = null;
        }
        #endregion
    }
}
