/*
 * Draws an immediate-mode Unity GUI panel on the character select screen, where the player builds
 * the list of main transformations the character will have. The panel has a scrollable column of
 * chosen forms, an info pane for the selected one, REMOVE and SHOW MORE buttons, and a grid of
 * forms not yet chosen. Every list change goes through TransformationBank; this class keeps only
 * the scroll positions, the selected list position and whether the add-more grid is open.
 * CheckDrawTrainingMenuUI tracks when the panel becomes visible or hidden and swaps the preview
 * model on each change, while DrawTrainingMenuUI rebuilds all controls on every GUI pass.
 */
using R2API.Utils;
using RoR2;
using RoR2.Skills;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Permissions;
using UnityEngine;

namespace NS_Goku {
    //Character select header index of the Overview tab, renamed Transformations while Goku is selected
    public enum EEndMenuHeaders {
        /// <summary>
        /// Compared with m_currentlySelectedHeaderIdx, so the panel shows only while header 0 is
        /// the active one.
        /// </summary>
        TRANSFORMATIONSELECT = 0
    }

    //the main goal of this class was to move all the gui code to its own class so the main CharacterMain class wouldn't be cluttered

    public class TrainingMenuUI {

        public Vector2 m_transformationListScrollPosition = Vector2.zero; //the scroll position for the main scrollable list

        public Vector2 m_moreTransformationListScrollPosition = Vector2.zero; //the scroll position for the menu that displays all transformations to add to your list

        /// <summary>
        /// A position in the chosen runtime list, not a row on screen and not a bank index. Slot 0
        /// is never selectable: this default, SetupTrainingMenuUI, the info check and the clamp
        /// after removal all keep the value at 1 or more.
        /// </summary>
        private int m_selectedTransformationIndex = 1; //index of the main transformation that the user selected from the "transformation bank"
        public int m_currentlySelectedHeaderIdx; //keeps track of ui section you are on
        /// <summary>
        /// The layout constants are fractions of the screen, turned into pixels by
        /// CharacterMainPlugin.GetScreenSizeScaled; for example, the main list starts 5.2% across
        /// and 35% down.
        /// </summary>
        private const float m_transformationList_PosPercentY = .35f;
        private const float m_transformationList_PosPercentX = .052f;

        private const float m_transformationDisplayTitlePosX = .14f;
        private const float m_mainTransformationButtonPercentSize = .06f;
        private const float m_transformationListView_SizePercentX = .07f;
        private const float m_transformationListView_SizePercentY = .35f;
        private const float m_transformationAddMoreButton_SizePercentX = .23f;
        private const float m_transformationAddMoreButton_SizePercentY = .04f;
        private const float m_transformationAddMoreMenu_SizePercentX = .35f;
        private const float m_transformationAddMoreMenu_PosPercentY = .2f;

        /// <summary>
        /// Column count of the add-more grid, also used to size its background box to exactly five
        /// buttons wide.
        /// </summary>
        private const int SHOW_MORE_NUM_PER_ROW = 5;

        /// <summary>
        /// Toggled by SHOW MORE and forced false when no transformations are left to add, so the
        /// grid never stays open while empty.
        /// </summary>
        private bool m_showMoreTransformationsMenu;

        /// <summary>
        /// Change detection: the preview model is swapped only on the frame when visibility flips,
        /// not on every frame, and the same flag is returned so the caller can skip drawing.
        /// </summary>
        public bool CheckDrawTrainingMenuUI() {
            bool toDraw = CharacterMainPlugin.ShowTrainingUI && m_currentlySelectedHeaderIdx == (int)EEndMenuHeaders.TRANSFORMATIONSELECT;
            if (m_isCurrentlyDisplaying != toDraw) {
                m_isCurrentlyDisplaying = toDraw;
                if (m_isCurrentlyDisplaying) {
                    OnStartDisplaying();
                }
                else {
                    OnEndDisplaying();
                }
            }

            return toDraw;
        }

        /// <summary>
        /// Starts false, so the first call that finds the panel visible runs OnStartDisplaying.
        /// </summary>
        private bool m_isCurrentlyDisplaying = false;

        public void OnStartDisplaying() {
            DisplayTransformationVisualFromSelectedIndex();
        }

