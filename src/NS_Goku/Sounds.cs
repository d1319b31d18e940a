/*
 * Holds the numeric IDs of sound events as static readonly uint fields, one field per sound name,
 * for other code to read by name. The transformation definitions, for example, take their looping
 * aura, start and first-time transform sound IDs from here. The class has no methods and nothing
 * in it changes after load.
 */
namespace NS_Goku {

    /// <summary>
    /// Static, so the IDs can be read anywhere without an instance; the class holds no state or
    /// behaviour beyond these fields.
    /// </summary>
    public static class Sounds {

        /// <summary>
        /// The fields are static readonly rather than const, so callers read each value from this
        /// class at run time instead of having it copied into their own compiled code.
        /// </summary>
        public static readonly uint angry_voices = 2964969170;

        public static readonly uint aura_kaioken_start = 4182718650;

        /// <summary>
        /// Looping aura sounds. Super Saiyan Blue passes this ID as its aura sound, and the God and
        /// first Super Saiyan forms use aura_ssg and aura_ssj in the same way.
        /// </summary>
        public static readonly uint aura_ssb = 1093048493;

        public static readonly uint aura_ssg = 1093048488;

        public static readonly uint aura_ssj = 1093048485;

        /// <summary>
        /// Super Saiyan 2 and 3 read aura_ssj2 and aura_ssj3 here. A form with no aura sound, such
        /// as the base form, sets its ID to 0 instead of naming a field.
        /// </summary>
        public static readonly uint aura_ssj2 = 885148557;

        public static readonly uint aura_ssj3 = 885148556;

        public static readonly uint aura_ssr = 1093048509;

        public static readonly uint awakening = 1173373284;

        public static readonly uint death_voices = 2655310909;

        public static readonly uint dodges = 3862541349;

        public static readonly uint dragonfist = 3077244986;

        public static readonly uint dragonfist_voice = 1963043357;

        /// <summary>
        /// The first_ IDs feed each form's first-time transform sound, which is kept separate from
        /// the shared start sound in transformation.
        /// </summary>
        public static readonly uint first_ssb = 1718185784;

        public static readonly uint first_ssg = 1718185789;

        public static readonly uint first_ssj = 1718185776;

        public static readonly uint first_ssj2 = 1744439458;

        public static readonly uint first_ssj3 = 1744439459;

        public static readonly uint first_ssj4 = 1744439460;

        public static readonly uint first_ui = 2051164658;

        public static readonly uint flight_boost_loop = 2786942980;

        public static readonly uint flight_boost_start = 2000965522;

        public static readonly uint flight_halt = 2295899371;

        public static readonly uint flight_loop = 3573912444;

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

        public static readonly uint jump = 3833651337;

        public static readonly uint kaioken_ascend = 3295243514;

        public static readonly uint kaioken_scream_voice = 3309782180;

        public static readonly uint kaioken_voice = 3171016494;

        public static readonly uint kaiokenx10_voice = 4087524359;

        public static readonly uint kaiokenx10_voice2 = 2417282871;

        public static readonly uint kaiokenx3_voice = 2152537001;

        public static readonly uint kamehameha_charge = 626804900;

        public static readonly uint kamehameha_charge_voice = 688871039;

        public static readonly uint kamehameha_fire = 1713960332;

        public static readonly uint kamehameha_fire_voice = 1799216439;

        public static readonly uint kamehamehax10_charge = 1638829599;

        public static readonly uint kamehamehax10_fire = 528355175;

        public static readonly uint kiblast_fire = 4120980820;

        public static readonly uint kicharge_loop = 1301431578;

        public static readonly uint kicharge_start = 2818766628;

        public static readonly uint kicharge_voice = 330171214;

        public static readonly uint medium_yell_voices = 3898354613;

        public static readonly uint melee_hit = 1255748329;

        public static readonly uint meteorcrash_voices = 4010970108;

        public static readonly uint power_down = 2771325471;

        /// <summary>
        /// Numbered 0 to 2 in parallel with primary_swing_voice_0 to _2, so each swing sound has a
        /// voice line with the same suffix.
        /// </summary>
        public static readonly uint primary_swing_0 = 3599424331;

        public static readonly uint primary_swing_1 = 3599424330;

        public static readonly uint primary_swing_2 = 3599424329;

        public static readonly uint primary_swing_voice_0 = 2869712256;

        public static readonly uint primary_swing_voice_1 = 2869712257;

        public static readonly uint primary_swing_voice_2 = 2869712258;

        public static readonly uint rapid_yell_voices = 1999688708;

        public static readonly uint readyup_voice = 2640650010;

        public static readonly uint rumble = 157639802;

        public static readonly uint seph_hit1 = 217878488;

        public static readonly uint seph_hit2 = 217878491;

        public static readonly uint seph_hit_sfx = 3037780903;

        public static readonly uint seph_wiff_sfx = 600535744;

        public static readonly uint short_yell_voices = 2777898456;

        public static readonly uint spiritbomb_charge_loop = 2219934110;

        public static readonly uint spiritbomb_explode_voice = 1585094823;

        public static readonly uint spiritbomb_explosion = 3582435054;

        public static readonly uint spiritbomb_fire = 127834869;

        public static readonly uint spiritbomb_fire_voice = 443135630;

        public static readonly uint spiritbomb_loop = 1683998187;

        public static readonly uint spiritbomb_plea_voice = 2551038232;

        public static readonly uint spiritbomb_plealong_voice = 2678686194;

        public static readonly uint spiritbomb_ready = 3131983854;

        public static readonly uint spiritbomb_ready_voice = 4047898817;

        public static readonly uint swings = 2597336356;

        /// <summary>
        /// Shared start sound. Every transformation in MainTransformations except the base form
        /// passes this same ID as its start sound.
        /// </summary>
        public static readonly uint transformation = 1019635502;
        
        /// <summary>
        /// The UI variants of the transformation sound are separate IDs, with a distinct one for
        /// the cutscene case; the transformation definitions leave their own cutscene sound at 0.
        /// </summary>
        public static readonly uint transformation_ui = 739608199;

        public static readonly uint transformation_ui_cutscene = 4195920210;

        public static readonly uint transmission = 3258270161;
    }
}
