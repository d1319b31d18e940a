/*
 * Replaces the body's stock renderers with a model from the asset bundle, then swaps skin,
 * transformation, hair, eye and aura pieces by toggling named children. Start builds or locates
 * the model, points the CharacterDirection's animator at it, and calls InitBodyParts.
 * InitBodyParts caches renderers under the 'Skin_<id>' child and runs RefreshBodyParts.
 * ChangeBodyMain and ChangeBodyKaioken apply transformation visuals, and RefreshBodyParts hides
 * each skin part that the active transformation supplies. LateUpdate polls a static skin ID shared
 * by all instances and aims the chest and hip bones, while a hide counter drives body visibility
 * on every update.
 */
using RoR2;
using System.Linq;
using UnityEngine;

namespace NS_Goku
{
    public class CharacterModelSwap : CharacterModComponent
    {
        #region VisualVars

        //look at
        public void SetChestTargetLookAt(Vector3 newPos)
        {
            m_chestTargetLookAt = newPos;
        }
        public Vector3 GetChestTargetLookAt()
        {
            return m_chestTargetLookAt;
        }
        /// <summary>
        /// Vector3.zero means no target, and LateUpdate skips the chest look-at for it, so a target
        /// lying exactly at the world origin is ignored.
        /// </summary>
        private Vector3 m_chestTargetLookAt = Vector3.zero;

        /// <summary>
        /// A zero vector leaves the hips untouched. With flipped set, LateUpdate uses down instead
        /// of up as the rotation's up axis, which turns the hips over around the look direction.
        /// </summary>
        public void SetHipRotationVector(Vector3 hipRotationVector, bool flipped = false)
        {
            m_hipRotationVector = hipRotationVector;
            m_hipRotationFlipped = flipped;
        }
        private Vector3 m_hipRotationVector = Vector3.zero;

        public CharacterModelSwap() { }

        //Used for Head in Character Select Screens
        public bool m_isDisplayModel = false;

        //Character's Direction, We might need it for replacements to head hair
        private CharacterDirection direction;
        /// <summary>
        /// Found under the root in Start, only on the non-display path, and used there to set the
        /// crosshair and to find the CharacterModel.
        /// </summary>
        private CharacterBody self;

        /// <summary>
        /// Either the instantiated bundle model or, for display models, an existing child.
        /// GetBodyModelTransform reads its first child, so this must be set before any part lookup.
        /// </summary>
        private GameObject characterModel;


        /// <summary>
        /// This Class Handles all functions needed to manage the characters current body parts
        /// It allows us to load different transformation and skins, without needing unqiue animations and bodies
        /// 
        /// It also allows us to manage the characters bodyparts in general, like enabling and disabling certain body part replacements 
        ///  - These could be perks, or a HUD notification of removal
        /// 
        /// </summary>

        #endregion

        #region Skin

        private string[] boneList = new string[] { "Character1_Reference", "Character1_Hips", "Character1_Spine", "Character1_Spine1", "Character1_Spine2", "Character1_Neck" };

        /// <summary>
        /// MAX is a count, not a part. The order must match BodyPartStrings index for index,
        /// because RefreshBodyParts indexes that array with these values.
        /// </summary>
        public enum EBodyPart
        {
            EYES,
            FACE,
            BUST,
            HANDS,
            LEGS,
            FEET,
            MAX,
        }

        /// <summary>
        /// Each suffix is joined with an underscore to the skin or transformation name. Example:
        /// the eyes of skin 0 are found as 'Skin_0_BP_EYES'.
        /// </summary>
        public string[] BodyPartStrings =
        {
        "BP_EYES",
        "BP_FACE",
        "BP_BUST",
        "BP_HANDS",
        "BP_LEGS",
        "BP_FEET"};

        public const int NUM_SKINS = 2;

        /// <summary>
        /// Static, so one value is shared by every instance, display models included. Each instance
        /// detects a change by comparing its own m_currentSkinID in LateUpdate.
        /// </summary>
        private static int s_currentSkinID = 0;

        /// <summary>
        /// Per-instance ID that picks the 'Skin_&lt;id&gt;' child. It starts at 0, so Start always
        /// builds skin 0 first.
        /// </summary>
        private int m_currentSkinID = 0;

