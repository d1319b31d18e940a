/*
 * Runs a charged skill state and the projectile it fires. While charging, the state floats the
 * character, drains Ki at a rate that grows with charge, and grows a charge effect overhead. On
 * release it fires a slow projectile whose damage and size follow the charge. The state and the
 * projectile share a SpiritbombHandler on the owner. FireSpiritbomb sends the scale out over
 * network calls. The projectile reads the handler's latest scale once its owner is known and
 * registers itself, so a later cast can remove the old bomb without exploding it.
 */
using BepInEx;
using BepInEx.Configuration;
using EntityStates;
using KinematicCharacterController;
using MiniRpcLib;
using MiniRpcLib.Action;
using NS_Goku;
using R2API;
using RoR2;
using RoR2.Navigation;
using RoR2.Networking;
using RoR2.Orbs;
using RoR2.Projectile;
using RoR2.Skills;
using R2API.Utils;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using static NS_Goku.CharacterMainPlugin;
using static UnityEngine.ParticleSystem;


namespace NS_Goku
{ 
    /// <summary>
    /// A charge phase runs in Update on the authority until CanFireSpiritbomb passes;
    /// FireSpiritbomb then sets both helper flags at once, so the next FixedUpdate returns the
    /// machine to its main state.
    /// </summary>
    public class SpiritbombSkill : CharacterModSkillState
    {
        #region Definitions
        #region Public
        public const string SkillName = "Spirit Bomb";

        public const string SpiritbombProjectileName = "SpiritbombProjectile";

        public const float BaseKiCost = 60f;

        /// <summary>
        /// Seconds of charge before release is allowed; also the time the charge effect takes to
        /// grow to full size and the time after which non-authority peers leave the state.
        /// </summary>
        public const float spiritbombMinChargeTime = 3f;

        /// <summary>
        /// Hard cap on charging; also the duration passed to StartAimMode.
        /// </summary>
        public const float spiritbombMaxChargeTime = 100f;

        /// <summary>
        /// Seconds the projectile lives, applied to ProjectileSimple in OnEnable.
        /// </summary>
        public const float spiritbombLifetime = 25f;

        /// <summary>
        /// Multiplied by the charge scale to size the proximity beam range and the blast radius,
        /// and to raise the hold position as the ball grows.
        /// </summary>
        public const float spiritbombBaseCollisionRadius = 4f;

        /// <summary>
        /// Starting damage multiplier before any extra charge; GetTotalSpiritbombDamageMult adds
        /// spiritbombDamageChargeAddMult per point of charge multiplier above 1.
        /// </summary>
        public const float spiritbombBaseDamageMult = 18f;

        public const float spiritbombDamageChargeAddMult = 6f;

        public const float spiritbombMinSpeed = 6.5f;

        public const float cameraPosIncreaseMult = 1.25f;

        /// <summary>
        /// Coefficient for each proximity lightning hit, relative to the projectile's damage.
        /// </summary>
        public const float m_proximityDamageMult = 0.2f;

        /// <summary>
        /// Seconds between proximity lightning attacks.
        /// </summary>
        public const float m_proximityDamageFrequency = 0.5f;

        public const float m_proximityRangeMult = 1.25f;

        /// <summary>
        /// Ki drained per second at a charge multiplier of 1; addKiDrainPerSecond is added per
        /// point above that.
        /// </summary>
        public const float baseKiDrainPerSecond = 10f;

        public const float addKiDrainPerSecond = 40f;

        #endregion Public

        #region Private
        //Visual
        private Vector3 m_currentSpiritBombHoldPosition;
        /// <summary>
        /// Height above the character where the charge ball is held before scale lifts it further.
        /// </summary>
        private const float m_baseHoldPositionY = 6f;

        //Running
        private GameObject m_currentChargeFX;
     
        /// <summary>
        /// Set only on the authority and restored in OnExit, because Update multiplies it rather
        /// than the live camera value.
        /// </summary>
        private Vector3 m_originalCameraPosition;
         
        //Helper Bools
        private bool m_hasSpiritbombFired;
        /// <summary>
        /// Checked in FixedUpdate to leave the state once the bomb has been fired.
        /// </summary>
        private bool m_hasSpiritbombFinished;

        /// <summary>
        /// Voice flags; the ready line is skipped if either plea line was started.
        /// </summary>
        private bool m_saidSpiritBombReadyVoiceLine;
        private bool m_saidSpiritBombPleaVoiceLine;
        private bool m_saidSpiritBombPleaLongVoiceLine;

