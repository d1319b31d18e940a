/*
 * Holds the numeric identifiers of the character's sound events in one static table, so code can
 * refer to a sound by field name instead of a raw number. The registration class passes
 * death_voices and readyup_voice from here to MainPlugin.PlayVoiceSoundEvent, and every other
 * field here is the same kind of uint value. Nothing in the class computes, groups or checks these
 * numbers, so each one has to equal the identifier of its event exactly as written.
 */
namespace NS_Goku
{
    /// <summary>
    /// The fields are static readonly rather than const, so code in other assemblies reads each
    /// value at run time instead of copying it in when that code is built; a changed number here
    /// takes effect without rebuilding those callers.
    /// </summary>
    public static class GokuSounds
    {
        public static readonly uint angry_voices = 2964969170;
        public static readonly uint death_voices = 2655310909;
        public static readonly uint dragonfist = 3077244986;
        public static readonly uint dragonfist_voice = 1963043357;
        public static readonly uint first_ssb = 1718185784;
        public static readonly uint first_ssg = 1718185789;
        public static readonly uint first_ssj = 1718185776;
        public static readonly uint first_ssj2 = 1744439458;
        public static readonly uint first_ssj3 = 1744439459;
        public static readonly uint first_ssj4 = 1744439460;
        public static readonly uint first_ui = 2051164658;
        public static readonly uint godbind_fire = 4149926815;
        public static readonly uint godbind_start = 985846105;
        public static readonly uint godfistkamehameha_charge_voice = 3610783873;
        public static readonly uint godfistkamehameha_fire = 2829256570;
        public static readonly uint godfistkamehameha_fire_voice = 937448541;
        public static readonly uint godfistkamehameha_hit = 778304105;
        public static readonly uint godfistkamehameha_scream_voices = 2385684833;
        public static readonly uint godfistkamehameha_yell_voice = 704352079;
        public static readonly uint godlydisplay_roar = 273304705;
        public static readonly uint godlydisplay_start = 2509589183;
        public static readonly uint goku_select = 2258238362;
        public static readonly uint kaioken_scream_voice = 3309782180;
        public static readonly uint kaioken_voice = 3171016494;
        public static readonly uint kaiokenx10_voice = 4087524359;
        public static readonly uint kaiokenx10_voice2 = 2417282871;
        public static readonly uint kaiokenx3_voice = 2152537001;
        public static readonly uint kamehameha_charge_voice = 688871039;
        public static readonly uint kamehameha_fire_voice = 1799216439;
        public static readonly uint kicharge_voice = 330171214;
        public static readonly uint medium_yell_voices = 3898354613;
        public static readonly uint meteorcrash_voices = 4010970108;
        /// <summary>
        /// The swing voices are three separate fields numbered 0 to 2 with no array behind them, so
        /// a caller that picks one by index has to map the index to a field itself.
        /// </summary>
        public static readonly uint primary_swing_voice_0 = 2869712256;
        public static readonly uint primary_swing_voice_1 = 2869712257;
        public static readonly uint primary_swing_voice_2 = 2869712258;
        public static readonly uint rapid_yell_voices = 1999688708;
        public static readonly uint readyup_voice = 2640650010;
        public static readonly uint request_voice = 2554270987;
        public static readonly uint short_yell_voices = 2777898456;
        public static readonly uint spiritbomb_charge_loop = 2219934110;
        public static readonly uint spiritbomb_explode_voice = 1585094823;
        public static readonly uint spiritbomb_explosion = 3582435054;
        public static readonly uint spiritbomb_fire = 127834869;
        public static readonly uint spiritbomb_fire_voice = 443135630;
        /// <summary>
        /// spiritbomb_fire_voice2 and spiritbomb_fire_voices are distinct fields with different
        /// values, so take care to reference the intended one.
        /// </summary>
        public static readonly uint spiritbomb_fire_voice2 = 577397176;
        public static readonly uint spiritbomb_fire_voices = 577397241;
        public static readonly uint spiritbomb_loop = 1683998187;
        public static readonly uint spiritbomb_plea_voice = 2551038232;
        public static readonly uint spiritbomb_plealong_voice = 2678686194;
        public static readonly uint spiritbomb_ready = 3131983854;
        public static readonly uint spiritbomb_ready_voice = 4047898817;
    }
}