        /// <summary>
        /// Kept so the previously enabled skin can be deactivated before the next one is switched
        /// on.
        /// </summary>
        private Transform m_currentSkinTransform;
        /// <summary>
        /// Likewise holds the enabled transformation child, so ChangeBodyMain can hide it and
        /// RefreshBodyParts can read its name.
        /// </summary>
        private Transform m_currentTransformationTransform;

        public static int GetStaticCurrentSkinID()
        {
            return s_currentSkinID;
        }

        /// <summary>
        /// Only stores the value. Instances apply the swap in their next LateUpdate, and only when
        /// they have authority or are display models.
        /// </summary>
        public static void SetCurrentSkinID(int newID)
        {
            if (s_currentSkinID != newID)
            {
                s_currentSkinID = newID;
                CharacterMainPlugin.DebugLog("s_currentSkinID Changed To = " + s_currentSkinID);

            }
        }

        #endregion

        #region Hair
        //The Transform Hair
        //Should have a MeshRenderer

        private Transform m_hair_base;
        /// <summary>
        /// These hair objects are found under the CustomHairHolder bone, not under the skin, so
        /// they persist across skin changes.
        /// </summary>
        private GameObject m_hair_ssj;
        private GameObject m_hair_ssj3;
        private GameObject m_hair_ui;

        #endregion

        #region PartData

        /// <summary>
        /// Holds every SkinnedMeshRenderer under the body transform, inactive ones included, so
        /// ChangeBodyKaioken also tints skin and transformation parts that are currently hidden.
        /// </summary>
        SkinnedMeshRenderer[] m_bodyRenderers;

        SkinnedMeshRenderer m_faceRenderer;
        SkinnedMeshRenderer m_eyeRenderer;

        SkinnedMeshRenderer m_baseHairRenderer;

        MeshRenderer m_ssjHairRenderer;
        MeshRenderer m_ssj3HairRenderer;
        MeshRenderer m_uiHairRenderer;

        #endregion

        //Hipbone is for Following Camera
        private Transform m_chestBone;
        /// <summary>
        /// Both bones are looked up lazily in LateUpdate. While either bone is null, LateUpdate
        /// retries the lookup instead of posing.
        /// </summary>
        private Transform m_hipBone;
        private bool m_hipRotationFlipped = false;
        //A Function exists for setting the above values

        #region AurasTransformations
        #endregion

        //only for extreme cases, like view room and possible some ragdolls?
        private int m_hideBodyCounter = 0;


        /// <summary>
        /// Order matters here. The skin transform must be set before the face, eye and base hair
        /// lookups, which search under it. RefreshBodyParts runs last so the new skin's parts
        /// follow the active transformation. A lookup that fails leaves the earlier renderer
        /// reference in place.
        /// </summary>
        void InitBodyParts()
        {
            //Disable Current Skin, Reset Current Skin
            if (m_currentSkinTransform != null)
            {
                m_currentSkinTransform.gameObject.SetActive(false);
            }
            // Find without a slash matches only a direct child of the body transform. Example: ID
            // 1 finds 'Skin_1'.
            m_currentSkinTransform = GetBodyModelTransform().transform.Find(GetSkinTransformName());
            //Enable the new skin
            if (m_currentSkinTransform != null)
            {
                m_currentSkinTransform.gameObject.SetActive(true);
            }

            //Bust Body
            FindAndSetBustRenderer();

            //Face
            FindAndSetFaceRenderer();

            //Eyes
            FindAndSetEyeRenderer();

            FindAndSetOriginalHair();

            FindAndSetSSJHairs();

            RefreshBodyParts();
        }

        //used for aura fx
        private GameObject[] m_currentLoopingAurasFX = new GameObject[(int)ETransformationType.MAX_COUNT];

        /// <summary>
        /// Holds one aura per ETransformationType slot. Any old aura in the slot is destroyed
        /// first, and a null newAura only clears the slot.
        /// </summary>
        public void ChangeLoopingAura(GameObject newAura, ETransformationType tType, Vector3 offsetPos)
        {
            //Destory old fx if it exists
            if (m_currentLoopingAurasFX[(int)tType] != null)
            {
                Destroy(m_currentLoopingAurasFX[(int)tType]);
            }

            //Create new Fx Pos
            if (newAura)
            {
                // Spawned at this component's world position plus the offset, then parented to the
                // root object so it moves with the whole character.
                m_currentLoopingAurasFX[(int)tType] = CharacterMainPlugin.SpawnFX(newAura, transform.position + offsetPos, Quaternion.identity);
                if (m_currentLoopingAurasFX[(int)tType])
                {
                    m_currentLoopingAurasFX[(int)tType].transform.SetParent(transform.root);
                }
            }
        }