        /// <summary>
        /// Sound IDs are kept so StopSoundEvent can end these loops on fire and on exit.
        /// </summary>
        private uint m_spiritbombChargeSoundEventID;
        private uint m_spiritbombPleaSoundEventID;


        //Misc.
        private SpiritbombHandler m_spiritbombHandler;

        #region Skill Walk Values
        private string m_chargeAnimName = "Spiritbomb_Skill_0";
        private string m_fireAnimName = "Spiritbomb_Skill_1";
        #endregion Skill Walk Values
        #endregion Private

        #region Base Stats
        public float spiritbombCoeff = 0.5f;
        #endregion Base Stats
        #endregion Definitions

        /// <summary>
        /// Builds tooltip text from the constants; the explode part reads its Ki cost from
        /// SpiritbombExplodeSkill.
        /// </summary>
        public static string GetSkillDescription()
        {
            return CreateKiCostDescription(BaseKiCost.ToString("n0")) +
                "\nCharge and unleash a Spirit Bomb," +
                " Dealing " +
                CreateDamageDescription(GetDisplayProximityDamage()) + " per " +
                m_proximityDamageFrequency.ToString("n1") +
                " seconds to enemies within it!" +
                " \n" +
                "Consume additional Ki" +
                " and increase overall damage by " +
                CreateDamageDescription(GetDisplayDamagePerCharge()) +
                " per second of charging!" +
                "\n" + ColorText("Ki consumption gradually increases the longer you charge!", EXTRAINFO_HEX_COLOUR) + "\n\n" +
                ColorText("Once unleashed, For an additional ", EXTRAINFO_HEX_COLOUR) +
                ColorText(SpiritbombExplodeSkill.BaseKiCost.ToString() + " Ki", KI_HEX_COLOUR) +
                ColorText(", You can explode the Spirit Bomb, Dealing ", EXTRAINFO_HEX_COLOUR) +
                CreateDamageDescription(GetDisplayBaseDamage());
        }

        public static string GetDisplayBaseDamage()
        {
            // The display values multiply by baseDamageMult, which the real damage path does not
            // use; the real path scales damageStat instead.
            return (spiritbombBaseDamageMult * baseDamageMult).ToString();
        }

        public static string GetDisplayDamagePerCharge()
        {
            return (spiritbombDamageChargeAddMult * baseDamageMult).ToString();
        }

        public static string GetDisplayProximityDamage()
        {
            // Per-hit proximity damage, 18 × 0.2 = 3.6 times baseDamageMult.
            return ((spiritbombBaseDamageMult * m_proximityDamageMult) * baseDamageMult).ToString(); 
        }

        /// <summary>
        /// With a charge multiplier of 3 this gives 18 + 6 × 2 = 30, which FireSpiritbomb
        /// multiplies by damageStat.
        /// </summary>
        private float GetTotalSpiritbombDamageMult()
        {
            return spiritbombBaseDamageMult + spiritbombDamageChargeAddMult * (GetChargeMult() - 1);
        }

        /// <summary>
        /// Firing needs at least 3 seconds of charge, then any one of these: the key is released,
        /// 100 seconds have passed, or Ki has run out.
        /// </summary>
        private bool CanFireSpiritbomb()
        {  
            return (fixedAge >= spiritbombMinChargeTime && (!characterBody.inputBank.skill4.down || //Released Skill Key early
                fixedAge >= spiritbombMaxChargeTime || //Charged to the max
                GetKiHandler().GetCurrentKi() <= 0)); //Ran out of Ki
        }

        /// <summary>
        /// A charge multiplier of 1 gives 1.5 and 3 gives 2.5; this one value drives the FX size,
        /// hold height, camera distance and the projectile scale.
        /// </summary>
        private float GetScaleValue()
        {
            return 1f + (GetChargeMult() * 0.5f);
        }

