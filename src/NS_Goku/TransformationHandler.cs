/*
 * Runs a character's transformation system, driven each frame by InternalUpdate on the authority
 * instance only. Transformations come in two independent slots, MAIN and KAIOKEN, each holding an
 * index into TransformationBank's runtime list and the matching state object. Key taps and holds
 * go to CycleMainTransformation or TryKaioken. Those reach TransformInto, sometimes through a
 * timed cutscene chain of Invoke calls, and TransformInto updates the slot, stats, visuals and
 * network messages. Alongside this, the code drains ki while a main form is active, builds strain
 * under Kaioken until a random stun, recomputes power level every second to unlock forms, and can
 * turn a lethal hit into an Ultra Instinct dodge or a fake-death transformation.
 */
using EntityStates;
using R2API.Utils;
using RoR2;
using RoR2.Skills;
using System.Linq;
using UnityEngine;

namespace NS_Goku
{
    /// <summary>
    /// Slot arrays are indexed by (int)ETransformationType, so MAIN and KAIOKEN each keep their own
    /// index, state and aura sound. Main states sit at bank indices below
    /// GetRuntimeKaiokenNoneTransformationIdx and Kaioken states from that index upward.
    /// </summary>
    public class TransformationHandler : CharacterModComponent
    {
        /// <summary>
        /// Cached in Init from the same GameObject and used for ki drain, dodge costs and skill
        /// refreshes.
        /// </summary>
        KiHandler m_kiHandler;

        // ========================================

        int[] m_currentTransformationStateIdx = new int[ (int)ETransformationType.MAX_COUNT ]; // index of negative 1 means no transformation currently! If no transformations available, use null
        /// <summary>
        /// Kept in step with the index array by TransformInto, which writes both before doing
        /// anything else.
        /// </summary>
        TransformationState[] m_currentTransformationState = new TransformationState[ (int)ETransformationType.MAX_COUNT ]; // negative 1 index should return null
        /// <summary>
        /// Holds the playing aura sound event per slot; 0 means none is playing, and PlayAuraSound
        /// relies on that.
        /// </summary>
        uint[] m_currentAuraSoundEventID = new uint[ (int)ETransformationType.MAX_COUNT ];

        /// <summary>
        /// Stored rather than read from the current state, so a MAIN change can reapply the current
        /// Kaioken tint in TransformInto_Visual.
        /// </summary>
        float m_currentSkinColourRedIntensity = 0.0f;

        // ========================================

        float m_currentStrain = 0.0f;
        /// <summary>
        /// Max strain is 6 at level 1 and rises by 3 for each level after that.
        /// </summary>
        const float m_baseMaxStrain = 6.0f;
        const float m_maxStrainPerLevel = 3f;
        /// <summary>
        /// Holds its initial 8 until RecalculateMaxStrain first runs.
        /// </summary>
        float m_maxStrain = 8.0f;
        /// <summary>
        /// Counts time spent at max strain. A stun roll happens only after more than
        /// m_strainStunAttemptInterval seconds have built up.
        /// </summary>
        float m_strainStunAttemptTimer = 0.0f;
        const float m_strainStunAttemptInterval = 1.0f;
        const float m_strainStunChance = 0.33f;
        /// <summary>
        /// Cooldown set to m_transformationDelayMax after each TransformInto. Non-forced transforms
        /// are refused while it is above zero.
        /// </summary>
        float m_currentTransformationDelay = 0.0f;
        const float m_transformationDelayMax = 0.25f;

        // ========================================

        int m_delayedTransformationStateIdx = -1;
        /// <summary>
        /// Grows while the transform key is held, capped at 10s. A release under
        /// m_maxTimeHeldToMainTransform counts as a tap, and holding past it starts Kaioken.
        /// </summary>
        float m_transformationButtonTimeHeld = 0.0f;
        const float m_maxTimeHeldToMainTransform = 0.3f;
        /// <summary>
        /// Latches after TryKaioken so one continuous hold steps Kaioken only once.
        /// </summary>
        bool m_startingKaioken = false;

        public float GetPowerLevel()
        {
            return m_powerLevel;
        }
        /// <summary>
        /// Starts at the base value and is overwritten by RecalculatePowerLevel, which Init
        /// schedules every m_recalculatePowerLevelTime seconds.
        /// </summary>
        float m_powerLevel = m_basePowerLevel;
        public const float m_powerLevelInternalMult = 100;
        public const float m_basePowerLevel = 1000.0f;
        float m_recalculatePowerLevelTime = 1.0f;

        public KiHandler GetKiHandler()
        {
            return m_kiHandler;
        }

        /// <summary>
        /// Power level is base plus team experience times 100; for example, 5 experience gives 1000
        /// + 500 = 1500. Each zenkai boost adds 10 percent, which is converted by
        /// KingUtil.PercentToMult and applied as a 1 + x multiplier. The debug MAX_POWER_LEVEL flag
        /// overrides everything with float.MaxValue. The unlock check runs last so it sees the new
        /// value.
        /// </summary>
        public void RecalculatePowerLevel()
        {
            m_powerLevel = m_basePowerLevel + (TeamManager.instance.GetTeamExperience(GetCharacterBody().teamComponent.teamIndex) * m_powerLevelInternalMult);

            float zenkaiPercent = ZenkaiHandler.GetZenkaiBoostCounter() * 10; // 1 = 100%
            m_powerLevel *= 1 + KingUtil.PercentToMult(zenkaiPercent);

            if(CharacterMainPlugin.MAX_POWER_LEVEL)
                m_powerLevel = float.MaxValue;

            CheckDisplayTransformationAvailableText();
        }

        /// <summary>
        /// Worked example: level 1 gives 6 + 3 * 0 = 6, and level 3 gives 6 + 3 * 2 = 12. Strain
        /// already above a lowered max is only clamped on the next Set/AddCurrentStrain.
        /// </summary>
        public void RecalculateMaxStrain()
        {
            m_maxStrain = m_baseMaxStrain + (m_maxStrainPerLevel * (GetCharacterBody().level - 1));
        }

        /// <summary>
        /// Walks main indices in order and returns the first state not yet flagged IsAvailable,
        /// skipping base forms. It returns null when every form has been flagged, so unlocks happen
        /// strictly in bank order.
        /// </summary>
        public MainTransformationState GetNextUnavailableMainTransformation()
        {
            MainTransformationState returnVal = null;
            for(int i = 0, tCount = GetRuntimeMainTransformationCount(); i < tCount; ++i)
            {
                MainTransformationState curMTState = TransformationBank.GetRuntimeTransformationState(i) as MainTransformationState;
                if( curMTState != null 
                    && !curMTState.RuntimeValues.IsAvailable
                    && !curMTState.IsBaseForm() )
                {
                    returnVal = curMTState;
                    break;
                }
            }

            return returnVal;
        }

