// Stand-in for Risk of Rain 2's menus (RoR2.UI): main menu, character select with its header tabs, display pads and
// loadout panel, and the pause screen. The methods the mod hooks run through their On.* hook events.
using System.Collections.Generic;
using UnityEngine;

namespace RoR2.UI
{
    public class HGButton : MonoBehaviour { }

    public class HGTextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
    }

    public class LanguageTextMeshController : MonoBehaviour
    {
        private string m_token;

        // The token's text shows on the text of this object (or its children); the stand-in's language gives tokens as they are.
        public string token
        {
            get => m_token;
            set
            {
                m_token = value;
                HGTextMeshProUGUI label = GetComponentInChildren<HGTextMeshProUGUI>();
                if (label != null)
                {
                    label.text = value;
                }
            }
        }
    }

    public class HGHeaderNavigationController : MonoBehaviour
    {
        [System.Serializable]
        public struct Header
        {
            public HGButton headerButton;
            public string headerName;
            public GameObject headerRoot;
        }

        public Header[] headers = new Header[0];

        public int currentHeaderIndex { get; private set; }

        private void Start()
        {
            RebuildHeaders();
        }

        // Host-facing: the player clicks the tab with that name.
        public void ChooseHeader(string headerName)
        {
            int index = System.Array.FindIndex(headers, header => header.headerName == headerName);
            if (index >= 0)
            {
                currentHeaderIndex = index;
                RebuildHeaders();
            }
        }

        private void RebuildHeaders()
        {
            On.RoR2.UI.HGHeaderNavigationController.Call_RebuildHeaders(static self => self.RebuildHeadersBody(), this);
        }

        private void RebuildHeadersBody()
        {
            for (int i = 0; i < headers.Length; i++)
            {
                if (headers[i].headerRoot != null)
                {
                    headers[i].headerRoot.SetActive(i == currentHeaderIndex);
                }
            }
        }

        private void LateUpdate()
        {
            On.RoR2.UI.HGHeaderNavigationController.Call_LateUpdate(static self => { }, this);
        }
    }

    public class CharacterSelectController : MonoBehaviour
    {
        public struct CharacterPad
        {
            public Transform padTransform;
            public GameObject displayInstance;
        }

        public CharacterPad[] characterDisplayPads = new CharacterPad[1];
        public SurvivorIndex selectedSurvivorIndex { get; private set; } = SurvivorIndex.None;
        private SurvivorIndex m_shownSurvivor = SurvivorIndex.None;

        private void Start()
        {
            On.RoR2.UI.CharacterSelectController.Call_Start(static self => { }, this);
        }

        public void SelectSurvivor(SurvivorIndex survivor)
        {
            On.RoR2.UI.CharacterSelectController.Call_SelectSurvivor(static (self, s) => self.SelectSurvivorBody(s), this, survivor);
        }

        // The local pad shows an instance of the survivor's display prefab, and the loadout panel shows the survivor's body.
        private void SelectSurvivorBody(SurvivorIndex survivor)
        {
            selectedSurvivorIndex = survivor;
            SurvivorDef survivorDef = SurvivorCatalog.GetSurvivorDef(survivor);
            // Only the first pad is ever filled, as the local player's; the game's character
            // select gives each player in the lobby a pad of their own.
            if (characterDisplayPads[0].displayInstance != null)
            {
                Object.Destroy(characterDisplayPads[0].displayInstance);
                characterDisplayPads[0].displayInstance = null;
            }
            if (survivorDef == null)
            {
                return;
            }
            Transform pad = characterDisplayPads[0].padTransform;
            if (survivorDef.displayPrefab != null)
            {
                characterDisplayPads[0].displayInstance = pad != null
                    ? Object.Instantiate(survivorDef.displayPrefab, pad.position, pad.rotation, pad)
                    : Object.Instantiate(survivorDef.displayPrefab);
            }
        }

        // The loadout panel follows the selected survivor's body, rebuilt in the frame after the selection changes.
        private void Update()
        {
            SurvivorDef survivorDef = SurvivorCatalog.GetSurvivorDef(selectedSurvivorIndex);
            LoadoutPanelController loadoutPanel = GetComponentInChildren<LoadoutPanelController>();
            if (survivorDef != null && survivorDef.bodyPrefab != null && loadoutPanel != null && m_shownSurvivor != selectedSurvivorIndex)
            {
                m_shownSurvivor = selectedSurvivorIndex;
                loadoutPanel.SetDisplayData(new LoadoutPanelController.DisplayData { bodyIndex = BodyCatalog.FindBodyIndex(survivorDef.bodyPrefab.name) });
            }
        }

        public void ClientSetReady()
        {
            // The inner body is empty, so readying does nothing unless a hook acts; in the game
            // this call marks the local player ready for the run.
            On.RoR2.UI.CharacterSelectController.Call_ClientSetReady(static self => { }, this);
        }

        private void OnDisable()
        {
            On.RoR2.UI.CharacterSelectController.Call_OnDisable(static self => { }, this);
        }
    }

    public class LoadoutPanelController : MonoBehaviour
    {
        public struct DisplayData
        {
            public BodyIndex bodyIndex;
        }

        private DisplayData currentDisplayData = new DisplayData { bodyIndex = BodyIndex.None };
        private readonly List<Row> rows = new List<Row>();

        // Host-facing: what the panel shows, one line a skill slot with its choices.
        public IEnumerable<string> rowTexts
        {
            get
            {
                foreach (Row row in rows)
                {
                    yield return row.ToString();
                }
            }
        }

        public void SetDisplayData(DisplayData displayData)
        {
            currentDisplayData = displayData;
            Rebuild();
        }

        private void Rebuild()
        {
            On.RoR2.UI.LoadoutPanelController.Call_Rebuild(static self => self.RebuildBody(), this);
        }

        // A row for each skill slot of the body.
        private void RebuildBody()
        {
            DestroyRows();
            CharacterBody body = BodyCatalog.GetBodyPrefabBodyComponent(currentDisplayData.bodyIndex);
            if (body == null)
            {
                return;
            }
            GenericSkill[] skillSlots = body.GetComponents<GenericSkill>();
            for (int i = 0; i < skillSlots.Length; i++)
            {
                rows.Add(Row.FromSkillSlot(this, currentDisplayData.bodyIndex, i, skillSlots[i]));
            }
        }

        private void DestroyRows()
        {
            // Only the list is cleared here; in the game the rows are UI objects that get
            // destroyed.
            rows.Clear();
        }

        private class Row
        {
            private readonly GenericSkill m_skillSlot;
            private readonly int m_skillSlotIndex;

            private Row(GenericSkill skillSlot, int skillSlotIndex)
            {
                m_skillSlot = skillSlot;
                m_skillSlotIndex = skillSlotIndex;
            }

            /// <summary>
            /// The owner and body index are ignored and no buttons are built, so a row is only
            /// text; in the game each row places a button for every variant under the panel.
            /// </summary>
            public static Row FromSkillSlot(LoadoutPanelController owner, BodyIndex bodyIndex, int skillSlotIndex, GenericSkill skillSlot)
            {
                return new Row(skillSlot, skillSlotIndex);
            }

            public override string ToString()
            {
                List<string> choices = new List<string>();
                if (m_skillSlot.skillFamily != null)
                {
                    foreach (Skills.SkillFamily.Variant variant in m_skillSlot.skillFamily.variants)
                    {
                        choices.Add(variant.skillDef != null ? variant.skillDef.skillNameToken : "");
                    }
                }
                return "Skill " + m_skillSlotIndex + ": " + string.Join(" | ", choices);
            }
        }
    }

    public class PauseScreenController : MonoBehaviour
    {
        private void OnEnable()
        {
            On.RoR2.UI.PauseScreenController.Call_OnEnable(static self => { }, this);
        }

        private void OnDisable()
        {
            On.RoR2.UI.PauseScreenController.Call_OnDisable(static self => { }, this);
        }
    }
}

namespace RoR2.UI.MainMenu
{
    public class BaseMainMenuScreen : MonoBehaviour
    {
        public virtual void OnEnter(MainMenuController mainMenuController)
        {
            On.RoR2.UI.MainMenu.BaseMainMenuScreen.Call_OnEnter(static (self, controller) => { }, this, mainMenuController);
        }
    }

    public class MainMenuController : MonoBehaviour
    {
        public BaseMainMenuScreen titleMenuScreen;

        // The menu opens on its title screen.
        private void Start()
        {
            if (titleMenuScreen != null)
            {
                titleMenuScreen.OnEnter(this);
            }
        }
    }
}