        #region Overrides
        public override void OnEnter()
        {
            base.OnEnter();
            // The handler is assumed to be on the character; OnEnter reads it without a null
            // check.
            m_spiritbombHandler = GetComponent<SpiritbombHandler>();
            
            if (isAuthority)
            {
                //Cache original camera pos
                m_originalCameraPosition = cameraTargetParams.cameraParams.standardLocalCameraPos;
            }

            // A bomb still alive from an earlier cast is removed through its lifetime rather than
            // exploded, so only one bomb is tracked per handler.
            if (m_spiritbombHandler.m_currentSpiritBombProjectile != null)
            {
                m_spiritbombHandler.m_currentSpiritBombProjectile.NoExplosionDestroy();
                m_spiritbombHandler.m_currentSpiritBombProjectile = null;
            }
            
            if (m_spiritbombHandler.m_currentSpiritBombProjectile == null)
            {
                if (isAuthority)
                {
                    PlayAnimationNetworked(m_chargeAnimName, 0.2f, 0);

                    // Aim mode lasts the full maximum charge time, and gravity is disabled so the
                    // character hangs in place while charging.
                    StartAimMode(spiritbombMaxChargeTime, false);
                    characterMotor.useGravity = false;

                    m_spiritbombChargeSoundEventID = PlaySoundEvent(characterBody.gameObject,
                    Sounds.spiritbomb_charge_loop, 100);

                    PlaySoundEvent(characterBody.gameObject,
                    Sounds.spiritbomb_ready, 100);

                    //Probably going to screw up Vanilla if I don't restrict this ability from the enemy AI
                    if (GetKiHandler() != null && GetKiHandler().GetCurrentKi() > baseKiDrainPerSecond + (addKiDrainPerSecond * 28f * (activatorSkillSlot.cooldownScale)))
                    {
                        // Reached only when current Ki exceeds 10 + 40 × 28 × cooldownScale, for
                        // example more than 1130 Ki at a cooldownScale of 1.
                        m_spiritbombPleaSoundEventID = PlayVoiceSoundEvent(characterBody.gameObject,
                        Sounds.spiritbomb_plealong_voice, 50);
                        if (m_spiritbombPleaSoundEventID != 0)
                        {
                            m_saidSpiritBombPleaLongVoiceLine = true;
                        }
                    }

                    // An ID of 0 counts as not played, so the short plea is tried when the long
                    // plea was not attempted or did not start.
                    if (!m_saidSpiritBombPleaLongVoiceLine)
                    {
                        m_spiritbombPleaSoundEventID = PlayVoiceSoundEvent(characterBody.gameObject,
                        Sounds.spiritbomb_plea_voice, 30);
                        if (m_spiritbombPleaSoundEventID != 0)
                        {
                            m_saidSpiritBombPleaVoiceLine = true;
                        }
                    }
                    
                   
                }

                // Runs on every peer, outside the authority check, so each client shows its own
                // charge ball.
                SpawnSpiritbombChargeFX();
            }
        }

        /// <summary>
        /// With scaleXffectComponent true it sets the Scale of the whole XffectComponent; otherwise
        /// it sets MaxScaleCalue on every EffectLayer in the children.
        /// </summary>
        public static void ScaleSpiritBombFx(GameObject spiritBombFX, float scaleValue, bool scaleXffectComponent)
        {
            if (scaleXffectComponent)
            {
                Xft.XffectComponent xffectComponent = spiritBombFX.GetComponent<Xft.XffectComponent>();
                if (xffectComponent != null)
                {
                    xffectComponent.Scale = scaleValue;
                }
            }
            else
            {
                Xft.EffectLayer[] effectLayers = spiritBombFX.GetComponentsInChildren<Xft.EffectLayer>();
                foreach (Xft.EffectLayer effectLayer in effectLayers)
                {
                    effectLayer.MaxScaleCalue = scaleValue ;
                }
            }
        }

