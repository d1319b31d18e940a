/*
 * Damage area that sits idle until Fire gives it a direction. It then travels at m_movementSpeed
 * and, through the SpiritbombSkill passed to Init, damages enemies around it at intervals until
 * its lifetime runs out, after which it destroys its own GameObject a moment later. Init must be
 * called before firing, because every damage tick goes through that skill.
 */
using System.Collections;
using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace NS_Goku
{
    public class SpiritBomb : MonoBehaviour
    {
        private SpiritbombSkill m_specialSkill;
        public Vector3 m_movementDirection = Vector3.zero;
        public float m_movementSpeed = 8.0f;

        /// <summary>
        /// Counts down only after firing, so an unfired bomb never expires.
        /// </summary>
        private float m_lifetime = 10;
        private float m_size = 1;
        private bool m_spritbombFired = false;
        private float m_damageMult = 0.0f;

        /// <summary>
        /// Starts at 0, so the first hit lands on the first fired frame, and later hits come
        /// roughly once per m_hitTimerMax seconds. With the defaults and a unit direction, that is
        /// about 10 hits over 10 seconds while covering about 80 units.
        /// </summary>
        private float m_hitTimer = 0.0f;
        private float m_hitTimerMax = 1.0f;

        public void SetMults(float newDamageMult, float newSize, float newSpeed)
        {
            m_damageMult = newDamageMult;
            m_size = newSize;
            m_movementSpeed = newSpeed;
        }

        public void Init(SpiritbombSkill specialSkill)
        {
            m_specialSkill = specialSkill;
        }

        public void Fire(Vector3 dir)
        {
            m_movementDirection = dir;
            m_spritbombFired = true;
        }

        private IEnumerator SpiritbombUpdate()
        {
            while (m_lifetime > 0.0f)
            {
                if (m_spritbombFired)
                {
                    m_lifetime -= Time.deltaTime;
                    this.transform.position += m_movementDirection * m_movementSpeed * Time.deltaTime;
                    if (m_hitTimer <= 0.0f)
                    {
                        ApplyDamage();
                        m_hitTimer = m_hitTimerMax;
                    }
                    else
                    {
                        m_hitTimer -= Time.deltaTime;
                    }
                }
                yield return null;
            }

            this.Invoke("SelfDestruct", 0.1f);
        }

        private void ApplyDamage()
        {
            Collider[] collectedEnemies = m_specialSkill.CollectEnemies(this.transform.position, m_size);
            m_specialSkill.ColliderDamage(collectedEnemies, m_damageMult, m_specialSkill.spiritbombCoeff);
        }


        private void SelfDestruct()
        {
            GameObject.Destroy(this.gameObject);
        }
    }
}