        public void OnEndDisplaying() {
            // Reverts the preview to the bank entry named Base Form, the name TBaseForm sets, so
            // leaving the panel undoes the shown form's hair, eyes and aura.
            DisplayTransformationVisual(TransformationBank.FindLoadedTransformation("Base Form") as MainTransformationState);
        }

        //configure the ui settings
        public void SetupTrainingMenuUI() {
            // Restores the first selectable slot; see m_selectedTransformationIndex.
            m_selectedTransformationIndex = 1;
        }

        public void DrawTrainingMenuUI() {
            // Order matters here: controls drawn later paint over earlier ones, so the add-more
            // grid is drawn last and lies on top of the list and info pane.
            DrawMainTransformationList();
            DrawTransformationInfo();
            if (m_showMoreTransformationsMenu) {
                DrawOtherTransformationsMenu();
            }
        }

        private void DrawOtherTransformationsMenu() {

            // The menu's top-left corner sits 40% across and 20% down. Buttons are square, with
            // their size taken from the screen width only.
            Vector2 menuPos = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(.4f, m_transformationAddMoreMenu_PosPercentY));   //position we display this menu
            float buttonSize = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(m_mainTransformationButtonPercentSize, 0)).x;            //button we click to choose more transformations to add
            Vector2 realMenuSize = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(m_transformationAddMoreMenu_SizePercentX, .5f));                //scrollable fake size of the real max
            // Content rect of the scroll view, a little smaller than the view itself. The vertical
            // scroll bar is always shown because of the last argument to BeginScrollView.
            Vector2 fakeMenuSize = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(.335f, .485f));  //actual fake size to generate inside 

            List<int> leftoverMainTransformationIndexes = TransformationBank.GetLeftoverMainTransformationIndexes();  //all the transformation indexes we have not added yet, by getting this we know which buttons to generate 

            GUI.Box(new Rect(menuPos.x, menuPos.y, buttonSize * SHOW_MORE_NUM_PER_ROW, realMenuSize.y), ""); //creates a dark background
            m_moreTransformationListScrollPosition = GUI.BeginScrollView(new Rect(menuPos.x, menuPos.y, realMenuSize.x, realMenuSize.y),
           m_moreTransformationListScrollPosition, new Rect(0, 0, fakeMenuSize.x, fakeMenuSize.y), false, true);

            // Rows are rounded up. With 7 leftover indexes, 7/5 = 1.4 gives 2 rows, and the index
            // check below leaves the last 3 slots of row 2 empty.
            int numRows = Mathf.CeilToInt((float)leftoverMainTransformationIndexes.Count / SHOW_MORE_NUM_PER_ROW);  //maximum 5 across, so divide by how many we already have
            // A running count across both loops, separate from i and j, so each leftover index is
            // visited once, row by row.
            int index = 0;  //need this to ignore the global i in the nested loop
            for (int i = 0; i < numRows; i++) {
                for (int j = 0; j < SHOW_MORE_NUM_PER_ROW; j++) {
                    if (index < leftoverMainTransformationIndexes.Count) {
                        int mainTransformationIndex = leftoverMainTransformationIndexes[index];
                        TransformationState mainTransformationState = TransformationBank.GetLoadedTransformation(mainTransformationIndex);
                        if (mainTransformationState != null) {
                            string transformationString = mainTransformationState.GetAbbreviation();
                            // Button coordinates are relative to the scroll content: column j and
                            // row i, each times the square button size.
                            if (GUI.Button(new Rect(j * buttonSize, i * buttonSize, buttonSize, buttonSize), new GUIContent((transformationString)), CreateTransformationButtonGUIStyle(false))) {
                                // Adding a form does not move the selection; the preview is
                                // refreshed from the unchanged selected slot.
                                TransformationBank.AddChosenRuntimeTransformationIndex(mainTransformationIndex, ETransformationType.MAIN);  //add this main transformation to our runtime chosen list
                                DisplayTransformationVisualFromSelectedIndex();
                            }
                        }
                        // Advances even when a loaded state is null, so such an entry leaves a
                        // blank cell rather than shifting the later buttons.
                        index++;
                    }
                }
            }

            GUI.EndScrollView();
        }

        private void DisplayTransformationVisualFromSelectedIndex() {
            // Two-step lookup: the selected list position gives a bank index, and the bank index
            // gives the loaded state. A state that is not a MainTransformationState arrives here
            // as null.
            TransformationState previewState = TransformationBank.GetLoadedTransformation(TransformationBank.GetChosenRuntimeTransformationIndex(m_selectedTransformationIndex));
            DisplayTransformationVisual(previewState as MainTransformationState);
        }

        public void DisplayTransformationVisual(MainTransformationState mTState) {
            //display the correct visuals!!
            if (CharacterMainPlugin.characterSelectController != null) {
                // Only the first display pad is updated, and only when its instance is named as a
                // Goku display model.
                GameObject displayPad = CharacterMainPlugin.characterSelectController.characterDisplayPads[0].displayInstance;
                if (displayPad != null && displayPad.name.Contains("Goku_Display")) {
                    // Transform.Find without a path searches only the direct children of the pad's
                    // first child.
                    if (displayPad.transform.GetChild(0).Find("Goku_Display").gameObject != null) {

                        CharacterModelSwap swapper = displayPad.GetComponent<CharacterModelSwap>();
                        if (swapper != null) {
                            // Hair index, eye material, hair material override and abbreviation
                            // all come from the state's init values; Super Saiyan, for example,
                            // gives SSJ hair, cyan eyes and the yellow hair material.
                            swapper.ChangeBodyMain(mTState.GetHairIndex(), mTState.GetEyeMaterial(), mTState.GetSSJHairMaterialOverride(), mTState.GetAbbreviation());
                            // The looping aura is placed one unit up; a form with a null aura,
                            // such as the base form, passes null here.
                            swapper.ChangeLoopingAura(mTState.GetLoopingAura(), ETransformationType.MAIN, new Vector3(0, 1, 0));
                        }
                    }
                }
            }
        }

        private void DrawMainTransformationList() {
            Vector2 mainListPos = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(m_transformationList_PosPercentX, m_transformationList_PosPercentY));
            Vector2 buttonSize = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(m_mainTransformationButtonPercentSize, m_mainTransformationButtonPercentSize));
            Vector2 fakeMainTransformationListViewSize = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(.055f, 0));
            // Content height is the count from
            // GetChosenRuntimeMainTransformationIndexesCount(false, false) times the button width,
            // so 4 counted forms make the content 4 buttons tall.
            fakeMainTransformationListViewSize.y = TransformationBank.GetChosenRuntimeMainTransformationIndexesCount(false, false) * buttonSize.x;
            Vector2 mainTransformationListViewSize = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(m_transformationListView_SizePercentX, m_transformationListView_SizePercentY));
            m_transformationListScrollPosition = GUI.BeginScrollView(new Rect(mainListPos.x, mainListPos.y, mainTransformationListViewSize.x, mainTransformationListViewSize.y),
            m_transformationListScrollPosition, new Rect(0, 0, fakeMainTransformationListViewSize.x, fakeMainTransformationListViewSize.y), false, true);

            // Counts only the buttons that are drawn, so hidden entries leave no gap, while i
            // stays the list position stored as the selection. With a chosen list of Base, SSJ,
            // SSJ2, SSJ sits in row 0 with i = 1 and SSJ2 in row 1 with i = 2.
            float heightPosIndex = 0; //this will allow us to skip transformations that are markedAsEndTransformation or IsUltraInstinct
            for (int i = 0; i < TransformationBank.GetChosenRuntimeTransformationIndexesCount(); i++) {
                TransformationState transformationState = TransformationBank.GetLoadedTransformation(TransformationBank.GetChosenRuntimeTransformationIndex(i));

                // Base form, non-main and Ultra Instinct entries get no button.
                if (!transformationState.IsBaseForm() && transformationState.GetTransformationType() == ETransformationType.MAIN) { //hide base form for now
                    MainTransformationState mtState = transformationState as MainTransformationState;
                    if (mtState != null && !mtState.IsUltraInstinct()) {
                        string transformationString = transformationState.GetAbbreviation();
                        if (GUI.Button(new Rect(0, heightPosIndex * buttonSize.x, buttonSize.x, buttonSize.x), new GUIContent((transformationString)), CreateTransformationButtonGUIStyle(i == m_selectedTransformationIndex))) {
                            // Clicking the form that is already selected does nothing, so the
                            // preview model is not rebuilt.
                            if (m_selectedTransformationIndex != i) { //Changes if we select a new transformation
                                m_selectedTransformationIndex = i;
                                DisplayTransformationVisualFromSelectedIndex();
                            }
                        }
                        heightPosIndex++;
                    }
                }
            }
            GUI.EndScrollView();
        }

        private void DrawTransformationInfo() {
            Vector2 titlePos = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(m_transformationDisplayTitlePosX, m_transformationList_PosPercentY));       //position we use for the transformation titles
            Vector2 infoPos = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(m_transformationDisplayTitlePosX, m_transformationList_PosPercentY + .035f));          //position we use for drawing the transformation infos (same position with small gap to the right from title)
            Vector2 displayInfoSize = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(.22f, 0));           //size box we display transformation info on 
            Vector2 menuSize = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(.2f, 0));                 //for skills - sizeish menu we use to determine renders of skill info
            Vector2 textureSize = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(.035f, 0));         //for skills - size texture render of unique skill
            textureSize.y = textureSize.x;
            // Vertical step between info lines: the scaled 1.4% height, multiplied again by the
            // ratio of actual to reference screen height. When the screen height equals the
            // reference height, that ratio is 1.
            float heightIncrease = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(0, .014f)).y * ((float)Screen.height / CharacterMainPlugin.REFERENCE_WIDTH_HEIGHT.y); //increases the height of a gui box when displaying transformation info
            // Running y cursor. Each drawn box advances it, so rows that are skipped take no
            // space.
            float heightPosInfo = infoPos.y;  //each new info will be at a new height (and it changes if description is longer or objects aren't displayed)

            //in game transformation display
            if (m_selectedTransformationIndex >= 1) {
                TransformationState mTransformationState = TransformationBank.GetLoadedTransformation(TransformationBank.GetChosenRuntimeTransformationIndex(m_selectedTransformationIndex));
                if (mTransformationState != null) {
                    //normal display info, transformation name
                    GUI.Box(new Rect(titlePos.x, titlePos.y, menuSize.x, 20), CharacterMainPlugin.ColorText(mTransformationState.GetName(), CharacterMainPlugin.TRANSFORMATION_HEX_COLOUR), CreateDisplayTitleTextGUIStyle());
                    if (mTransformationState.GetTransformationType() == ETransformationType.MAIN) {
                        MainTransformationState mState = mTransformationState as MainTransformationState;
                        if (mState != null) {
                            //power level requirement
                            GUI.Box(new Rect(infoPos.x, heightPosInfo, menuSize.x, 20), "Power Level Needed: " + CharacterMainPlugin.ColorText(mState.GetPowerLevelRequirementToUnlock().ToString("n0"), CharacterMainPlugin.EXTRAINFO_HEX_COLOUR), CreateDisplayInfoTextGUIStyle());
                            heightPosInfo += heightIncrease;

                            //add ki drain
                            GUI.Box(new Rect(infoPos.x, heightPosInfo, menuSize.x, 20), "Ki Drain: " + CharacterMainPlugin.ColorText(mState.GetKiDrain().ToString("n0") + " Per Second", CharacterMainPlugin.KI_HEX_COLOUR), CreateDisplayInfoTextGUIStyle());
                            heightPosInfo += heightIncrease;

                            // One is subtracted first because the modifier is a multiplier: Super
                            // Saiyan's 1.25 becomes 0.25 before MultToPercent turns it into the
                            // shown bonus.
                            GUI.Box(new Rect(infoPos.x, heightPosInfo, menuSize.x, 20), "Charge Power: " + CharacterMainPlugin.ColorText("+" + KingUtil.MultToPercent(mState.GetChargeMultMod() - 1f).ToString("n0") + "%", "#E5C962"), CreateDisplayInfoTextGUIStyle());
                            heightPosInfo += heightIncrease;
                        }

                        // Each bonus stat in the bundle gets its own line, so the pane grows with
                        // the number of stats.
                        BonusStatBundle tBonusBundle = mTransformationState.GenerateBonusStatBundle();
                        for (int i = 0; i < tBonusBundle.GetBonusStatsCount(); i++) {
                            GUI.Box(new Rect(infoPos.x, heightPosInfo, menuSize.x, 20), tBonusBundle.GetBonusStat(i).GetStatDisplay(), CreateDisplayInfoTextGUIStyle());
                            heightPosInfo += heightIncrease;
                        }

                        //unique skill info
                        heightPosInfo += heightIncrease / 2;
                        GUI.Box(new Rect(infoPos.x, heightPosInfo, menuSize.x, 20), CharacterMainPlugin.ColorText("Ultimate Skill", "#FF5400"), CreateDisplayTitleTextGUIStyle());
                        string uniqueSkillDescription = "";
                        string uniqueSkillName = "None";
                        Texture uniqueSkillTexture = null;
                        // Stays false when the name is empty or no SkillDef is found; then only
                        // the name box, showing None, is drawn.
                        bool uniqueSkillHasInfo = false;
                        if (mState.GetUniqueSkillName() != "") {
                            // The skill is found by its catalog name, so each form's
                            // m_uniqueSkillName has to match a registered skill name for its
                            // details to appear.
                            SkillDef skilldef = SkillCatalog.GetSkillDef(SkillCatalog.FindSkillIndexByName(mState.GetUniqueSkillName()));
                            if (skilldef != null) {
                                uniqueSkillName = skilldef.skillName;
                                // The description is pulled by reflection from a public static
                                // GetSkillDescription on the skill's activation state type, called
                                // with no instance and no arguments.
                                uniqueSkillDescription = skilldef.activationState.stateType.GetMethod("GetSkillDescription", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).Invoke(null, null) as string;
                                uniqueSkillTexture = skilldef.icon.texture;
                                uniqueSkillHasInfo = true;
                            }
                        }
                        heightPosInfo += heightIncrease * 1.2f;
                        GUI.Box(new Rect(infoPos.x, heightPosInfo, menuSize.x, 20), CharacterMainPlugin.ColorText(uniqueSkillName, CharacterMainPlugin.SKILL_HEX_COLOUR), CreateDisplayInfoTextGUIStyle()); //skill name

                        if (uniqueSkillHasInfo) {
                            heightPosInfo += heightIncrease * 1.2f;
                            // The icon is placed at the scaled .22 width offset rather than at
                            // infoPos.x, and it is one square icon size tall; the description
                            // starts just below it.
                            GUI.DrawTexture(new Rect(displayInfoSize.x, heightPosInfo, textureSize.x, textureSize.y), uniqueSkillTexture); //skill texture   
                            heightPosInfo += textureSize.y * 1.1f;
                            GUI.Box(new Rect(infoPos.x, heightPosInfo, menuSize.x, 20), uniqueSkillDescription, CreateDisplayUniqueSkillInfoTextGUIStyle()); //skill description
                        }
                    }
                }
            }

            Vector2 removeButtonPos = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(m_transformationList_PosPercentX, .72f));
            // REMOVE appears only while more than one main transformation is counted, so the last
            // one cannot be removed.
            if (TransformationBank.GetChosenRuntimeMainTransformationIndexesCount(false, false) > 1) {
                Vector2 removeButtonSize = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(m_transformationListView_SizePercentX, .03f));
                if (GUI.Button(new Rect(removeButtonPos.x, removeButtonPos.y, removeButtonSize.x, removeButtonSize.y), new GUIContent(("REMOVE")), CreateButtonGUIStyle())) {
                    TransformationBank.RemoveChosenRuntimeTransformationIndex(m_selectedTransformationIndex);
                    // The selection steps back one and is clamped to the range 1 to count-1.
                    // Removing slot 2 of Base, SSJ, SSJ2 selects slot 1, and removing slot 1 gives
                    // 0, which is clamped back up to 1.
                    m_selectedTransformationIndex--; //move our view back if we remove one
                    m_selectedTransformationIndex = Mathf.Clamp(m_selectedTransformationIndex, 1, TransformationBank.GetChosenRuntimeTransformationIndexesCount() - 1);
                    DisplayTransformationVisualFromSelectedIndex();
                }
            }

            // With nothing left to add, the toggle is hidden and the menu is closed.
            if (TransformationBank.GetLeftoverMainTransformationIndexes().Count > 0) {
                Vector2 showMoreButtonSize = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(m_transformationListView_SizePercentX, .03f));
                Vector2 showMoreButtonPos = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(m_transformationList_PosPercentX, .75f));
                Vector2 showMorePos = CharacterMainPlugin.GetScreenSizeScaled(new Vector2(m_transformationAddMoreButton_SizePercentX, m_transformationAddMoreButton_SizePercentY));
                if (GUI.Button(new Rect(showMoreButtonPos, showMoreButtonSize), new GUIContent(("SHOW MORE")), CreateButtonGUIStyle())) {
                    m_showMoreTransformationsMenu = !m_showMoreTransformationsMenu;
                }
            }
            else { m_showMoreTransformationsMenu = false; }
        }

        //helper gui function for creating the style of the main transformations on their buttons
        private GUIStyle CreateTransformationButtonGUIStyle(bool isSelected) {
            // Copies the skin's button style, keeping its background, then scales the 14-point
            // font by screen width over the reference width, so a screen twice the reference width
            // gets a 28-point font.
            GUIStyle myStyle = new GUIStyle(GUI.skin.button);
            myStyle.alignment = TextAnchor.MiddleCenter;
            myStyle.imagePosition = ImagePosition.ImageLeft;
            myStyle.fontStyle = FontStyle.Bold;
            myStyle.richText = true;
            myStyle.normal.textColor = Color.white;
            myStyle.fontSize = Mathf.RoundToInt(14 * ((float)Screen.width / CharacterMainPlugin.REFERENCE_WIDTH_HEIGHT.x));
            // The selected form's label is green in both the normal and hover states, so the
            // highlight stays while the mouse is over it.
            if (isSelected) { //if we are on that transformation, give it some highlight
                myStyle.normal.textColor = Color.green;
                myStyle.hover.textColor = Color.green;
            }
            return myStyle;
        }

        private GUIStyle CreateDisplayTitleTextGUIStyle() {
            return new GUIStyle() {
                alignment = TextAnchor.MiddleCenter,
                imagePosition = ImagePosition.ImageLeft,
                fontStyle = FontStyle.Bold,
                richText = true,
                normal = { textColor = Color.white },
                fontSize = Mathf.RoundToInt(20 * ((float)Screen.width / CharacterMainPlugin.REFERENCE_WIDTH_HEIGHT.x))
            };
        }

        private GUIStyle CreateDisplayInfoTextGUIStyle() {
            return new GUIStyle() {
                alignment = TextAnchor.MiddleCenter,
                imagePosition = ImagePosition.ImageLeft,
                fontStyle = FontStyle.Bold,
                richText = true,
                normal = { textColor = Color.white },
                fontSize = Mathf.RoundToInt(12 * ((float)Screen.width / CharacterMainPlugin.REFERENCE_WIDTH_HEIGHT.x))
            };
        }

        private GUIStyle CreateDisplayUniqueSkillInfoTextGUIStyle() {
            // Top-aligned and word-wrapped so a long skill description flows down from the top of
            // its box.
            return new GUIStyle() {
                alignment = TextAnchor.UpperCenter,
                imagePosition = ImagePosition.ImageLeft,
                fontStyle = FontStyle.Bold,
                richText = true,
                normal = { textColor = Color.white },
                fontSize = Mathf.RoundToInt(10 * ((float)Screen.width / CharacterMainPlugin.REFERENCE_WIDTH_HEIGHT.x)),
                wordWrap = true
            };
        }

        private GUIStyle CreateButtonGUIStyle() {
            // Same as the unselected transformation button style but at 11 points, used for REMOVE
            // and SHOW MORE.
            GUIStyle myStyle = new GUIStyle(GUI.skin.button);
            myStyle.alignment = TextAnchor.MiddleCenter;
            myStyle.imagePosition = ImagePosition.ImageLeft;
            myStyle.fontStyle = FontStyle.Bold;
            myStyle.richText = true;
            myStyle.normal.textColor = Color.white;
            myStyle.fontSize = Mathf.RoundToInt(11 * ((float)Screen.width / CharacterMainPlugin.REFERENCE_WIDTH_HEIGHT.x));
            return myStyle;
        }
    }
}
