/*
 * Locks onto the nearest enemy in front of the aim and, on request, moves the character toward it.
 * Each authoritative frame, while dashing is available, it stores the aim ray. When idle, it
 * re-picks a target from an overlap sphere, filtered by view angle and team and sorted by
 * distance. When dashing, it pushes the motor's root motion toward the target until the character
 * is close, time runs out or the target disappears. Init gives every skill definition a reference
 * to this handler so skills can call AttemptDash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;

namespace NS_Goku
{
    public class DashHandler : CharacterModComponent
    {
        private Transform m_currentEnemyTarget;


        /// <summary>
        /// These constants set the limits. Targets are searched within 50 units, and a dash moves
        /// at 60 units per second for at most 3 seconds, so it covers at most 180 units. It needs
        /// the target more than 3 units away to start and stops within 5 units.
        /// </summary>
        private const float m_baseDashRange = 50.0f;
        private const float m_baseDashSpeed = 60.0f;
        private const float m_minDashRangeRequired = 3.0f;
        /// <summary>
        /// For a unit aim direction, a dot product above 0.9 keeps targets within about 26 degrees
        /// of the aim.
        /// </summary>
        private const float m_minDotRequired = 0.9f;

        private const float m_maxDashTime = 3.0f;
        private const float m_distanceToEndDash = 5.0f;



        /// <summary>
        /// Root transforms already accepted during the current search, so a body with several
        /// hurtboxes is counted once.
        /// </summary>
        private List<Transform> transformsFound = new List<Transform>();

        private Vector3 m_currentAimDirection = Vector3.zero;
        private Vector3 m_currentAimOrigin = Vector3.zero;

        private GameObject m_currentTargetHighlighter;

        private bool m_isDashing = false;

        private float m_currentDashTime = 0;

        private GameObject m_currentDashFX;
        private Vector2 m_uiRingSize = new Vector2(50, 50);

        private bool m_dashingAvailable = false;
        public bool IsDashing()
        {
            return m_isDashing;
        }

        public bool IsDashingAvailable()
        {
            return m_dashingAvailable;
        }

        public void SetDashingAvailable(bool val)
        {
            m_dashingAvailable = val;
        }

        protected void Awake()
        {
            base.Awake();
        }

        private void OnDestroy()
        {
            if (m_currentTargetHighlighter != null)
                Destroy(m_currentTargetHighlighter);
        }

        public override void Init()
        {
            base.Init();
            foreach (GenericSkill cGS in transform.GetComponents<GenericSkill>())
            {
                if (cGS != null)
                {
                    CharacterModSkillDef cCMSD = (CharacterModSkillDef)cGS.skillDef;
                    if (cCMSD != null)
                    {
                        cCMSD.SetDashHandler(this);

                    }
                }
            }
        }

        protected override void InternalUpdate()
        {
            if (!IsAuthority())
                return;

            if (!IsDashingAvailable())
                return;

            // The aim is refreshed before any target search, because IsNewEnemyInView reads the
            // stored direction.
            SetCurrentAimDirection(GetCharacterBody().inputBank.GetAimRay().direction);
            SetCurrentAimOrigin(GetCharacterBody().inputBank.GetAimRay().origin);

            if (IsDashing())
            {
                if (m_currentEnemyTarget == null)
                {
                    EndDash();
                }
                else if (m_currentEnemyTarget.position != Vector3.zero)
                {
                    if (Vector3.Distance(transform.position, m_currentEnemyTarget.position) > m_distanceToEndDash && m_currentDashTime < m_maxDashTime)
                    {
                        // Root motion is added every frame, so speed is independent of frame rate:
                        // 60 × deltaTime units toward the target's current position.
                        GetCharacterBody().characterMotor.rootMotion += (m_currentEnemyTarget.position - transform.position).normalized * m_baseDashSpeed * Time.deltaTime;
                        m_currentDashTime += Time.deltaTime;
                    }
                    else
                    {
                        EndDash();
                    }
                }
            }
            else
            {
                // Targeting runs only while not dashing, so the locked target cannot change
                // mid-dash.
                UpdateCurrentTarget();
            }
        }

        public void OnGUI()
        {
            if (!IsAuthority())
                return;

            if (m_currentEnemyTarget != null)
            {
                // A 50×50 red ring is drawn centred on screen whenever a target is locked.
                GUI.DrawTexture(new Rect(Screen.width / 2 - m_uiRingSize.x / 2, Screen.height / 2 - m_uiRingSize.y / 2, m_uiRingSize.x, m_uiRingSize.y), Assets.Ring.texture, ScaleMode.StretchToFill, true, 1f, Color.red, 0f, 0f);
            }
        }

        private void UpdateCurrentTarget()
        {
            m_currentEnemyTarget = GetClosestEnemyTransformInView();
            if (m_currentEnemyTarget != null && m_currentTargetHighlighter != null)
            {
                // The highlighter is placed 1 unit above the target's root position.
                m_currentTargetHighlighter.transform.position = m_currentEnemyTarget.position + new Vector3(0, 1, 0);
                
            }
        }

        private void SetCurrentAimDirection(Vector3 newAimDir)
        {
            m_currentAimDirection = newAimDir;
        }

        private void SetCurrentAimOrigin(Vector3 newAimOrg)
        {
            m_currentAimOrigin = newAimOrg;
        }

        private bool IsNewEnemyInView(Collider col)
        {
            bool canBeIncluded = false;
            Transform rootTransform = col.transform.root;

            // Calculate Dot Product between aim direction and direction to target
            float dotProd = Vector3.Dot(m_currentAimDirection, (rootTransform.position - transform.position).normalized);

            // The angle is measured from this character to the target's root, and only enemies not
            // yet found and whose HurtBox team differs from this body's team pass.
            if (!transformsFound.Contains(rootTransform) && dotProd > m_minDotRequired)
            {
                HurtBox cHurtbox = col.GetComponent<HurtBox>();
                if (cHurtbox != null && cHurtbox.teamIndex != GetCharacterBody().teamComponent.teamIndex)
                {
                    canBeIncluded = true;
                    transformsFound.Add(rootTransform);
                }
            }
            return canBeIncluded;
        }

        private Transform GetClosestEnemyTransformInView()
        {
            Transform closestTransform = null;

            // The list is cleared on every search, so de-duplication applies only within one
            // search.
            transformsFound.Clear();
            Vector3 currPosition = transform.position;

            float finalDashRange = m_baseDashRange;
            Collider[] cols;
            cols = Physics.OverlapSphere(currPosition, finalDashRange, LayerIndex.entityPrecise.mask);

            // Filter them to the ones that are relevant to us
            cols = cols.Where(IsNewEnemyInView).ToArray();

            // Sort via Distance
            cols = cols.OrderBy(col => Vector3.Distance(transform.position, col.transform.position)).ToArray();
            if (cols.Length > 0)
            {
                // Sorting uses each collider's own position, but the result is its root transform,
                // which is what the dash steers toward.
                closestTransform = cols[0].transform.root;
            }
            return closestTransform;
        }


        public void AttemptDash()
        {
            // Requests are ignored while already dashing, without a target, or when the target is
            // 3 units or closer.
            if (!IsDashing() && m_currentEnemyTarget != null && Vector3.Distance(transform.position, m_currentEnemyTarget.position) > m_minDashRangeRequired)
            {
                StartDash();
            }
        }

        private void StartDash()
        {
            CharacterMainPlugin.DebugLog("DASH STARTED");
            m_isDashing = true;
            // Gravity is turned off so root motion alone sets the path, including vertical
            // movement toward airborne targets. EndDash turns it back on.
            GetCharacterBody().characterMotor.useGravity = false;

            // The dash animation blends in over 0.2 on animator layer 0, starting at its
            // beginning.
            GetComponent<EntityStateMachine>().commonComponents.characterDirection.modelAnimator.CrossFade("Dash_Forward", 0.2f, 0, 0f);
            if (m_currentDashFX != null)
            {
                m_currentDashFX.transform.SetParent(transform);
                m_currentDashFX.transform.position = Vector3.zero;
                m_currentDashFX.transform.localPosition = Vector3.zero;
            }
        }

        private void EndDash()
        {
            m_isDashing = false;
            GetCharacterBody().characterMotor.useGravity = true;
            // Resetting the timer gives the next dash its full 3 seconds.
            m_currentDashTime = 0;

            CharacterMainPlugin.DebugLog("DASH ENDED");
            if (m_currentDashFX != null)
                Destroy(m_currentDashFX);
        }
    }
}
