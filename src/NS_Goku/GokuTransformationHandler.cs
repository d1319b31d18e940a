/*
 * Customises the transformation handler for this character. Kaioken is switched on at
 * initialisation. The hooks for a first transformation, the start of transforming and each Kaioken
 * stage choose voice lines by the state's display name and play them through the network handler.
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
    public class GokuTransformationHandler : TransformationHandler
    {
        #region Initialization

        public override void Init()
        {
            base.Init();

            // This is enabled after base.Init runs, replacing any value the base set.
            m_kaiokenEnabled = true;
        }

        #endregion

        #region Transformation

        protected override void OnTransformedFirstTime(MainTransformationState mTState)
        {
            if (mTState == null)
                return;

            // A name that matches no case leaves the ID at 0, and that 0 is still passed to
            // PlaySoundNetworked.
            uint firstTVoiceID = 0;
            string stateName = mTState.GetName();
            // Cases compare the exact string from GetName, so a renamed state stops matching its
            // voice.
            switch (stateName)
            {
                case "Super Saiyan":
                    firstTVoiceID = GokuSounds.first_ssj;
                    break;
                case "Super Saiyan 2":
                    firstTVoiceID = GokuSounds.first_ssj2;
                    break;
                case "Super Saiyan 3":
                    firstTVoiceID = GokuSounds.first_ssj3;
                    break;
                case "Super Saiyan God":
                    firstTVoiceID = GokuSounds.first_ssg;
                    break;
                case "Super Saiyan Blue":
                    firstTVoiceID = GokuSounds.first_ssb;
                    break;
                case "Ultra Instinct":
                    firstTVoiceID = GokuSounds.first_ui;
                    break;
                case "Super Saiyan 4":
                    firstTVoiceID = GokuSounds.first_ssj4;
                    break;
            }

            GetNetworkHandler().PlaySoundNetworked(gameObject, firstTVoiceID, 100);
        }

        protected override void OnStartTransforming(MainTransformationState mTState)
        {
            // The same yell plays for every form; mTState is never read.
            GetNetworkHandler().PlaySoundNetworked(gameObject, GokuSounds.medium_yell_voices, 100);
        }

        protected override void PlayTransformingKaiokenVoiceLine(KaiokenTransformationState kTState)
        {
            if (kTState == null)
                return;

            uint voiceID = 0;
            string kStateName = kTState.GetName();
            switch (kStateName)
            {
                case "Kaioken":
                    voiceID = GokuSounds.kaioken_voice;
                    break;
                case "Kaioken x3":
                    voiceID = GokuSounds.kaiokenx3_voice;
                    break;
                case "Kaioken x10":
                    // The x10 voice depends on the current normal form: Super Saiyan Blue gets
                    // kaiokenx10_voice and any other form gets kaiokenx10_voice2.
                    if (GetCurrentTransformationState(ETransformationType.NormalTransformation).GetName() == "Super Saiyan Blue") //Kaioken x10 has 2 voices
                        voiceID = GokuSounds.kaiokenx10_voice;
                    else voiceID = GokuSounds.kaiokenx10_voice2;
                    break;
                case "Kaioken x20":
                    voiceID = GokuSounds.kaioken_scream_voice;
                    break;
            }
            // Unmatched Kaioken names also send ID 0. This call passes an extra true that the
            // other voice calls here do not.
            GetNetworkHandler().PlaySoundNetworked(gameObject, voiceID, 100, true);
        }

        #endregion //Transformation
    }
}