        //Called when we want disable the skin for whatever reason
        private void SetBodyVisibility(bool isVisible)
        {
            // Display models return early, so the hide counter never affects them.
            if (m_isDisplayModel == true)
                return;

            //Disable Current Skin, Reset Current Skin
            GameObject bust = GetBodyModelTransform().gameObject;
            if (bust)
            {
                // SetActive is called only on a change, because InternalUpdate calls this method
                // on every update.
                if (bust.activeInHierarchy != isVisible)
                {
                    bust.SetActive(isVisible);
                }
            }
        }


        /// <summary>
        /// A counter rather than a flag. Each add needs a matching remove, so overlapping hide
        /// requests keep the body hidden until all of them have ended.
        /// </summary>
        public void AddHideBodyCounter()
        {
            m_hideBodyCounter++;
        }
        public void RemoveHideBodyCounter()
        {
            // The counter never goes below 0, so an extra remove cannot leave a negative count
            // that later hides would have to make up.
            if (m_hideBodyCounter > 0)
            {
                m_hideBodyCounter--;
            }
        }

        protected override void InternalUpdate()
        {
            // The body is visible only when no hide request is open.
            SetBodyVisibility(m_hideBodyCounter == 0);
        }
        //-------------TRANSFORMATIONS--------------

        //FACE AND EYE MATERIALS-----------------------------------------
        #region generic_part_methods
        private void SetEyeMaterial(Material eyeMaterial)
        {
            // Writes slots 0 and 1, so the eye mesh needs at least two material slots. Both slots
            // get the same material, and the array is written back because editing the returned
            // array alone changes nothing on the renderer.
            if (m_eyeRenderer != null)
            {
                Material[] mats = m_eyeRenderer.materials;
                mats[0] = eyeMaterial;
                mats[1] = eyeMaterial;
                m_eyeRenderer.SetMaterials(mats, mats.Length);
            }
        }

        //Hair materials done individualy below


        public void SetAllHairMaterial(Material newMat)
        {
            // Face slot 2 carries the hair material, so the face mesh needs at least three slots.
            // Each hair renderer is reduced to a single slot holding newMat.
            if (m_faceRenderer)
            {
                Material[] mats = m_faceRenderer.materials;
                mats[2] = newMat;
                m_faceRenderer.SetMaterials(mats, mats.Length);
            }

            if (m_baseHairRenderer)
            {
                Material[] mats = new Material[1];
                mats[0] = newMat;
                m_baseHairRenderer.SetMaterials(mats, mats.Length);
            }
            if (m_ssjHairRenderer)
            {
                Material[] mats = new Material[1];
                mats[0] = newMat;
                m_ssjHairRenderer.SetMaterials(mats, mats.Length);
            }
            if (m_ssj3HairRenderer)
            {
                Material[] mats = new Material[1];
                mats[0] = newMat;
                m_ssj3HairRenderer.SetMaterials(mats, mats.Length);
            }
            if (m_uiHairRenderer)
            {
                Material[] mats = new Material[1];
                mats[0] = newMat;
                m_uiHairRenderer.SetMaterials(mats, mats.Length);
            }
        }