        public override void Update()
        {
            base.Update();

            if (isAuthority)
            {
                // After firing, only the velocity reset below keeps running until FixedUpdate
                // leaves the state.
                if (!m_hasSpiritbombFired)
                {
                    // The ready line plays once, after the minimum charge, while the key is still
                    // held and if no plea line was started.
                    if (!m_saidSpiritBombReadyVoiceLine && 
                        fixedAge >= spiritbombMinChargeTime &&
                        characterBody.inputBank.skill4.down &&
                        !m_saidSpiritBombPleaVoiceLine &&
                        !m_saidSpiritBombPleaLongVoiceLine)
                    {
                        PlayVoiceSoundEvent(characterBody.gameObject,
                        Sounds.spiritbomb_ready_voice, 100);
                        m_saidSpiritBombReadyVoiceLine = true;
                    }

                    // cooldownScale multiplies only the added part, so a charge multiplier of 2 at
                    // a cooldownScale of 1 drains 10 + 40 = 50 Ki per second.
                    float kiDrainPerSecond = baseKiDrainPerSecond + (addKiDrainPerSecond * (GetChargeMult() - 1)) * activatorSkillSlot.cooldownScale;

                    // Ki is drained before the fire check, so reaching 0 Ki in this update can
                    // fire the bomb at once.
                    UpdateChargeMult(kiDrainPerSecond, spiritbombMinChargeTime);

                    if (CanFireSpiritbomb())
                    {
                        FireSpiritbomb();
                    }

                    characterDirection.moveVector = GetAimRayDirectionXZ(); //Makes character aim where camera is facing

                    //Sets Spiritbomb FX and Pos
                    if (m_currentChargeFX)
                    {
                        GameObject electricBallGO = m_currentChargeFX.transform.Find("ElectricBall").gameObject;
                    
                        float scaleValue = GetScaleValue();
                        if (fixedAge < spiritbombMinChargeTime)
                        {
                            // Before the minimum charge the ball grows from 0, so at 1.5 seconds
                            // with a scale of 1.5 it is drawn at 0.75.
                            scaleValue = Mathf.Lerp(0,GetScaleValue(), fixedAge / spiritbombMinChargeTime);//Give charge FX a 3rd person scale bonus
                        }

                        ScaleSpiritBombFx(electricBallGO,scaleValue ,false);
                    
                       // The hold position rises by 4 per point of scale above 1, so at a scale of
                       // 1.5 it sits 6 + 2 = 8 units above the character; FireSpiritbomb launches
                       // the projectile from this spot.
                       m_currentSpiritBombHoldPosition = transform.position + new Vector3(0, m_baseHoldPositionY + (spiritbombBaseCollisionRadius * (GetScaleValue() - 1f)), 0);//Height adjusted by scale
                       m_currentChargeFX.transform.position = m_currentSpiritBombHoldPosition;
                    }

                    //Increase camera for 3rd person overlook
                    cameraTargetParams.cameraParams.standardLocalCameraPos = m_originalCameraPosition * (cameraPosIncreaseMult * GetScaleValue());
                }
                //This is done so the charge ball follows initial velocity
                characterMotor.velocity = Vector3.zero;
            }
        }

        /// <summary>
        /// The authority waits for FireSpiritbomb to finish, while other peers leave after the
        /// minimum charge time, since they do not run the charge logic.
        /// </summary>
        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (isAuthority && m_hasSpiritbombFinished)
            {
                outer.SetNextStateToMain();
            }
            else if (!isAuthority && fixedAge > spiritbombMinChargeTime)//Client side kick
            {
                outer.SetNextStateToMain();
            }
        }

        #region Spiritbomb Functionality
        private void SpawnSpiritbombChargeFX()
        {
            // Starts at the base height; Update moves and rescales the ball each frame on the
            // authority.
            m_currentSpiritBombHoldPosition = transform.position + new Vector3(0, m_baseHoldPositionY, 0);
            m_currentChargeFX = SpawnFX(Assets.SpiritbombChargeFX, m_currentSpiritBombHoldPosition, Quaternion.identity);
            // Detached from any parent so it stays at the world position Update gives it.
            m_currentChargeFX.transform.SetParent(null);
        }

