/*
 * Keeps a static boost count, turns it into a bonus stat bundle, and draws the count on screen.
 * The counter is static, so every instance shares it and it outlives any one body until
 * ResetZenkaiBoostCounter runs. RecalculateZenkaiBonusStats runs on Init and after each increment
 * while alive. It rebuilds the named bundle on the BonusStatHandler and forces a stat
 * recalculation. OnGUI draws the icon and number for the authority player when the in-game UI is
 * on.
 */
using RoR2;
using UnityEngine;

namespace NS_Goku
{
    public class ZenkaiHandler : CharacterModComponent
    {
        //When the player Revives, their "Zenkai Counter" is incremented
        //Giving Them a % stat boost to all stats.
        private static int m_zenkaiBoostCounter = 0;
        private Vector2 m_zenkaiIconScaledPosition = Vector2.zero;
        private Vector2 m_zenkaiIconScaledSize = Vector2.zero;
        private Vector2 m_zenkaiCounterScaledPosition = Vector2.zero;

        private readonly Vector2 m_zenkaiIconPercentPosition = new Vector2(0.282f, 0.8958f);
        /// <summary>
        /// OnGUI makes the icon square by copying the scaled width into the height, so only the x
        /// fraction here sets its size.
        /// </summary>
        private readonly Vector2 m_zenkaiIconPercentSize = new Vector2(0.0500f, 0f);
        private readonly Vector2 m_zenkaiCounterPercentPosition = new Vector2(0.282f, 0.9300f);
        /// <summary>
        /// The bundle is removed by this name before a new one is added under the same name.
        /// </summary>
        private const string m_bsbName = "ZenkaiBoost";
        public static int GetZenkaiBoostCounter()
        {
            return m_zenkaiBoostCounter;
        }

        public static void ResetZenkaiBoostCounter()
        {
            m_zenkaiBoostCounter = 0;
        }

        public void IncrementZenkaiBoostCounter()
        {
            m_zenkaiBoostCounter++;

            // While the body is dead only the count changes. The bonus is rebuilt by Init or by
            // the next increment made while alive.
            if (GetCharacterBody().healthComponent.alive)
            {
                RecalculateZenkaiBonusStats();
            }
        }


        public void RecalculateZenkaiBonusStats()
        {
            if (IsAuthority())
            {
                // This removal happens even when the counter is 0, so after a reset the next
                // recalculation drops the bonus.
                GetComponent<BonusStatHandler>().RemoveBonusStatBundle(m_bsbName);

                if (m_zenkaiBoostCounter > 0)
                {
                    BonusStatBundle statBundle = new BonusStatBundle(m_bsbName);

                    // The bonus grows linearly with the count. Example: 3 boosts give 3 ×
                    // PercentToMult(10), applied to each of the five stats below.
                    float statBonus = KingUtil.PercentToMult(10) * m_zenkaiBoostCounter;
                    statBundle.AddBonusStat("damage", true, statBonus);
                    statBundle.AddBonusStat("armor", true, statBonus);
                    statBundle.AddBonusStat("attackSpeed", true, statBonus);
                    statBundle.AddBonusStat("moveSpeed", true, statBonus);
                    statBundle.AddBonusStat("regen", true, statBonus);

                    GetComponent<BonusStatHandler>().AddBonusStatBundle(statBundle);
                }

                // Forced whether or not a bundle was added, so removing the bonus also takes
                // effect at once.
                GetComponent<BonusStatHandler>().ForceRecalculateStats();
            }  
        }

        public override void Init()
        {
            base.Init();
            RecalculateZenkaiBonusStats();
        }

        protected override void InternalUpdate()
        {
        }

        public void OnGUI()
        {
            if (!IsAuthority())
            {
                return;
            }

            if (!CharacterMainPlugin.ShowInGameUI)
            {
                return;
            }

            m_zenkaiIconScaledSize = CharacterMainPlugin.GetScreenSizeScaled(m_zenkaiIconPercentSize);
            // The icon is drawn square by copying the scaled width into the height.
            m_zenkaiIconScaledSize.y = m_zenkaiIconScaledSize.x;

            m_zenkaiIconScaledPosition = CharacterMainPlugin.GetScreenSizeScaled(m_zenkaiIconPercentPosition);
            m_zenkaiCounterScaledPosition = CharacterMainPlugin.GetScreenSizeScaled(m_zenkaiCounterPercentPosition);

            //The icon only exists once the assets have loaded, so a null check will make sure it exists.
            if (Assets.ZenkaiBoostIcon != null)
            {
                GUI.DrawTexture(new Rect(m_zenkaiIconScaledPosition, m_zenkaiIconScaledSize), Assets.ZenkaiBoostIcon.texture, ScaleMode.StretchToFill, true, 1f, Color.white, 0f, 0f);

                // The count box reuses the icon's size and is drawn at its own lower position. It
                // sits inside the null check, so the number is hidden until the icon asset exists.
                GUI.Box(new Rect(m_zenkaiCounterScaledPosition, m_zenkaiIconScaledSize), new GUIContent(m_zenkaiBoostCounter.ToString()), CreateZenkaiTextGUIStyle());
            }
        }

        /// <summary>
        /// Centers bold white text, scaling font size to match screen resolution
        /// </summary>
        private GUIStyle CreateZenkaiTextGUIStyle()
        {
            // A new style is built on every OnGUI call. Example: at a screen width equal to
            // REFERENCE_WIDTH_HEIGHT.x the font size is 12, and at twice that width it is 24.
            return new GUIStyle
            {
                alignment = TextAnchor.MiddleCenter,
                imagePosition = ImagePosition.TextOnly,
                fontStyle = FontStyle.Bold,
                richText = true,
                normal =
            {
                textColor = Color.white
            },
                fontSize = Mathf.RoundToInt(12 * (Screen.width / CharacterMainPlugin.REFERENCE_WIDTH_HEIGHT.x)),

            };
        }

    }
}
