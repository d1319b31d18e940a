/*
 * Gives the shared duo-skill handler this character's request voice as its sound.
 */
using NS_KingModUtilities;
using UnityEngine;

namespace NS_Goku
{
    public class GokuDuoSkillHandler : DuoSkillHandler
    {
        #region Properties

        protected override uint GetRequestSoundID()
        {
            return GokuSounds.request_voice;
        }

        #endregion //Properties
    }
}
