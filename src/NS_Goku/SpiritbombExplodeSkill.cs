/*
 * Detonates the spirit bomb projectile that SpiritbombHandler is tracking. On entry the
 * projectile's motion is frozen and the explode animation and voice play. If no projectile exists,
 * the finished flag is set at once and the state returns to the main state. Otherwise, after one
 * second of state age, the camera shakes, the server triggers the explosion, and the handler's
 * reference is cleared. The next FixedUpdate on the authority then returns to the main state. The
 * owner's character is held still throughout.
 */
using EntityStates;
using RoR2;
using RoR2.Projectile;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_Goku
{
    public class SpiritbombExplodeSkill : CharacterModSkillState
    {
        public const string SkillName = "Spirit Bomb Explode";

        public const float BaseKiCost = 60;
        public const float spiritBombExplosionTime = 1f;
        public const float minTimeRequired = 3f;

        private SpiritbombHandler m_spiritbombHandler;

        private bool m_hasSpiritbombFinished;


        private string m_explodeAnimName = "Spiritbomb_Skill_2";

        public static string GetSkillDescription()
        {
            return CharacterMainPlugin.CreateKiCostDescription(BaseKiCost.ToString("n0")) 
                + "\nExplodes an existing spirit bomb!" 
                + "\n" + CharacterMainPlugin.ColorText("*Only used when Spirit Bomb selected!", CharacterMainPlugin.EXTRAINFO_HEX_COLOUR);
        }
        
        /// <summary>
        /// Stops the projectile from moving by turning off its velocity-over-lifetime and post-fire
        /// updates and zeroing its rigidbody velocity, so it explodes where it is.
        /// </summary>
        public void AttemptExplodeSpiritBomb()
        {
            CharacterMainPlugin.DebugLog("SpiritbombExplodeSkill | AttemptExplodeSpiritBomb() Called!");

            if (m_spiritbombHandler != null && m_spiritbombHandler.m_currentSpiritBombProjectile != null)
            {
                if (this.isAuthority)
                {
                    PlayAnimationNetworked(m_explodeAnimName, 0f, 1);
                }

                m_spiritbombHandler.m_currentSpiritBombProjectile.GetComponent<ProjectileSimple>().enableVelocityOverLifetime = false;
                m_spiritbombHandler.m_currentSpiritBombProjectile.GetComponent<ProjectileSimple>().updateAfterFiring = false;
                m_spiritbombHandler.m_currentSpiritBombProjectile.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 0f);
                CharacterMainPlugin.PlayVoiceSoundEvent(this.characterBody.gameObject, Sounds.spiritbomb_explode_voice, 100);
            }
            else
            {
                CharacterMainPlugin.DebugLog("AttemptExplodeSpiritBomb(); Something went wrong, Aborting...");
                m_hasSpiritbombFinished = true;
            }
        }

        /// <summary>
        /// The camera shake comes first because it reads the projectile's position, which is
        /// cleared right after. Only the server triggers the explosion, but every instance clears
        /// its reference, so a later call will not reach this projectile.
        /// </summary>
        public void DelayedSpiritBombExplosion()
        {
            DoSpiritbomExplosionCameraShake();

            if (NetworkServer.active)
            {
                m_spiritbombHandler.m_currentSpiritBombProjectile.TriggerExploision();
            }

            m_spiritbombHandler.m_currentSpiritBombProjectile = null;

            if(this.isAuthority)
            {
                PlayAnimationNetworked(IdleUpperAnimationStateName, 0f, 1);
            }
        }

        public void DoSpiritbomExplosionCameraShake()
        {
            if (m_spiritbombHandler.m_currentSpiritBombProjectile != null)
            {
                float shakeRadius = 400;

                Wave wave = new Wave
                {
                    amplitude = Mathf.Min(m_spiritbombHandler.m_latestScaleValue, 3),
                    frequency = 180,
                    cycleOffset = 0,
                };
                GameObject go = ShakeEmitter.CreateSimpleShakeEmitter(m_spiritbombHandler.m_currentSpiritBombProjectile.transform.position, wave, 1.1f, shakeRadius * m_spiritbombHandler.m_latestScaleValue, false).gameObject;
                // The emitter object is removed after 5 s, well after the 1.1 s shake.
                Object.Destroy(go, 5);
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();

            m_spiritbombHandler = this.GetComponent<SpiritbombHandler>();
            // Clears the inherited m_canBeStunned flag for the length of this state.
            m_canBeStunned = false;

            AttemptExplodeSpiritBomb();
        }

        public override void Update()
        {
            base.Update();

            // Runs once, the first frame after one second of state age, and sets the flag that
            // FixedUpdate uses to leave the state.
            if (!m_hasSpiritbombFinished && fixedAge > spiritBombExplosionTime)
            {
                DelayedSpiritBombExplosion();
                m_hasSpiritbombFinished = true;
            }

            //stop character from moving while skill is being used
            if(this.isAuthority)
            {
                characterMotor.velocity = Vector3.zero;
            }
        }

        public override void FixedUpdate() 
        {
            base.FixedUpdate();
            if (this.isAuthority && m_hasSpiritbombFinished)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            if (this.isAuthority)
            {
                m_hasSpiritbombFinished = false;
                base.characterMotor.useGravity = true;
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Vehicle;
        }
    }
}
