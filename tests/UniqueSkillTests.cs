using System.Linq;
using System.Text.RegularExpressions;
using NS_Goku;
using Xunit;
using static PlayableGoku.Tests.GameHost;

namespace PlayableGoku.Tests
{
    // The unique key (V) fires the unique skill of the form Goku is in, against GolemBody monsters (480
    // health, armor 20: a hit takes damage x 100 / 120, and they regenerate 1 a second).
    public class UniqueSkillTests
    {
        // Character select with the clicks on the Transformations tab (so that the first tap of F reaches the form), then
        // the run at that level, time for the Ki to grow towards the new max, golems, the aim and the first transformation.
        private static string Start(string clicks, int level, int wait, string golems = "spawn GolemBody 0 0 10\n") =>
            "menu\nselect Goku\ntab Transformations\n" + clicks + "ready\nlevel " + level + "\nwait " + wait + "\n" + golems +
            "aim 0 1.5 10\npress F\nwait 3\nscreen\n";

        /// <summary>
        /// Each REMOVE takes one form out of the list, so the first tap of F reaches a higher form.
        /// One removal reaches Super Saiyan 2, and four reach Super Saiyan Blue.
        /// </summary>
        private static string Remove(int times) => string.Concat(Enumerable.Repeat("click REMOVE\n", times));

        /// <summary>
        /// If the enemies output lists no golems, both counts are 0 and this still passes.
        /// </summary>
        private static void AllDead(string output, int n)
        {
            string enemies = GameHost.After(output, "enemies", n);
            Assert.Equal(Regex.Matches(enemies, "GolemBody").Count, Regex.Matches(enemies, @"health 0 / 480 \(dead\)").Count);
        }

        /// <summary>
        /// Checks that the sound is posted on Goku's body, not only that it was played somewhere.
        /// </summary>
        private static void Played(string output, uint sound) => Assert.Contains("sound " + sound + " on GokuBody", GameHost.After(output, "sounds"));

        [Fact]
        public void AngryKamehameha_SuperSaiyan_Pays60KiAndDeals1550PercentOver15Hits()
        {
            // Level 4 in Super Saiyan: damage 28.8, so 15.5 x 28.8 / 1.2 = 372 over the blast.
            string output = GameHost.Play(Start("", 4, 1) + "press V\nwait 0.05\nscreen\nwait 3\nenemies\nsounds\n");
            Assert.Contains("Super Saiyan - Power Level", GameHost.After(output, "screen"));
            Assert.InRange(Ki(output, 0) - Ki(output, 1), 59f, 61f);
            // The +3 margin covers the golem's regen during the 3 s wait.
            Assert.InRange(Golem(output, 0), 480f - 372f, 480f - 372f + 3f);
            Played(output, Sounds.kamehameha_fire);
        }

        [Fact]
        public void KiBlastBarrage_SuperSaiyan2_Pays60KiAndFiresBlastsOf205PercentFor2point5s()
        {
            // Level 9 in Super Saiyan 2: damage 62.4, so a blast takes 2.05 x 62.4 / 1.2 = 106.6.
            string output = GameHost.Play(Start(Remove(1), 9, 1) + "press V\nwait 0.2\nscreen\nenemies\nwait 3\nenemies\nsounds\n");
            Assert.Contains("Super Saiyan 2 - Power Level", GameHost.After(output, "screen"));
            Assert.InRange(Ki(output, 0) - Ki(output, 1), 60f, 63f);
            Assert.InRange(Golem(output, 0), 480f - 106.6f, 480f - 106.6f + 0.5f);
            AllDead(output, 1);
            // Seven blasts are fired during the 2.5 s barrage.
            Assert.Equal(7, Regex.Matches(GameHost.After(output, "sounds"), "sound " + Sounds.kiblast_fire + " ").Count);
        }

        [Fact]
        public void DragonFist_SuperSaiyan3_Pays225KiAndChargesThroughTheEnemyFor2000Percent()
        {
            // Level 14 and 30 s of waiting give enough Ki for the 225 cost.
            string output = GameHost.Play(Start(Remove(2), 14, 30) + "press V\nwait 0.05\nscreen\nwait 0.8\nstatus\nwait 2\nenemies\nsounds\n");
            Assert.Contains("Super Saiyan 3 - Power Level", GameHost.After(output, "screen"));
            Assert.InRange(Ki(output, 0) - Ki(output, 1), 225f, 228f);
            string charging = GameHost.After(output, "status");
            Assert.Contains("armor 104,", charging);
            // The charge flies at 40 along the aim.
            Assert.Contains("velocity (0, 0, 40), airborne", charging);
            AllDead(output, 0);
            Played(output, Sounds.dragonfist);
        }