        public void SetDisplayOriginalHair(bool show)
        {
            if (m_hair_base)
            {
                if (show)
                {
                    m_hair_base.gameObject.SetActive(true);
                }
                else
                {
                    m_hair_base.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Only the three transformation hair renderers are tinted, and base hair is left as it is.
        /// Reading .materials gives per-renderer material instances, so the shared material asset
        /// keeps its colour.
        /// </summary>
        public void SetAllHairColours(Color newColor)
        {
            //Apply Colour to renderer colour
            if (m_ssjHairRenderer != null)
            {
                m_ssjHairRenderer.materials.First().color = newColor;
            }
            if (m_ssj3HairRenderer != null)
            {
                m_ssj3HairRenderer.materials.First().color = newColor;
            }
            if (m_uiHairRenderer != null)
            {
                m_uiHairRenderer.materials.First().color = newColor;
            }
        }

        public void SetDisplayHairSSJ(bool show)
        {
            if (m_hair_ssj)
            {
                m_hair_ssj.SetActive(show);
            }
        }
        public void SetDisplayHairSSJ3(bool show)
        {
            if (m_hair_ssj3)
            {
                m_hair_ssj3.SetActive(show);
            }
        }
        public void SetDisplayHairUI(bool show)
        {
            if (m_hair_ui)
            {
                m_hair_ui.SetActive(show);
            }
        }
        #endregion

        /// <summary>
        /// Looks for '&lt;skin&gt;_BP_HAIR' directly under the current skin. If it is missing,
        /// m_hair_base and its renderer keep their earlier values.
        /// </summary>
        void FindAndSetOriginalHair()
        {
            Transform foundBaseHair = m_currentSkinTransform.Find(GetSkinTransformName() + "_BP_HAIR");
            if (foundBaseHair != null)
            {
                m_hair_base = foundBaseHair;
                m_baseHairRenderer = m_hair_base.GetComponent<SkinnedMeshRenderer>();
                CharacterMainPlugin.DebugLog("Found BaseHair!");
            }
            else
            {
                CharacterMainPlugin.DebugLog("FindAndSetOriginalHair(); Failed!");
            }

        }

        //This needs to recorded by all materials
        void FindAndSetBustRenderer()
        {
            Transform parent = GetBodyModelTransform();
            // Passing true includes inactive children, so renderers of skins and transformations
            // that are switched off are cached too.
            m_bodyRenderers = parent.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            CharacterMainPlugin.DebugLog("m_bodyRenderers SMR count: " + m_bodyRenderers.Length);
        }
        void FindAndSetFaceRenderer()
        {
            Transform foundFaceRender = m_currentSkinTransform.Find(GetSkinTransformName() + "_BP_FACE");
            if (foundFaceRender != null)
            {
                m_faceRenderer = foundFaceRender.GetComponent<SkinnedMeshRenderer>();
                CharacterMainPlugin.DebugLog("Found m_faceRenderer!");
            }
            else
            {
                CharacterMainPlugin.DebugLog("FindAndSetFaceRenderer(); Failed!");
            }

        }
        void FindAndSetEyeRenderer()
        {
            Transform foundMaterial = m_currentSkinTransform.Find(GetSkinTransformName() + "_BP_EYES");
            if (foundMaterial != null)
            {
                m_eyeRenderer = foundMaterial.GetComponent<SkinnedMeshRenderer>();
                CharacterMainPlugin.DebugLog("Found m_eyeRenderer!");
            }
            else
            {
                CharacterMainPlugin.DebugLog("FindAndSetEyeRenderer(); Failed!");
            }
        }


        /// <summary>
        /// Walks down the boneList path one level at a time. At each level it scans the children
        /// for the next expected name, descends when it finds one, and checks that bone for a
        /// 'CustomHairHolder' child. The walk stops at the first bone that has the holder. If a
        /// level lacks the expected bone, or the list runs out, no hair fields are set.
        /// </summary>
        void FindAndSetSSJHairs()
        {
            CharacterMainPlugin.DebugLog("FindAndSetSSJHairs(); Started!");
            Transform foundCustomHairHolder = null;
            int currBone = 0;
            int boneIndex = 0;

            Transform parent = GetBodyModelTransform();

            CharacterMainPlugin.DebugLog("parentName = " + parent.name);

            while (foundCustomHairHolder == null && boneIndex < boneList.Length)
            {
                // Running out of children at a level means the expected bone is missing there, so
                // the walk ends.
                if (currBone < parent.childCount)
                {
                    if (parent.GetChild(currBone).name == boneList[boneIndex])
                    {
                        parent = parent.GetChild(currBone);
                        currBone = 0;
                        boneIndex++;

                        //Find Hair
                        Transform findHairHolder = parent.Find("CustomHairHolder");
                        if (findHairHolder != null)
                        {
                            foundCustomHairHolder = findHairHolder;
                        }

                    }
                    else
                    {
                        currBone++;
                    }
                }
                else
                {
                    break;
                }
            }

            if (foundCustomHairHolder == null)
            {
                CharacterMainPlugin.DebugLog("FindAndSetSSJHairs(); Failed To find Custom Hair Holder");
                return;
            }


            // The three hair lookups are independent. A missing one leaves its own fields
            // unchanged and does not stop the others.
            Transform ssj = foundCustomHairHolder.Find("SuperSaiyanHair");
            if (ssj != null)
            {
                m_hair_ssj = ssj.gameObject;
                if (m_hair_ssj != null)
                {
                    CharacterMainPlugin.DebugLog("m_ssjHairRenderer is Set!");
                    m_ssjHairRenderer = m_hair_ssj.GetComponent<MeshRenderer>();
                }
                CharacterMainPlugin.DebugLog("END SEARCH: SSJ HAIR FOUND");
            }
            else
            {
                CharacterMainPlugin.DebugLog("END SEARCH: SSJ HAIR NOT FOUND");
            }

            Transform ssj3 = foundCustomHairHolder.Find("SuperSaiyan3Hair");
            if (ssj3 != null)
            {
                m_hair_ssj3 = ssj3.gameObject;
                if (m_hair_ssj3 != null)
                {
                    m_ssj3HairRenderer = m_hair_ssj3.GetComponent<MeshRenderer>();
                }
                CharacterMainPlugin.DebugLog("END SEARCH: SSJ3 HAIR FOUND");
            }
            else
            {
                CharacterMainPlugin.DebugLog("END SEARCH: SSJ3 HAIR NOT FOUND");
            }

            Transform ui = foundCustomHairHolder.Find("UltraInstinctHair");
            if (ui != null)
            {
                m_hair_ui = ui.gameObject;
                if (m_hair_ui != null)
                {
                    m_uiHairRenderer = m_hair_ui.GetComponent<MeshRenderer>();
                }
                CharacterMainPlugin.DebugLog("END SEARCH: UI HAIR FOUND");
            }
            else
            {
                CharacterMainPlugin.DebugLog("END SEARCH: UI HAIR NOT FOUND");
            }
        }

        //Seph_Idle: Settings:
        //Sset hair to other hair holder thing
        //set materials, of face, and child transform hair

        //also set body parts, eyes, face etc

        public void ChangeBodyMain(EHairIndex hairIndex, Material eyeMaterial, Material ssjHairMaterial, string transformationABBR)
        {
            //Eye Material
            //Set The Eye Material with the saved redReplacement
            SetDisplayOriginalHair(hairIndex == EHairIndex.NORMAL);

            // Each of the four hair sets is shown only when hairIndex matches it. The original
            // hair follows NORMAL, set just above.
            SetDisplayHairSSJ(hairIndex == EHairIndex.SSJ);
            SetDisplayHairSSJ3(hairIndex == EHairIndex.SSJ3);
            SetDisplayHairUI(hairIndex == EHairIndex.UI);

            // The same material goes to every hair renderer and to the face's hair slot, hidden
            // ones included, so switching hair later keeps the material.
            SetAllHairMaterial(ssjHairMaterial);

            SetEyeMaterial(eyeMaterial);

            //Transformation

            //Hide old transformation
            if (m_currentTransformationTransform != null)
            {
                m_currentTransformationTransform.gameObject.SetActive(false);
            }
            //Get Body Transform
            Transform newTransformationTransform = GetBodyModelTransform().transform.Find("T_" + transformationABBR);
            //Enable the new transformation
            if (newTransformationTransform != null)
            {
                // Looks for a direct child named 'T_' plus the abbreviation, e.g. 'A' finds 'T_A'.
                // If there is none, the field below becomes null and RefreshBodyParts re-enables
                // every skin part.
                newTransformationTransform.gameObject.SetActive(true);
            }

            //Refresh
            m_currentTransformationTransform = newTransformationTransform;
            // Must run after the field is updated, since RefreshBodyParts reads
            // m_currentTransformationTransform to decide which skin parts to hide.
            RefreshBodyParts();
        }


        /// <summary>
        /// Tints toward red by lowering green and blue, with the intensity clamped to 0..1.
        /// Example: 0.25 gives (1, 0.75, 0.75), 1 gives pure red, and 0 restores white. Renderers
        /// named with BP_HAIR or BP_EYES are skipped. A face under a Skin_ name tints only its
        /// first slot, which keeps slot 2, the hair slot, unchanged. Transformation hair is tinted
        /// separately.
        /// </summary>
        public void ChangeBodyKaioken(float skinColourRedIntensity)
        {
            skinColourRedIntensity = Mathf.Clamp01(skinColourRedIntensity);
            //from 0, to 1
            Color newColor = new Color(1, 1 - (skinColourRedIntensity), 1 - (skinColourRedIntensity));

            if (m_bodyRenderers != null)
            {
                foreach (SkinnedMeshRenderer smr in m_bodyRenderers)
                {
                    if (smr.name.Contains("BP_HAIR") || smr.name.Contains("BP_EYES"))
                    {
                        continue;
                    }

                    if (smr.name.Contains("Skin_") && smr.name.Contains("BP_FACE"))
                    {
                        smr.materials[0].color = newColor;
                    }
                    else
                    {
                        foreach (var mat in smr.materials)
                        {
                            mat.color = newColor;
                        }
                    }
                }
            }

            SetAllHairColours(newColor);
        }

        //When dealing with dual hair and battle hair
        //we need to make medium go invis, if battle is loaded as well
        void RefreshBodyParts()
        {
            // Starts with every part enabled and turns off each part the active transformation
            // supplies as '<transformation name>_<suffix>'. The result is then applied to the
            // matching '<skin name>_<suffix>' children. Example: 'T_A' holding 'T_A_BP_FACE' hides
            // 'Skin_0_BP_FACE' and leaves the other skin parts on.
            bool[] bodyPartsToEnable = new bool[(int)EBodyPart.MAX];

            for (int i = 0; i < (int)EBodyPart.MAX; ++i)
            {
                bodyPartsToEnable[i] = true;
            }

            //Current Transformation Transform
            if (m_currentTransformationTransform != null)
            {
                for (int k = 0; k < (int)EBodyPart.MAX; ++k)
                {
                    Transform bptBlah = m_currentTransformationTransform.transform.Find(GetTransformationTransformName() + "_" + BodyPartStrings[k]);

                    //if the transformation has this body part, the skin's part stays disabled
                    if (bptBlah != null)
                    {
                        bodyPartsToEnable[k] = false;
                    }
                }
            }

            if (m_currentSkinTransform != null)
            {
                for (int j = 0; j < (int)EBodyPart.MAX; ++j)
                {
                    Transform CST = m_currentSkinTransform.transform.Find((GetSkinTransformName()) + "_" + BodyPartStrings[j]);

                    if (CST != null)
                    {
                        CST.gameObject.SetActive(bodyPartsToEnable[j]);
                    }
                }
            }
        }


        /// <summary>
        /// Display models reuse an existing child model and skip all body wiring. Otherwise the
        /// bundle model is instantiated, the stock renderers under the body's Animator are
        /// deactivated, and the new model is aligned to that animator's transform and parented
        /// under it.
        /// </summary>
        void Start()
        {
            CharacterMainPlugin.DebugLog("CharacterModelSwap::Start(); Part 1");

            if (m_isDisplayModel)
            {
                CharacterMainPlugin.DebugLog("CharacterModelSwap::Start(); Returned Early, Is Display Model! : " + gameObject.name);

                characterModel = transform.Find("mdlCommandoDualies").Find("Goku_Display").gameObject;
                InitBodyParts();
                return;
            }
            characterModel = Instantiate(Assets.MainAssetBundle.LoadAsset<GameObject>("seph_obj"));

            // These are searched from the root object downward, so each can sit anywhere in the
            // character's hierarchy.
            direction = transform.root.GetComponentInChildren<CharacterDirection>();
            Animator bodyAnimator = transform.root.GetComponentInChildren<Animator>();
            self = transform.root.GetComponentInChildren<CharacterBody>();

            if (bodyAnimator != null)
            {
                //Disable All Model Skins/Head/Etc
                SkinnedMeshRenderer[] skinnedMeshRenderers = bodyAnimator.GetComponentsInChildren<SkinnedMeshRenderer>();
                // This runs before the new model is parented under the animator. Done afterwards,
                // GetComponentsInChildren would also find and disable the new model's renderers.
                for (int i = 0; i < skinnedMeshRenderers.Length; i++)
                {
                    skinnedMeshRenderers[i].gameObject.SetActive(false);
                }

                //Disable All Hair Skins/Head/Etc
                MeshRenderer[] meshRenderers = bodyAnimator.GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < meshRenderers.Length; i++)
                {
                    meshRenderers[i].gameObject.SetActive(false);
                }

                self.crosshairPrefab = Resources.Load<GameObject>("prefabs/crosshair/simpledotcrosshair");


                characterModel.transform.position = bodyAnimator.transform.position;
                characterModel.transform.rotation = bodyAnimator.transform.rotation;
                characterModel.transform.SetParent(bodyAnimator.transform);

            }
            else
            {
                CharacterMainPlugin.DebugLog("CharacterModelSwap::Start(); Part 2 FAILED!");
            }

            if (direction != null)
            {
                //Overrides modelanimator with this new model animator instead
                direction.modelAnimator = characterModel.GetComponentInChildren<Animator>();

                // From here on, the CharacterDirection drives the new model's Animator.
                // BetterStunState and LateUpdate read this same animator reference.
                if (direction.modelAnimator == null)
                {
                    CharacterMainPlugin.DebugLog("CharacterModelSwap::Start(); Part 4 Failed : direction.modelAnimator is Still NULL!!!");
                }
            }
            else
            {
                CharacterMainPlugin.DebugLog("CharacterModelSwap::Start(); Part 4 Failed");
            }


            CharacterModel bodyModel = self.GetComponentInChildren<CharacterModel>();
            if (bodyModel != null)
            {
                //removes all item displays
                bodyModel.itemDisplayRuleSet = null;
            }

            // Needs characterModel to be set, because every part lookup starts from its first
            // child.
            InitBodyParts();

        }


        /// <summary>
        /// LateUpdate runs after animation, so the bone poses set here override the Animator's.
        /// Instances with authority, and display models, first pick up skin changes. The bone
        /// posing that follows applies only to non-display models that have an animator.
        /// </summary>
        void LateUpdate()
        {
            if (hasAuthority || m_isDisplayModel)
            {
                // Because Start always builds skin 0, a skin ID chosen before Start is applied
                // here on the first frame. Instances without authority that are not display models
                // keep skin 0.
                if (m_currentSkinID != s_currentSkinID)
                {
                    m_currentSkinID = s_currentSkinID;
                    InitBodyParts();
                }
            }

            if (m_isDisplayModel)
            {
                return;
            }

            if (direction == null)
            {
                return;
            }

            if (direction.modelAnimator == null)
            {
                return;
            }

            //Base Spine LookAt, we can tween these two togeather, best result IMO.
            if (m_chestBone != null && m_hipBone != null)
            {
                if (m_chestTargetLookAt != Vector3.zero)
                {
                    m_chestBone.LookAt(m_chestTargetLookAt);
                }

                if (m_hipRotationVector != Vector3.zero)
                {
                    //originally pointed fowards
                    m_hipBone.rotation = Quaternion.LookRotation(m_hipRotationVector, m_hipRotationFlipped ? Vector3.down : Vector3.up);
                }
                // Returning here means bone lookups happen only while a bone is still missing.
                // After they are found, each frame just poses them.
                return;
            }
            // Both bones come from the humanoid rig. If the rig lacks either bone, this lookup
            // repeats on every frame.
            m_chestBone = direction.modelAnimator.GetBoneTransform(HumanBodyBones.Chest);
            m_hipBone = direction.modelAnimator.GetBoneTransform(HumanBodyBones.Hips);
        }

        void OnDestroy()
        {
            // Passing null destroys the MAIN slot's aura without spawning a new one.
            ChangeLoopingAura(null, ETransformationType.MAIN, Vector3.zero);
        }

        //--Unity--
        //Fetches Transform Reference Point for body transform holder
        Transform GetBodyModelTransform()
        {
            // The model's first child is treated as the body holder, and all skin, transformation
            // and hair searches start from it.
            return characterModel.transform.GetChild(0);
        }

        string GetSkinTransformName()
        {
            // Example: ID 0 gives 'Skin_0'.
            return ("Skin_" + (m_currentSkinID).ToString("n0"));
        }

        string GetTransformationTransformName()
        {
            // Empty when no transformation is active. RefreshBodyParts only calls this when one is
            // active.
            if (m_currentTransformationTransform != null)
            {
                return m_currentTransformationTransform.name;
            }
            return "";
        }
    }
}