        /// <summary>
        /// Runs once per cast, because Update stops calling it after m_hasSpiritbombFired is set.
        /// </summary>
        private void FireSpiritbomb() //Charge is released
        {
            m_hasSpiritbombFired = true;

            PlayAnimationNetworked(m_fireAnimName, 0.2f, 0);

            SpiritBombDataContainer spiritBombData = new SpiritBombDataContainer();
            spiritBombData.SpiritBombHandlerGO = gameObject; //No need to send the chargeFX because it never moves locally
            spiritBombData.scaleValue = GetScaleValue();

            // The server sends the data to clients and a client sends it to the server, so both
            // sides can learn the scale the projectile reads from the handler.
            if (GetNetworkComponent().IsServer())
            {
                NetClientSpiritBombData.Invoke(spiritBombData, m_thisUser);
            }
            else
            {
                NetServerSpiritBombData.Invoke(spiritBombData, m_thisUser);
            }

            Quaternion aimRotation = Util.QuaternionSafeLookRotation(GetAimRayDirection());

            // If no projectile is registered under this name, nothing is fired, but the state
            // still finishes.
            GameObject spiritbomb = ProjectileCatalog.GetProjectilePrefab(ProjectileCatalog.FindProjectileIndex(SpiritbombProjectileName));

            if (spiritbomb != null)
            {
                // Uses force 1, rolls crit from critStat, and overrides speed with
                // spiritbombMinSpeed; damage is damageStat times the charge-based multiplier.
                ProjectileManager.instance.FireProjectile(spiritbomb,
                    m_currentSpiritBombHoldPosition,
                    aimRotation, gameObject,
                    damageStat * GetTotalSpiritbombDamageMult(),
                    1f, Util.CheckRoll(critStat, characterBody.master),
                    DamageColorIndex.Default,
                    null, spiritbombMinSpeed);
            }

           // The plea and charge loops are stopped before the fire sound plays; OnExit stops them
           // again.
           StopSoundEvent(ref m_spiritbombPleaSoundEventID);
           StopSoundEvent(ref m_spiritbombChargeSoundEventID);

           PlaySoundEvent(characterBody.gameObject,
           Sounds.spiritbomb_fire, 100);

            if (fixedAge > 4.2f)//Has long voice line
            {
                PlayVoiceSoundEvent(characterBody.gameObject,
                Sounds.spiritbomb_fire_voice, 80);
            }

            m_hasSpiritbombFinished = true;
        }
        #endregion Spiritbomb Functionality

        /// <summary>
        /// The charge FX is destroyed on every peer, while gravity, sounds and the camera are
        /// restored only on the authority, which changed them.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            if (m_currentChargeFX != null)
            {
                Destroy(m_currentChargeFX);
                m_currentChargeFX = null;
            }

