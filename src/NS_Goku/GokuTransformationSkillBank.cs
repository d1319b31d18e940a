/*
 * Maps a transformation ID string to the display name of the skill that form grants, overriding
 * the base skill-bank lookup.
 */
using EntityStates;
using RoR2.Skills;
using UnityEngine;
using NS_KingModUtilities;

namespace NS_Goku
{
    public class GokuTransformationSkillBank : CharacterTransformationSkillBank
    {
        public override string GetTransformationSkillName(string transformationSkillNameID)
        {
            // Matching is exact and case-sensitive; a null or unrecognised ID falls to the default
            // and returns "None" rather than throwing.
            switch (transformationSkillNameID) {
                case "TSuperSaiyan":
                    return "Angry Kamehameha";
                case "TSuperSaiyan2":
                    return "Ki Blast Barrage";
                case "TSuperSaiyan3":
                    return "Dragon Fist";
                case "TSuperSaiyanGod":
                    return "God Bind";
                case "TSuperSaiyanBlue":
                    // Both Blue forms read GodFistKamehamehaSkill.SkillName, so changing that
                    // value renames the skill for both IDs.
                    return GodFistKamehamehaSkill.SkillName;
                case "TUltraInstinct":
                    return "Godly Display";
                // Shares "Dragon Fist" with TSuperSaiyan3, so the returned name alone can't tell
                // these forms apart.
                case "TSuperSaiyanGod3":
                    return "Dragon Fist";
                case "TSuperSaiyanBlue3":
                    return GodFistKamehamehaSkill.SkillName;
                case "TSuperSaiyanRose":
                    return "Black Kamehameha";
                case "TSuperSaiyan4":
                    return "Kamehameha x10";
                default:
                    return "None";
            }
        }
    }
}