        [Fact]
        public void GodBind_SuperSaiyanGod_Pays100KiThen40APulseForEachPulseOf800Percent()
        {
            string output = GameHost.Play(Start(Remove(3), 18, 20, "spawn GolemBody 0 0 10\nspawn GolemBody 2 0 15\n") +
                "press V\nwait 0.05\nscreen\nwait 1.2\nscreen\nenemies\nsounds\n");
            Assert.Contains("Super Saiyan God - Power Level", GameHost.After(output, "screen"));
            Assert.InRange(Ki(output, 0) - Ki(output, 1), 100f, 103f);
            // A pulse at 1 s: 40 Ki, and 8 x 171.6 kills both golems; the key is up, so the skill ends at 1.5 s.
            Assert.InRange(Ki(output, 1) - Ki(output, 2), 40f + 20f, 40f + 26f);
            AllDead(output, 0);
            Played(output, Sounds.godbind_fire);
        }

        [Fact]
        public void GodFistKamehameha_SuperSaiyanBlue_Pays300KiBeamsAfter6sThenFliesAGodFist()
        {
            // Level 21 in Super Saiyan Blue: damage 225; the beam's 60 hits take 40 x 225 / 60 / 1.2 = 125 each.
            string output = GameHost.Play(Start(Remove(4), 21, 30) + "press V\nwait 0.05\nscreen\nwait 6.2\nenemies\nwait 4\nenemies\nstatus\nsounds\n");
            Assert.Contains("Super Saiyan Blue - Power Level", GameHost.After(output, "screen"));
            Assert.InRange(Ki(output, 0) - Ki(output, 1), 300f, 303f);
            // Two beam hits of 125 have landed 6.2 s after the press.
            Assert.InRange(Golem(output, 0), 480f - 2 * 125f, 480f - 2 * 125f + 0.5f);
            AllDead(output, 1);
            // The God Fist has carried Goku 60 to 99 units forward along the aim.
            Assert.Matches(@"Position \(0, [\d.]+, [6-9]\d\.\d+\)", GameHost.After(output, "status"));
            Played(output, Sounds.godfistkamehameha_fire);
        }

        [Fact]
        public void GodlyDisplay_UltraInstinct_Pays400KiStrikesEveryEnemyAndRoars()
        {
            // The 100000 hit is lethal and brings Goku into Ultra Instinct.
            string output = GameHost.Play("menu\nselect Goku\nready\nlevel 25\nwait 40\nspawn GolemBody 0 0 10\nspawn GolemBody 10 0 0\n" +
                "hit 100000\nwait 6\nscreen\npress V\nwait 0.05\nscreen\nwait 1\nenemies\nstatus\nwait 3\nstatus\nsounds\n");
            Assert.Contains("Ultra Instinct - Power Level", GameHost.After(output, "screen"));
            Assert.InRange(Ki(output, 0) - Ki(output, 1), 398f, 401f);
            AllDead(output, 0);
            Assert.Contains("Body NS_Goku.GodlyDisplaySkill", GameHost.After(output, "status", 0));
            // When the skill ends, Goku is back at the origin he started from.
            Assert.Contains("Position (0, 0, 0)", GameHost.After(output, "status", 1));
            Played(output, Sounds.dodges);
            Played(output, Sounds.godlydisplay_roar);
        }

        [Fact]
        public void KamehamehaX10_SuperSaiyan4AddedInTheMenu_Pays60KiAndDeals1800PercentPlusCharge()
        {
            // Level 17 in Super Saiyan 4: damage 151.2; one frame of charge (x2) adds 14 x 2 / 60: a hit takes 155.1.
            string output = GameHost.Play(Start("click SHOW MORE\nclick SSJ4\n" + Remove(3), 17, 10) +
                "press V\nwait 0.05\nscreen\nwait 0.85\nenemies\nwait 2\nenemies\nsounds\n");
            Assert.Contains("Super Saiyan 4 - Power Level", GameHost.After(output, "screen"));
            Assert.InRange(Ki(output, 0) - Ki(output, 1), 60f, 63f);
            Assert.InRange(Golem(output, 0), 480f - 155.6f, 480f - 154.6f);
            AllDead(output, 1);
            Played(output, Sounds.kamehamehax10_fire);
        }

        [Fact]
        public void BlackKamehameha_SuperSaiyanRoseAddedInTheMenu_Pays70KiAndDeals2200PercentPlusCharge()
        {
            // Level 22 in Super Saiyan Rose: damage 246.48; one frame of charge (x2.75) adds 10 x 2.75 / 60: a hit takes 307.5.
            string output = GameHost.Play(Start("click SHOW MORE\nclick SSR\n" + Remove(5), 22, 10) +
                "press V\nwait 0.05\nscreen\nwait 0.85\nenemies\nwait 2\nenemies\nsounds\n");
            Assert.Contains("Super Saiyan Rose - Power Level", GameHost.After(output, "screen"));
            Assert.InRange(Ki(output, 0) - Ki(output, 1), 70f, 73f);
            Assert.InRange(Golem(output, 0), 480f - 308f, 480f - 307f);
            AllDead(output, 1);
            // Black Kamehameha posts the same fire sound as Kamehameha x10.
            Played(output, Sounds.kamehamehax10_fire);
        }
    }
}
