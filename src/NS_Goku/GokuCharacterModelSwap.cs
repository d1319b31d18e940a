/*
 * Supplies this character's model on the character-select screen. It loads the model prefab from
 * the local asset bundle, initialises with the data registered under the character name, and plays
 * the selection voice when the display model appears.
 */
using EntityStates;
using NS_KingModUtilities;
using R2API;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_Goku
{
    public class GokuCharacterModelSwap : CharacterModelSwapBase
    {
        private void Start()
        {
            m_skinCount = 3;
            // The skin count is set before InitCharacterModel runs with the looked-up name data.
            InitCharacterModel(CharacterModDataManager.GetCharacterNameData(GokuCharacterRegistration.CharacterName));
        }

        protected override GameObject GetCharacterAssetPrefab()
        {
            return GokuAssets.LocalAssetBundle.LoadAsset<GameObject>(GokuCharacterRegistration.CharacterAssetPrefabName);
        }

        protected override void OnDisplayModelEnter()
        {
            base.OnDisplayModelEnter();

            MainPlugin.PlayVoiceSoundEvent(gameObject, GokuSounds.goku_select, 100);
        }
    }
}