            if (isAuthority)
            {
                characterMotor.useGravity = true;

                StopSoundEvent(ref m_spiritbombChargeSoundEventID);
                StopSoundEvent(ref m_spiritbombPleaSoundEventID);

                cameraTargetParams.cameraParams.standardLocalCameraPos = m_originalCameraPosition; 
            }
        }
  
        /// <summary>
        /// Returns Vehicle, so other states with a lower interrupt priority cannot cut the charge
        /// short.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Vehicle;
        }
        #endregion Overrides
    }
    /// <summary>
    /// Sits on the projectile prefab: it sets lifetimes and removes colliders when enabled, waits
    /// for an owner, then sizes its proximity beam, blast and FX from the handler's latest scale.
    /// </summary>
    public class SpiritBombProjectile : NetworkBehaviour
    {
        private GameObject m_currentOwnerGO;

        /// <summary>
        /// Copied from the skill's 25-second lifetime.
        /// </summary>
        private float m_lifetime = SpiritbombSkill.spiritbombLifetime;

        private SpiritbombHandler m_spiritBombHandler;

        private uint m_spiritbombLoopSoundEventID;

        public void OnEnable()
        {
            GetComponent<ProjectileSimple>().lifetime = m_lifetime;

            // The explosion component's own timer is pushed far past the 25-second
            // ProjectileSimple lifetime, so it does not end the projectile first.
            GetComponent<ProjectileImpactExplosion>().lifetime = 9999;
            GetComponent<ProjectileImpactExplosion>().lifetimeAfterImpact = 0;
            GetComponent<ProjectileImpactExplosion>().lifetimeRandomOffset = 0;
            // Every collider under the root is removed, so the bomb never hits anything by
            // contact; damage comes from the proximity beam and from TriggerExploision.
            Collider[] colliders = transform.root.GetComponentsInChildren<Collider>();
            foreach(Collider col in colliders)
            {
                Destroy(col);
            }
            // The loop sound ID is stored so OnDestroy can stop it.
            m_spiritbombLoopSoundEventID = PlaySoundEvent(gameObject, Sounds.spiritbomb_loop, 100);
        }

        private void InitSpiritBombProjectile()
        {
            // At a scale of 1.5 the base radius is 6, the blast radius is 30, and the beam range
            // is 6 × 1.25 = 7.5.
            float baseCollisionRadius = SpiritbombSkill.spiritbombBaseCollisionRadius * m_spiritBombHandler.m_latestScaleValue;
            float spiritbombCollisionRadius = SpiritbombSkill.spiritbombBaseCollisionRadius * m_spiritBombHandler.m_latestScaleValue * 5f;

            GetComponent<ProjectileImpactExplosion>().blastRadius = spiritbombCollisionRadius;

            // Only the server sets up the beam controller, since its attacks deal the damage.
            if (NetworkServer.active)
            {
                GetComponent<ProjectileProximityBeamController>().enabled = true;
                GetComponent<ProjectileProximityBeamController>().attackRange = baseCollisionRadius * SpiritbombSkill.m_proximityRangeMult;
                GetComponent<ProjectileProximityBeamController>().lightningType = LightningOrb.LightningType.Tesla;
                GetComponent<ProjectileProximityBeamController>().attackInterval = SpiritbombSkill.m_proximityDamageFrequency;
                GetComponent<ProjectileProximityBeamController>().listClearInterval = 0f;
                GetComponent<ProjectileProximityBeamController>().damageCoefficient = SpiritbombSkill.m_proximityDamageMult;
                // Tesla attacks run every 0.5 seconds at coefficient 0.2 on the projectile's
                // damage, with a fire count large enough to last the whole lifetime.
                GetComponent<ProjectileProximityBeamController>().attackFireCount = 1000;
            }

            SpiritbombSkill.ScaleSpiritBombFx(GetComponent<ProjectileController>()
                .ghost.transform
                .Find("SpiritbombFX")
                .Find("ElectricBall").gameObject,
                m_spiritBombHandler.m_latestScaleValue, false);

            // The impact effect is scaled through its whole XffectComponent at half a point below
            // the charge scale, so a scale of 1.5 gives 1.0.
            SpiritbombSkill.ScaleSpiritBombFx(GetComponent<ProjectileImpactExplosion>()
               .impactEffect.transform
                .Find("ElectricBall_Exp").gameObject,
                m_spiritBombHandler.m_latestScaleValue - 0.5f, true);
        }

        /// <summary>
        /// Polls each frame until ProjectileController has an owner, and then calls OnOwnerSet
        /// once, because the owner may not be assigned yet when the object is enabled.
        /// </summary>
        public void Update()
        {
            if (m_currentOwnerGO == null)
            {
                m_currentOwnerGO = GetComponent<ProjectileController>().owner;
                if (m_currentOwnerGO != null)
                {
                    OnOwnerSet();
                }
            }
        }

        private void OnOwnerSet()
        {
            // The handler is searched from the owner's root, and if none is found the projectile
            // keeps its prefab sizes.
            m_spiritBombHandler = m_currentOwnerGO.transform.root.GetComponentInChildren<SpiritbombHandler>();
            if (m_spiritBombHandler != null)
            {
                // Registers this bomb so the next SpiritbombSkill.OnEnter can remove it.
                m_spiritBombHandler.m_currentSpiritBombProjectile = this;
                InitSpiritBombProjectile();
            }
        }

        public void OnDestroy()
        {
            StopSoundEvent(ref m_spiritbombLoopSoundEventID);
        }

        /// <summary>
        /// Server-only; it clears the private alive field of ProjectileImpactExplosion through
        /// reflection to set off the explosion, then plays the explosion sound.
        /// </summary>
        public void TriggerExploision()
        {
            if (NetworkServer.active)
            {
                ProjectileImpactExplosion projectileImpactExplosion = GetComponent<ProjectileImpactExplosion>();
                if (projectileImpactExplosion != null)
                {
                    Reflection.SetFieldValue(projectileImpactExplosion, "alive", false);

                    PlaySoundEvent(gameObject,
                    Sounds.spiritbomb_explosion, 100);
                }
            }
        }

        public void NoExplosionDestroy()
        {
            DebugLog("NoExplosionDestroy!!!");
            // A lifetime of 0 lets ProjectileSimple end the projectile on its next check, without
            // going through the explosion.
            GetComponent<ProjectileSimple>().lifetime = 0;
        }

        /// <summary>
        /// Remaining time is the lifetime minus ProjectileSimple's private stopwatch, read through
        /// reflection; 10 seconds into a 25-second life gives 15, and 0 is returned if there is no
        /// ProjectileSimple.
        /// </summary>
        public float GetLifeTime()
        {
            float remainingTime = 0f;
            ProjectileSimple projSimple = GetComponent<ProjectileSimple>();
            if (projSimple != null)
            {
                remainingTime = projSimple.lifetime - Reflection.GetFieldValue<float>(projSimple, "stopwatch");
            }
            return remainingTime;
        }
    }
}