        /// <summary>
        /// Returns the first main state reporting IsUltraInstinct, or null if there is none.
        /// GetRuntimeUltraInstinctTransformationIndex does the same search but returns its index.
        /// </summary>
        public MainTransformationState GetRuntimeUltraInstinctTransformation()
        {
            MainTransformationState mTState = null;
            for (int i = 0, tCount = GetRuntimeMainTransformationCount(); i < tCount; ++i)
            {
                MainTransformationState curMTState = TransformationBank.GetRuntimeTransformationState(i) as MainTransformationState;
                if (curMTState != null && curMTState.IsUltraInstinct() )
                {
                    mTState = curMTState;
                    break;
                }
            }
            return mTState;
        }

        /// <summary>
        /// Returns -1 when no main state is Ultra Instinct. GetRuntimeTransformationState is then
        /// called with -1 by the cutscene code, which checks the result for null.
        /// </summary>
        public int GetRuntimeUltraInstinctTransformationIndex()
        {
            int index = -1;
            for (int i = 0, tCount = GetRuntimeMainTransformationCount(); i < tCount; ++i)
            {
                MainTransformationState curMTState = TransformationBank.GetRuntimeTransformationState(i) as MainTransformationState;
                if (curMTState != null && curMTState.IsUltraInstinct())
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Returns the state one index past the current MAIN slot, or null if the current main
        /// state is not a MainTransformationState or the next index would cross into the Kaioken
        /// range.
        /// </summary>
        public MainTransformationState GetCurrentNextMainTransformation()
        {
            MainTransformationState returnVal = null;
            if (GetCurrentTransformationState(ETransformationType.MAIN) is MainTransformationState casted1)
            {
                int nextTransformationIdx = GetCurrentTransformationStateIdx(ETransformationType.MAIN) + 1;
                if (nextTransformationIdx < GetRuntimeMainTransformationCount())
                {
                    if (TransformationBank.GetRuntimeTransformationState(nextTransformationIdx) is MainTransformationState casted2)
                        returnVal = casted2;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Non-UI states always pass. An Ultra Instinct state passes only after HasBeenUsed is set,
        /// which keeps it out of normal cycling until its lethal-hit cutscene has happened once.
        /// </summary>
        public bool CanUltraInstinctTransformation(MainTransformationState mTState)
        {
            bool returnVal = false;
            if( mTState != null)
            {
                returnVal = !mTState.IsUltraInstinct() || (mTState.IsUltraInstinct() && mTState.RuntimeValues.HasBeenUsed);
            }
            return returnVal;
        }

        /// <summary>
        /// Combines the power-level check with the Ultra Instinct gate. includeHidden = true skips
        /// the gate, so a not-yet-used Ultra Instinct state can count as available.
        /// </summary>
        public bool IsMainTransformationAvailable(MainTransformationState mTState, bool includeHidden)
        {
            bool returnVal = false;
            if (mTState != null)
            {
                if (IsMainTransformationAvailable(mTState)
                        && (includeHidden || CanUltraInstinctTransformation(mTState))
                   )
                {
                    return true;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Same next-index lookup as GetCurrentNextMainTransformation, but reports availability
        /// with hidden forms excluded. It is false at the end of the main range.
        /// </summary>
        public bool IsCurrentNextMainTransformationAvailable()
        {
            bool returnVal = false;
            if (GetCurrentTransformationState(ETransformationType.MAIN) is MainTransformationState casted1)
            {
                int nextTransformationIdx = GetCurrentTransformationStateIdx(ETransformationType.MAIN) + 1;
                if (nextTransformationIdx < GetRuntimeMainTransformationCount())
                {
                    if (TransformationBank.GetRuntimeTransformationState(nextTransformationIdx) is MainTransformationState casted2)
                        return IsMainTransformationAvailable(casted2, false);
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Only compares power level against the state's unlock requirement; the IsAvailable flag
        /// is not consulted.
        /// </summary>
        public bool IsMainTransformationAvailable(MainTransformationState mTState)
        {
            return mTState != null && GetPowerLevel() >= mTState.GetPowerLevelRequirementToUnlock();
        }

        /// <summary>
        /// A negative or Kaioken-range index gives a non-main or null state, and both make this
        /// return false.
        /// </summary>
        public bool IsMainTransformationAvailable(int mTStateIdx)
        {
            MainTransformationState mTState = TransformationBank.GetRuntimeTransformationState(mTStateIdx) as MainTransformationState;
            return IsMainTransformationAvailable(mTState);
        }

        /// <summary>
        /// Runs every second via RecalculatePowerLevel. At most one form is flagged per call, so
        /// several newly reachable forms unlock one per second, each with its own popup. Ultra
        /// Instinct gets a vague message instead of its name. The null check inside
        /// IsMainTransformationAvailable protects the dereferences that follow.
        /// </summary>
        public void CheckDisplayTransformationAvailableText()
        {
            MainTransformationState mTState = GetNextUnavailableMainTransformation();
            if (IsMainTransformationAvailable(mTState)
                && !mTState.RuntimeValues.IsAvailable
                && !mTState.IsBaseForm())
            {
                mTState.RuntimeValues.IsAvailable = true;
                if ( !mTState.IsUltraInstinct())
                    GetComponent<PopUpTextHandler>().SetNewPopUpText(mTState.GetName() + " Unlocked!");
                else
                    GetComponent<PopUpTextHandler>().SetNewPopUpText("A Hidden Power Is Unlocked...");
            }
        }

        // ========================================

        public float GetCurrentStrain()
        {
            return m_currentStrain;
        }

        public float GetMaxStrain()
        {
            return m_maxStrain;
        }

        /// <summary>
        /// Ratio of current to max strain, 0 to 1 once clamping has applied.
        /// </summary>
        public float GetStrainRatio()
        {
            return m_currentStrain / m_maxStrain;
        }

        /// <summary>
        /// Clamped to 0..m_maxStrain, so negative decay in UpdateTransformationsActive cannot go
        /// below zero.
        /// </summary>
        public void SetCurrentStrain(float newStrain)
        {
            m_currentStrain = newStrain;
            m_currentStrain = Mathf.Clamp(m_currentStrain, 0.0f, m_maxStrain);
        }

        public void AddCurrentStrain(float strainToAdd)
        {
            SetCurrentStrain(m_currentStrain + strainToAdd);
        }

        /// <summary>
        /// Non-zero only when both slots hold typed states: the Kaioken rate scaled by the main
        /// form's strain multiplier. This value is also used as the stun duration when strain
        /// overloads.
        /// </summary>
        public float GetStrainPerSecondBasedOnCurrentTransformations()
        {
            float valueToUse = 0.0f;
            if ( GetCurrentTransformationState(ETransformationType.MAIN) is MainTransformationState curMainTransformState  )
                if (GetCurrentTransformationState(ETransformationType.KAIOKEN) is KaiokenTransformationState curKaiokenTransformState)
                {
                    valueToUse = curKaiokenTransformState.GetStrainPerSecond() * curMainTransformState.GetStrainMult();
                }
            return valueToUse;
        }

        /// <summary>
        /// Returns 0 unless both slots hold typed states, otherwise the product of the two charge
        /// modifiers.
        /// </summary>
        public float GetChargeMultModBasedOnCurrentTransformations()
        {
            float chargeMult = 0.0f;
            if (GetCurrentTransformationState(ETransformationType.MAIN) is MainTransformationState curMainTransformState)
                if (GetCurrentTransformationState(ETransformationType.KAIOKEN) is KaiokenTransformationState curKaiokenTransformState)
                {
                    chargeMult = curKaiokenTransformState.GetChargeMultMod() * curMainTransformState.GetChargeMultMod();
                }
            return chargeMult;
        }

        // ========================================

        public int GetRuntimeMainTransformationCount()
        {
            return TransformationBank.GetRuntimeKaiokenNoneTransformationIdx();
        }

        /// <summary>
        /// Example: 10 runtime states with Kaioken-none at 7 give 7 main and 3 Kaioken entries,
        /// including the none entry.
        /// </summary>
        public int GetRuntimeKaiokenTransformationCount()
        {
            return TransformationBank.GetRuntimeTransformationsCount() - GetRuntimeMainTransformationCount();
        }

        public int GetCurrentTransformationStateIdx( ETransformationType tType )
        {
            return m_currentTransformationStateIdx[ (int)tType ];
        }

        public TransformationState GetCurrentTransformationState(ETransformationType tType)
        {
            return m_currentTransformationState[ (int)tType ];
        }

        public void SetCurrentTransformationStateIdx( int newStateIdx, ETransformationType eTransformationType )
        {
            m_currentTransformationStateIdx[(int)eTransformationType] = newStateIdx;
        }

        /// <summary>
        /// The slot comes from the state's own type, so callers must keep
        /// SetCurrentTransformationStateIdx in step for the same type.
        /// </summary>
        public void SetCurrentTransformationState( TransformationState newState )
        {
            m_currentTransformationState[ (int)newState.GetTransformationType() ] = newState;
        }

        // ========================================

        private void HandleTransformationInputs()
        {
            if (!IsStunned() && !IsInTransformingCutscene())
            {
                // check to see if just tapped
                if ( Input.GetKeyUp(CharacterMainPlugin.Input_TransformKey) && m_transformationButtonTimeHeld < m_maxTimeHeldToMainTransform )
                {
                    CycleMainTransformation();
                }

                // Fires on the first frame the hold passes 0.3s, for example after roughly 18
                // frames at 60 fps. The latch stops it repeating until the key is released.
                if (m_transformationButtonTimeHeld > m_maxTimeHeldToMainTransform && !m_startingKaioken)
                {
                    TryKaioken();
                    m_startingKaioken = true;
                }

                if (Input.GetKeyDown(CharacterMainPlugin.Input_PowerDownKey))
                {
                    ResetTransformations();
                }

                if(Input.GetKey(CharacterMainPlugin.Input_TransformKey))
                {
                    m_transformationButtonTimeHeld += Time.deltaTime;
                    m_transformationButtonTimeHeld = Mathf.Clamp(m_transformationButtonTimeHeld, 0.0f, 10.0f); // clamp
                }
                else
                {
                    // ensure kaioken can be step up only once to prevent transformation skipping
                    m_transformationButtonTimeHeld = 0.0f;
                    m_startingKaioken = false;
                }
            }

            // update time since last transformation to prevent lag induced crash
            m_currentTransformationDelay -= Time.deltaTime;
            m_currentTransformationDelay = Mathf.Clamp(m_currentTransformationDelay, 0.0f, m_transformationDelayMax);
        }

        // ========================================

        public override void Init()
        {
            base.Init();
            m_kiHandler = GetComponent<KiHandler>();
            if (m_transformationUIHandler == null)
                m_transformationUIHandler = new TransformationUIHandler(this);
            CharacterMainPlugin.DebugLog("TransformationHandler Init!");
            SetCurrentTransformationStateIdx(TransformationBank.GetRuntimeKaiokenNoneTransformationIdx(), ETransformationType.KAIOKEN);
            ResetTransformations(true, true);
            InvokeRepeating("RecalculatePowerLevel", 0.0f, m_recalculatePowerLevelTime);
        }

        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Stops the repeating power-level recompute so it does not outlive the component.
        /// </summary>
        private void OnDestroy()
        {
            m_transformationUIHandler = null;
            CancelInvoke("RecalculatePowerLevel");
        }

        /// <summary>
        /// Non-authority copies skip this. The authority drops both forms without recalculating
        /// stats and stops the power-level timer, which Init restarts.
        /// </summary>
        private void OnDisable()
        {
            if (!IsAuthority())
                return;
            ResetTransformations(true, false);
            CancelInvoke("RecalculatePowerLevel");
        }

        /// <summary>
        /// All per-frame transformation logic runs only on the authority instance. The debug keys
        /// grant items by raw index, stun, start the Ultra Instinct cutscene or deal heavy
        /// unattributed damage.
        /// </summary>
        protected override void InternalUpdate() 
        {
            if (!IsAuthority())
                return;
            UpdateTransformationsActive();

            // debug stuff
            if (CharacterMainPlugin.DEBUG_MODE)
            {
                if (Input.GetKeyDown(KeyCode.Alpha1))
                    GetCharacterBody().inventory.GiveItem((ItemIndex)0, 1);

                if (Input.GetKeyDown(KeyCode.Alpha2))
                    GetCharacterBody().inventory.GiveItem((ItemIndex)8, 1);

                if (Input.GetKeyDown(KeyCode.Alpha3))
                    GetCharacterBody().inventory.GiveItem((ItemIndex)66, 1);

                if (Input.GetKeyDown(KeyCode.Alpha4))
                    GetCharacterBody().inventory.GiveItem((ItemIndex)58, 1);

                if (Input.GetKeyDown(KeyCode.Alpha5))
                    GetCharacterBody().inventory.GiveItem((ItemIndex)68, 1);

                if (Input.GetKeyDown(KeyCode.Alpha6))
                    GetCharacterBody().inventory.GiveItem((ItemIndex)50, 1);

                if (Input.GetKeyDown(KeyCode.Alpha7))
                    GetCharacterBody().inventory.GiveItem((ItemIndex)70, 1);

                if (Input.GetKeyDown(KeyCode.T))
                    StunSelf(1.0f);

                if( Input.GetKeyDown(KeyCode.I) )
                {
                    DoCutsceneUltraInstinctTransformation_FakeDeath();
                }

                if( Input.GetKeyDown(KeyCode.O) )
                {
                    DamageInfo damageInfo = new DamageInfo();
                    damageInfo.attacker = null;
                    damageInfo.damage = 99999;
                    GetCharacterBody().healthComponent.TakeDamage(damageInfo);
                }
            }

            HandleTransformationInputs();
        }

        /// <summary>
        /// The MAIN block advances mastery time, announces perfected or mastered (perfected takes
        /// priority in the same frame), drains ki scaled by frame time, and drops to base when ki
        /// hits exactly 0, except in Ultra Instinct. A mastered Ultra Instinct reapplies its
        /// visuals so the mastered hair material is used.
        /// </summary>
        public void UpdateTransformationsActive()
        {
            if (IsTransformationActive(ETransformationType.MAIN))
            {
                if ( GetCurrentTransformationState(ETransformationType.MAIN) is MainTransformationState curMainTransform )
                {
                    curMainTransform.RuntimeValues.UpdateTimeUsed();
                    if (curMainTransform.RuntimeValues.CheckIsPerfected()) // happy little check
                    {
                        GetComponent<PopUpTextHandler>().SetNewPopUpText(curMainTransform.GetName() + " Is Now Perfected!");
                    }
                    else 
                    {
                        if(curMainTransform.RuntimeValues.CheckIsMastered())
                        {
                            GetComponent<PopUpTextHandler>().SetNewPopUpText(curMainTransform.GetName() + " Is Now Mastered!");
                            if(curMainTransform.IsUltraInstinct())
                            {
                                TransformInto_Visual(curMainTransform);
                            }
                        }
                    }

                    GetKiHandler().AddCurrentKi( -curMainTransform.GetKiDrainWithMastery() * Time.deltaTime );

                    if ( GetCharacterBody() && GetKiHandler().GetCurrentKi() == 0 && !curMainTransform.IsUltraInstinct() )
                    {
                        ResetTransformations();
                    }
                }
            }

            // While Kaioken is active, strain builds until max. Then once more than a second has
            // accumulated, there is a 33 percent roll each time. A failed roll resets the timer
            // for another second's wait. A success clears strain, stuns for a duration equal to
            // the strain rate, forces both forms to base and leaves the update early. With Kaioken
            // inactive, strain decays by 1 per second.
            if (IsTransformationActive(ETransformationType.KAIOKEN) )
            {
                float strainPerSecondComponent = GetStrainPerSecondBasedOnCurrentTransformations();
                if ( GetCurrentTransformationState(ETransformationType.KAIOKEN) is KaiokenTransformationState curKaiokenTransformState )
                {
                    if ( GetCurrentStrain() >= m_maxStrain )
                    {
                        if (m_strainStunAttemptTimer > m_strainStunAttemptInterval)
                        {
                            CharacterMainPlugin.DebugLog("Attempting Stun...");
                            m_strainStunAttemptTimer = 0.0f;
                            if (UnityEngine.Random.Range(0.0f, 1.0f) < m_strainStunChance && CanBeStunned())
                            {
                                SetCurrentStrain(0);
                                StunSelf( strainPerSecondComponent );
                                ResetTransformations(true);
                                return;
                            }
                        }
                        else
                        {
                            m_strainStunAttemptTimer += Time.deltaTime;
                        }
                    }
                    else
                    {
                        AddCurrentStrain(strainPerSecondComponent * Time.deltaTime);
                    }
                }

            }
            else
            {
                AddCurrentStrain( -Time.deltaTime );
            }
        }

        // ========================================

        TransformationUIHandler m_transformationUIHandler = null;
        /// <summary>
        /// Authority only. Draws the transformation UI, plus the current entity state name in debug
        /// display mode.
        /// </summary>
        public void OnGUI()
        {
            if (!IsAuthority())
                return;

            if (m_transformationUIHandler != null)
                m_transformationUIHandler.DrawGUI();

            if(CharacterMainPlugin.DEBUG_MODE && CharacterMainPlugin.DEBUG_DISPLAY)
            {
                if (GetEntityStateMachine() != null)
                {
                    GUI.Box(new Rect(Screen.width / 3, Screen.height - 30, 400, 30), "GetEntityStateMachine().state: " + GetEntityStateMachine().state.ToString());
                }
            }
            
        }

        // ========================================

        public void PlayAuraSound(uint auraSoundID, ETransformationType eType)
        {
            if ( m_currentAuraSoundEventID[(int)eType] != 0) // stop previous aura sound if any
            {
                CharacterMainPlugin.StopSoundEvent(ref m_currentAuraSoundEventID[(int)eType]);
                m_currentAuraSoundEventID[(int)eType] = 0;
            }
            if(auraSoundID != 0)
            {
                // play new one
                m_currentAuraSoundEventID[(int)eType] = CharacterMainPlugin.PlaySoundEvent(gameObject, auraSoundID);
            }
        }

        // ========================================

        public bool IsTransformationActive( ETransformationType tType )
        {
            TransformationState tState = GetCurrentTransformationState(tType);
            return tState != null && !tState.IsBaseForm();
        }

        /// <summary>
        /// The spawned effect is parented to the character's root so it moves with the body. A null
        /// prefab is skipped.
        /// </summary>
        public void CreateStartAura(GameObject newStartAura)
        {
            if (newStartAura != null)
            {
                GameObject outAuraParticleSystem = CharacterMainPlugin.SpawnFX(newStartAura, transform.position, Quaternion.identity, 10.0f);
                if (outAuraParticleSystem)
                {
                    outAuraParticleSystem.transform.SetParent( transform.root );
                }
            }
        }

        /// <summary>
        /// Refused for a null state, the same index already in its slot, or the cooldown still
        /// running; forceChange bypasses the last two. The slot is written first so the later steps
        /// see the new form. The bonus bundle is removed by name before the new one is added,
        /// keeping one bundle per form name. The first non-base MAIN use plays its one-time voice
        /// line before HasBeenUsed is set.
        /// </summary>
        public void TransformInto(int newRuntimeStateIdx, bool forceChange = false, bool recalculateStats = true)
        {
            TransformationState newRuntimeState = TransformationBank.GetRuntimeTransformationState(newRuntimeStateIdx);
            if (newRuntimeState == null)
            {
                CharacterMainPlugin.DebugLog("TransformInto(); Cant Transform, transformation state is null");
                return;
            }

            if (GetCurrentTransformationStateIdx(newRuntimeState.GetTransformationType()) == newRuntimeStateIdx && !forceChange)
            {
                CharacterMainPlugin.DebugLog("TransformInto(); Cant Transform, transformation state is already " + newRuntimeStateIdx.ToString());
                return;
            }

            if (m_currentTransformationDelay > 0.0f && !forceChange)
            {
                return;
            }

            SetCurrentTransformationStateIdx( newRuntimeStateIdx, newRuntimeState.GetTransformationType() );
            SetCurrentTransformationState( newRuntimeState );

            TransformInto_Visual(newRuntimeState);

            // ===========================================

            // refresh temp bonus stat bundle if any
            BonusStatHandler bonusStatHandler = GetComponent<BonusStatHandler>();
            if (bonusStatHandler != null)
            {
                bonusStatHandler.RemoveBonusStatBundle(newRuntimeState.GetTransformationBonusStatBundleName());
                bonusStatHandler.AddBonusStatBundle( newRuntimeState.GenerateBonusStatBundle() );
            }

            // recalc stats
            if (recalculateStats && GetCharacterBody() != null)
            {
                GetCharacterBody().RecalculateStats();
            }

            // ensure no spamming from player
            m_currentTransformationDelay = m_transformationDelayMax;

            if( !newRuntimeState.IsBaseForm() )
            {
                if (newRuntimeState.GetTransformationType() == ETransformationType.MAIN)
                    if (newRuntimeState is MainTransformationState casted && !casted.RuntimeValues.HasBeenUsed) // unique line
                        CharacterMainPlugin.PlayVoiceSoundEvent(gameObject, casted.GetFirstTimeTransformSoundID());

                newRuntimeState.RuntimeValues.HasBeenUsed = true;
            }

            // With unique skills enabled, the skill slot is switched to the variant whose
            // skillName matches the form's unique skill name. The private SetSkillInternal is
            // reached through reflection, and ki handlers are refreshed to follow the new skill.
            // If nothing matches, the skill stays as it is.
            if (newRuntimeState.GetTransformationType() == ETransformationType.MAIN)
            {
                // change to unique skill name if applicable
                if (newRuntimeState is MainTransformationState casted2)
                {
                    if(CharacterMainPlugin.ENABLE_UNIQUE_SKILLS)
                    {
                        GenericSkill special = GetComponent<SkillLocator>().FindSkillByFamilyName(CharacterMainPlugin.CharacterFamilyNames[CharacterMainPlugin.UniqueSkillFamilyIndex]);
                        foreach( SkillFamily.Variant variant in special.skillFamily.variants )
                        {
                            if( variant.skillDef.skillName == casted2.GetUniqueSkillName() )
                            {
                                Reflection.InvokeMethod(special, "SetSkillInternal", variant.skillDef);
                                GetKiHandler().RefreshSkillKiHandlers();
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies a state's look locally and sends it over the network. MAIN picks the mastered
        /// hair material when available. KAIOKEN only stores its red intensity, and the stored
        /// value is re-sent on every call. Start aura and sound play only for non-base forms and
        /// are skipped for cutscene forms during the cutscene. The looping aura and its sound are
        /// replaced per slot.
        /// </summary>
        public void TransformInto_Visual(TransformationState tState)
        {
            // update visuals
            if (tState.GetTransformationType() == ETransformationType.MAIN)
            {
                if (tState is MainTransformationState casted && GetCharacterModelSwap() != null)
                {
                    Material hairMaterialToUse = casted.GetSSJHairMaterialOverride();
                    if (casted.RuntimeValues.IsMastered)
                    {
                        CharacterMainPlugin.DebugLog("Is Mastered, see if we can use a mastered hair material!");
                        if (casted.GetMasteredHairMaterialOverride() != null)
                        {
                            hairMaterialToUse = casted.GetMasteredHairMaterialOverride();
                            CharacterMainPlugin.DebugLog("FOUND mastered hair material! : hairMaterialToUse : " + hairMaterialToUse.name);
                        }
                    }

                    GetCharacterModelSwap().ChangeBodyMain(casted.GetHairIndex(), casted.GetEyeMaterial(), hairMaterialToUse, tState.GetAbbreviation());
                    NetworkTransformationVisuals_Main(casted, hairMaterialToUse);
                }
            }
            else if (tState.GetTransformationType() == ETransformationType.KAIOKEN)
            {
                if ( tState is KaiokenTransformationState casted)
                {
                    m_currentSkinColourRedIntensity = casted.GetSkinColourRedIntensity();
                }
            }

            if (GetCharacterModelSwap() != null)
            {
                GetCharacterModelSwap().ChangeBodyKaioken(m_currentSkinColourRedIntensity);
                NetworkTransformationVisuals_Kaioken(tState as KaiokenTransformationState);

                GetCharacterModelSwap().ChangeLoopingAura( tState.GetLoopingAura(), tState.GetTransformationType(), Vector3.zero );
            }

            if (!tState.IsBaseForm())
            {
                bool canPlayStartVisuals = true;
                if (tState.GetTransformationType() == ETransformationType.MAIN)
                {
                    if (tState is MainTransformationState casted && casted.HasCutscene() && IsInTransformingCutscene() )
                    {
                        canPlayStartVisuals = false;
                    }
                }

                if (canPlayStartVisuals)
                {                  
                    CreateStartAura(tState.GetStartAura());
                    CharacterMainPlugin.PlaySoundEvent(gameObject, tState.GetStartSoundID());
                }
            }

            NetworkTransformationAuras(tState);
            PlayAuraSound(tState.GetAuraSoundID(), tState.GetTransformationType());
        }

        /// <summary>
        /// Assumes an active MAIN slot holds a MainTransformationState, because the cast result is
        /// dereferenced directly.
        /// </summary>
        public bool CanUseUniqueTransformationSkill()
        {
            return IsTransformationActive(ETransformationType.MAIN) &&
                (GetCurrentTransformationState(ETransformationType.MAIN) as MainTransformationState).GetUniqueSkillName() != "None";
        }

        /// <summary>
        /// Runs at the end of either cutscene through Invoke, using the index saved in
        /// m_delayedTransformationStateIdx. The transform is forced, so the cooldown and same-index
        /// checks cannot cancel it. Ultra Instinct also gets its first-time voice line here.
        /// </summary>
        public void DelayedCutsceneTransformInto()
        {
            // activate transformation
            TransformInto(m_delayedTransformationStateIdx, true);

            // check if ultra instinct
            // play first time transform if first time using
            if ((TransformationBank.GetRuntimeTransformationState(m_delayedTransformationStateIdx) as MainTransformationState).IsUltraInstinct())
            {
                CharacterMainPlugin.PlayVoiceSoundEvent(gameObject, (TransformationBank.GetRuntimeTransformationState(m_delayedTransformationStateIdx) as MainTransformationState).GetFirstTimeTransformSoundID());
            }

            // play screen shake
            Wave wave = new Wave
            {
                amplitude = 0.4f,
                frequency = 180f,
                cycleOffset = 0f
            };
            ShakeEmitter.CreateSimpleShakeEmitter(this.transform.position, wave, 0.7f, 200f, false);
        }

        /// <summary>
        /// Without force, only the active slots change: MAIN goes to index 0 only when Kaioken is
        /// off, and Kaioken goes to none whenever active. With both active, one call drops Kaioken
        /// and a second call drops MAIN. force resets both slots with no power-down sound.
        /// </summary>
        public void ResetTransformations(bool force = false, bool recalculateStats = true)
        {
            bool wasMainTransformationActive = IsTransformationActive(ETransformationType.MAIN);
            bool wasKaiokenTransformationActive = IsTransformationActive(ETransformationType.KAIOKEN);

            if( wasMainTransformationActive || wasKaiokenTransformationActive || force)
            {
                // return back to base
                if (wasMainTransformationActive && !wasKaiokenTransformationActive || force)
                {
                    TransformInto(0, true, recalculateStats);
                }
                if (wasKaiokenTransformationActive || force)
                {
                    TransformInto(TransformationBank.GetRuntimeKaiokenNoneTransformationIdx(), true, recalculateStats);
                }

                if (!force)
                {
                    // no sound when forcing
                    CharacterMainPlugin.PlaySoundEvent(gameObject, Sounds.power_down);
                }
            }
        }

        /// <summary>
        /// Uses exact type checks, so subclasses of CharacterMainState or FlightState do not
        /// qualify. Flight qualifies only while not boosting.
        /// </summary>
        public bool CanDoGenericTransformationCutscene()
        {
            bool doTransformation = false;
            if (GetEntityStateMachine().state.GetType() == typeof(CharacterMainState))
            {
                doTransformation = true;
            }
            if (GetEntityStateMachine().state.GetType() == typeof(FlightState))
            {
                if( GetEntityStateMachine().state is FlightState casted1 && !casted1.IsBoosting() )
                {
                    doTransformation = true;
                }
            }

            return doTransformation;
        }

        /// <summary>
        /// Steps MAIN up by one index only. Hidden Ultra Instinct is excluded by
        /// CanUltraInstinctTransformation. A form already used switches immediately, subject to the
        /// cooldown. A first use needs a generic cutscene, and nothing happens if the current
        /// entity state does not allow one.
        /// </summary>
        public void CycleMainTransformation()
        {
            int nextTransformationIdx = GetCurrentTransformationStateIdx(ETransformationType.MAIN) + 1;

            // if we have another transformation next in the chain, check if its already been unlocked
            if ( nextTransformationIdx < GetRuntimeMainTransformationCount() )
            {
                if (IsMainTransformationAvailable(nextTransformationIdx))
                {
                    if (TransformationBank.GetRuntimeTransformationState(nextTransformationIdx) is MainTransformationState newMTState
                        && CanUltraInstinctTransformation(newMTState))
                    {
                        if (newMTState.RuntimeValues.HasBeenUsed)
                        {
                            // not a new transformation, just change
                            TransformInto(nextTransformationIdx, false);
                        }
                        else
                        {
                            if (CanDoGenericTransformationCutscene())
                            {
                                DoCutsceneGenericTransformation(nextTransformationIdx);
                            }
                        }
                    }
                }
                else
                {
                    CharacterMainPlugin.DebugLog("Cant transform, next transformation not available!");
                }

            }
        }

        // ========================================

        public bool HandleTakeDamage_DodgeOrTransform(HealthComponent self, DamageInfo damageInfo)
        {
            if (!CharacterMainPlugin.UltraInstinctEnabled())
            {
                return false;
            }

            MainTransformationState currentState = GetCurrentTransformationState(ETransformationType.MAIN) as MainTransformationState;

            if (currentState != null && currentState.IsUltraInstinct())
            {
                // attempt dodge
                float chanceToDodge = KingUtil.PercentToMult(65);
                float kiConsumptionPercentPerDodge = KingUtil.PercentToMult(5);
                if (currentState.RuntimeValues.IsPerfected)
                {
                    chanceToDodge += KingUtil.PercentToMult(30);
                    kiConsumptionPercentPerDodge -= KingUtil.PercentToMult(4);
                }
                else if (currentState.RuntimeValues.IsMastered)
                {
                    chanceToDodge += KingUtil.PercentToMult(20);
                    kiConsumptionPercentPerDodge -= KingUtil.PercentToMult(2);
                }

                if (UnityEngine.Random.Range(0.0f, 1.0f) <= chanceToDodge)
                {
                    if (GetKiHandler() != null && GetKiHandler().GetCurrentKiRatio() > kiConsumptionPercentPerDodge)
                    {
                        // ok successful
                        float flatCost = GetKiHandler().GetMaxKi() * kiConsumptionPercentPerDodge; // use real ki since other keys use total ki bars
                        GetKiHandler().AddCurrentKi(-flatCost);
                        // The hide-body counter is raised now and lowered 0.15s later through
                        // Invoke, hiding the model briefly as the dodge visual.
                        GetCharacterModelSwap().AddHideBodyCounter();
                        GetCharacterModelSwap().Invoke("RemoveHideBodyCounter", 0.15f);
                        CharacterMainPlugin.PlaySoundEvent(gameObject, Sounds.dodges);
                        return true;
                    }
                }

            }

            // attempt Ultra instinct transformation when the hit would be lethal
            if (damageInfo != null && self.combinedHealth - damageInfo.damage <= 0.0f)
            {
                if (TryDoCutsceneUltraInstinctTransformation())
                {
                    return true;
                }
            }

            // if return false, allow normal
            return false;
        }

        /// <summary>
        /// Fires at most once per Ultra Instinct state: it needs a typed current MAIN that is not
        /// Ultra Instinct, power enough for Ultra Instinct, and HasBeenUsed still false.
        /// HasBeenUsed is set before the cutscene starts, which also lets
        /// CanUltraInstinctTransformation accept Ultra Instinct afterwards.
        /// </summary>
        public bool TryDoCutsceneUltraInstinctTransformation()
        {
            MainTransformationState curState = GetCurrentTransformationState(ETransformationType.MAIN) as MainTransformationState;
            MainTransformationState uiState = GetRuntimeUltraInstinctTransformation();
            if (curState != null && uiState != null && !curState.IsUltraInstinct() && IsMainTransformationAvailable(uiState) && !uiState.RuntimeValues.HasBeenUsed)
            {
                uiState.RuntimeValues.HasBeenUsed = true;
                DoCutsceneUltraInstinctTransformation_FakeDeath();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts a 5s grounded cutscene, plays the death animation and sound, forces both forms to
        /// base, adds a timed buff for 5s and increments the zenkai counter. Two seconds later
        /// DoCutsceneUltraInstinctTransformation_DoTransformation runs, and 1.6s after that the
        /// transform itself, 3.6s into the 5s cutscene.
        /// </summary>
        public void DoCutsceneUltraInstinctTransformation_FakeDeath()
        {
            // trigger state
            TransformationCutsceneState cutsceneState = EntityState.Instantiate( new SerializableEntityStateType(typeof(TransformationCutsceneState)) ) as TransformationCutsceneState;
            cutsceneState.cutsceneTime = 5.0f;
            cutsceneState.forceToGround = true;
            cutsceneState.lerpingZoomCam = true;
            GetEntityStateMachine().SetState(cutsceneState);

            // play player death animation, hacky
            DoCutsceneUltraInstinctTransformation_PlayDeathAnim();

            // actually play death sound, since it gets suppressed from player death
            SfxLocator sfxLocator = GetComponent<SfxLocator>();
            if (sfxLocator != null && sfxLocator.deathSound != "")
            {
                Util.PlaySound(sfxLocator.deathSound, gameObject);
            }

            // reset forms
            ResetTransformations(true);

            // unarmor self to prevent some totally unforseen instadeath - invincibility for a bit
            GetCharacterBody().AddTimedBuff((BuffIndex)23, 5.0f);

            // increment zenkai
            GetComponent<ZenkaiHandler>().IncrementZenkaiBoostCounter();

            // Invoke actual transformation
            Invoke("DoCutsceneUltraInstinctTransformation_DoTransformation", 2.0f);
        }

        /// <summary>
        /// Jumps the animator's layer 0 straight to the start of the Death state when a model
        /// animator exists.
        /// </summary>
        private void DoCutsceneUltraInstinctTransformation_PlayDeathAnim()
        {
            if (GetCharacterDirection() != null && GetCharacterDirection().modelAnimator != null)
            {
                GetCharacterDirection().modelAnimator.Play("Death", 0, 0.0f);
            }
        }

        /// <summary>
        /// Saves the Ultra Instinct index for the delayed transform, plays the cutscene aura, sound
        /// and transform animation with a 2.5s shake, then schedules DelayedCutsceneTransformInto
        /// 1.6s later. Nothing is scheduled if no Ultra Instinct main state is found.
        /// </summary>
        private void DoCutsceneUltraInstinctTransformation_DoTransformation()
        {
            int ultraInstinctIdx = GetRuntimeUltraInstinctTransformationIndex();

            TransformationState ultraInstinct = TransformationBank.GetRuntimeTransformationState(ultraInstinctIdx);
            if (ultraInstinct != null && ultraInstinct.GetTransformationType() == ETransformationType.MAIN)
            {
                MainTransformationState casted = ultraInstinct as MainTransformationState;
                if (casted != null)
                {
                    m_delayedTransformationStateIdx = ultraInstinctIdx;

                    CreateStartAura(casted.GetCutsceneStartAura());
                    CharacterMainPlugin.PlaySoundEvent(gameObject, casted.GetCutsceneStartSoundID());

                    // player transform anim
                    
                    if (GetCharacterDirection() != null && GetCharacterDirection().modelAnimator != null)
                    {
                        GetCharacterDirection().modelAnimator.CrossFade("UltraInstinct_Transform", 0.8f, 0);
                    }

                    // screen shake
                    Wave wave = new Wave
                    {
                        amplitude = 0.1f,
                        frequency = 180f,
                        cycleOffset = 0f
                    };
                    ShakeEmitter.CreateSimpleShakeEmitter(this.transform.position, wave, 2.5f, 200f, false);

                    // invoke Actual transformation to occur roughly when death anim animation finishes
                    Invoke("DelayedCutsceneTransformInto", 1.6f);
                }
            }
        }

        /// <summary>
        /// Starts a 1.75s cutscene with an instant camera zoom and schedules the actual transform
        /// at 1.05s through m_delayedTransformationStateIdx. The animation goes to layer 0 when
        /// grounded and layer 1 when airborne. The timed buff is requested through a network
        /// message rather than added directly.
        /// </summary>
        private void DoCutsceneGenericTransformation(int tStateIdx)
        {
            TransformationState tState = TransformationBank.GetRuntimeTransformationState(tStateIdx);
            if (tState != null && tState.GetTransformationType() == ETransformationType.MAIN)
            {
                MainTransformationState casted = tState as MainTransformationState;
                if (casted != null)
                {
                    m_delayedTransformationStateIdx = tStateIdx;

                    // trigger state
                    TransformationCutsceneState cutsceneState = EntityState.Instantiate(new SerializableEntityStateType(typeof(TransformationCutsceneState))) as TransformationCutsceneState;
                    cutsceneState.cutsceneTime = 1.75f;
                    cutsceneState.forceToGround = false;
                    cutsceneState.instantZoomCam = true;
                    GetEntityStateMachine().SetState(cutsceneState);

                    if (casted.GetCutsceneStartAura() != null)
                    {
                        CreateStartAura(casted.GetCutsceneStartAura());
                    }

                    // player transform anim
                    if (GetCharacterDirection() != null && GetCharacterDirection().modelAnimator != null)
                    {
                        GetCharacterDirection().modelAnimator.CrossFade("Generic_Transform", 0.2f, GetCharacterMotor().isGrounded ? 0 : 1 );
                    }

                    // player visuals
                    CharacterMainPlugin.ServerBuffContainer buffContainer = new CharacterMainPlugin.ServerBuffContainer((BuffIndex)23, 4.0f, GetCharacterBody());
                    CharacterMainPlugin.NetRequestGiveBuff.Invoke(buffContainer, null);
                    CharacterMainPlugin.PlayVoiceSoundEvent(gameObject, Sounds.medium_yell_voices);

                    // screen shake
                    Wave wave = new Wave
                    {
                        amplitude = 0.1f,
                        frequency = 180f,
                        cycleOffset = 0f
                    };
                    ShakeEmitter.CreateSimpleShakeEmitter(this.transform.position, wave, 1.1f, 200f, false);
                    CharacterMainPlugin.PlaySoundEvent(gameObject, Sounds.rumble);

                    Invoke("DelayedCutsceneTransformInto", 1.05f);
                }
            }
        }
        /// <summary>
        /// Steps Kaioken up one bank index. At the last entry nothing happens. Going through
        /// TransformInto without force means the cooldown can block it.
        /// </summary>
        public void CycleKaiokenTransformation()
        {
            int nextTransformationIdx = GetCurrentTransformationStateIdx(ETransformationType.KAIOKEN) + 1;
            if (nextTransformationIdx < TransformationBank.GetRuntimeTransformationsCount() )
            {
                TransformInto(nextTransformationIdx, false);
            }
        }

        /// <summary>
        /// The step is delayed 0.5s while the voice line, chosen from the Kaioken level before the
        /// step, plays at once.
        /// </summary>
        private void TryKaioken()
        {
            Invoke("CycleKaiokenTransformation", 0.5f);
            PlayTransformingKaiokenVoiceLine();
        }

        /// <summary>
        /// From Kaioken-none it plays the plain Kaioken voice. Otherwise the line is picked by the
        /// current Kaioken name, with a separate x10 line when MAIN is named Super Saiyan Blue.
        /// Names are matched as exact strings.
        /// </summary>
        private void PlayTransformingKaiokenVoiceLine()
        {
            // if base form just play the bufu sound
            if ( GetCurrentTransformationState(ETransformationType.KAIOKEN).IsBaseForm() )
            {
                CharacterMainPlugin.PlayVoiceSoundEvent(gameObject, Sounds.kaioken_voice);
                return;
            }

            // else ok we can play the scream and what next kaioken is about to be
            if ( UnityEngine.Random.Range(0.0f, 1.0f) < 1.0f )
            {
                if(GetCurrentTransformationState(ETransformationType.KAIOKEN).GetName() == "Kaioken")
                {
                    CharacterMainPlugin.PlayVoiceSoundEvent(gameObject, Sounds.kaiokenx3_voice);
                }
                else if (GetCurrentTransformationState(ETransformationType.KAIOKEN).GetName() == "Kaioken x3")
                {
                    // blue exception lol
                    if(GetCurrentTransformationState(ETransformationType.MAIN).GetName() == "Super Saiyan Blue")
                    {
                        CharacterMainPlugin.PlayVoiceSoundEvent(gameObject, Sounds.kaiokenx10_voice);
                    }
                    else
                        CharacterMainPlugin.PlayVoiceSoundEvent(gameObject, Sounds.kaiokenx10_voice2);
                }
                else if (GetCurrentTransformationState(ETransformationType.KAIOKEN).GetName() == "Kaioken x10")
                {
                    CharacterMainPlugin.PlayVoiceSoundEvent(gameObject, Sounds.kaioken_scream_voice);
                }
            }
        }

        /// <summary>
        /// Sends the main body change by asset names, with eye and hair names filled only when both
        /// materials exist. The server sends it on to clients, and a client sends a request to the
        /// server.
        /// </summary>
        public void NetworkTransformationVisuals_Main(MainTransformationState mTState, Material hairMaterial)
        {
            CharacterMainPlugin.BodyChangeMainContainer bodyInfo = new CharacterMainPlugin.BodyChangeMainContainer();
            bodyInfo.GOCharacterModelSwap = gameObject;
            bodyInfo.hairIndex = (int)mTState.GetHairIndex();
            bodyInfo.transformationABBR = mTState.GetAbbreviation();

            if (mTState.GetEyeMaterial() != null && hairMaterial != null)
            {
                bodyInfo.eyeMaterialAssetName = mTState.GetEyeMaterial().name;
                bodyInfo.ssjHairMaterialAssetName = hairMaterial.name;
            }
            else
            {
                CharacterMainPlugin.DebugLog("NetworkTransformationVisuals_Main(); ERROR: GetBodySkinOverride null or GetSSJHairMaterialOverride null");
            }

            if (IsServer())
            {
                CharacterMainPlugin.NetClientBodyChangeMain.Invoke(bodyInfo, m_networkUser);
            }
            else
            {
                CharacterMainPlugin.DebugLog("invoking NetServerBodyChangeMain");
                CharacterMainPlugin.NetServerBodyChangeMain.Invoke(bodyInfo, m_networkUser);
            }
        }

        /// <summary>
        /// Only the stored m_currentSkinColourRedIntensity is sent; the kTState argument is not
        /// read.
        /// </summary>
        public void NetworkTransformationVisuals_Kaioken(KaiokenTransformationState kTState)
        {
            CharacterMainPlugin.BodyChangeKaiokenContainer bodyInfo = new CharacterMainPlugin.BodyChangeKaiokenContainer();
            bodyInfo.GOCharacterModelSwap = gameObject;
            bodyInfo.skinColourRedIntensity = m_currentSkinColourRedIntensity;
            if (IsServer())
            {
                CharacterMainPlugin.NetClientBodyChangeKaioken.Invoke(bodyInfo, m_networkUser);
            }
            else
            {
                CharacterMainPlugin.NetServerBodyChangeKaioken.Invoke(bodyInfo, m_networkUser);
            }
        }

        /// <summary>
        /// A missing looping aura is sent as an empty asset name. The slot type is sent as its
        /// integer value so the receiver replaces the right aura.
        /// </summary>
        public void NetworkTransformationAuras(TransformationState tState)
        {
            CharacterMainPlugin.TransformationAuraContainer bodyInfo = new CharacterMainPlugin.TransformationAuraContainer();
            bodyInfo.GoTransformationHandler = gameObject;
            bodyInfo.loopingAuraAssetName = tState.GetLoopingAura() != null ? tState.GetLoopingAura().name : "";
            bodyInfo.transformationType = (int)tState.GetTransformationType();
            if (IsServer())
            {
                CharacterMainPlugin.NetClientTransformationAura.Invoke(bodyInfo, m_networkUser);
            }
            else
            {
                CharacterMainPlugin.NetServerTransformationAura.Invoke(bodyInfo, m_networkUser);
            }


        }

    }
}
