using Xunit;
using static PlayableGoku.Tests.GameHost;

namespace PlayableGoku.Tests
{
    // Goku's primary, secondary and utility skills played against a GolemBody (480 health, armor 20,
    // so a hit takes damage x 100 / 120).
    public class SkillTests
    {
        /// <summary>
        /// No "ready" here, so a test can insert "loadout" commands before the run begins.
        /// </summary>
        private const string Start = "menu\nselect Goku\n";

        [Fact]
        public void TripleKick_EachKickTakes300PercentAndGives5PercentKi()
        {
            // Level 5: damage 21.6, Ki 101 / 200 (the max grew, the Ki stayed).
            string output = GameHost.Play(Start + "ready\nlevel 5\nspawn GolemBody 0 0 3\naim 0 1 3\nwait 0.5\nscreen\n" +
                "press skill1\nwait 0.3\nenemies\nscreen\nhold skill1 1.5\nenemies\n" +
                "hold skill1\nmove 0 1\nhold sprint\nwait 0.1\nstatus\nrelease sprint\nmove 0 0\nwait 0.1\nmove 0 1\nwait 0.1\nstatus\n");
            // Each kick deals 300% of 21.6 = 64.8 damage, and 64.8 x 100 / 120 = 54 after the
            // golem's armor.
            Assert.InRange(Golem(output, 0), 480f - 54f, 480f - 53f);
            // 5% of the 200 maximum is 10 Ki per kick. The extra margin covers regen.
            Assert.InRange(Ki(output, 1) - Ki(output, 0), 10f, 12f);
            // The +3 margin allows for the golem regenerating about 1 health a second.
            Assert.InRange(Golem(output, 1), 480f - 3 * 54f, 480f - 3 * 54f + 3f);
            // Sprint held while kicking and moving sprints; once released, moving again after a stop does not.
            Assert.Contains("move speed 10.15,", GameHost.After(output, "status", 0));
            Assert.Contains("move speed 7,", GameHost.After(output, "status", 1));
        }

        [Fact]
        public void DoubleKiBlast_PaysFiveKiAndEachOfTwoBlastsTakes188Percent()
        {
            string output = GameHost.Play(Start + "ready\nspawn GolemBody 0 0 10\naim 0 1 10\nwait 1\n" +
                "press skill2\nwait 0.1\nscreen\nwait 0.9\nenemies\nwait 2\nenemies\npress skill2\nwait 0.05\nhit 10000\nwait 2\nenemies\n");
            Assert.Contains("] 95 / 100\n", GameHost.After(output, "screen"));
            // 188% of 12 is 22.56, and 22.56 x 100 / 120 = 18.8 per blast.
            Assert.InRange(Golem(output, 0), 480f - 18.8f, 480f - 17.8f);
            Assert.InRange(Golem(output, 1), 480f - 2 * 18.8f, 480f - 2 * 18.8f + 3f);
            // Killed before the first blast: the skill ends and fires none.
            Assert.True(Golem(output, 2) >= Golem(output, 1));
        }

        [Fact]
        public void MeteorCrash_FliesAtTheAimWithArmorHitsEvery022sDrainsKiAndEndsOnRelease()
        {
            string output = GameHost.Play(Start + "loadout secondary Meteor Crash\nready\nspawn GolemBody 0 0 6\naim 0 1 6\nwait 1\n" +
                "hold skill2 0.5\nstatus\nhold skill2 1.5\nenemies\nscreen\nwait 1.5\nstatus\n");
            string flying = GameHost.After(output, "status", 0);
            // Armor 60 is the base 20 plus 40 while the skill runs.
            Assert.Contains("armor 60,", flying);
            Assert.Contains("Body NS_Goku.MeteorCrashSkill", flying);
            Assert.Contains("airborne", flying);
            // 400% of 12 is 40 a hit: about 2 s of hits every 0.22 s once Goku reached the golem.
            Assert.InRange(480f - Golem(output, 0), 6 * 40f - 3f, 8 * 40f);
            // Ki falls from 100 over roughly 2 s of holding the skill.
            Assert.InRange(Ki(output, 0), 70f, 78f);
            string after = GameHost.After(output, "status", 1);
            Assert.Contains("armor 20,", after);
            Assert.Contains("Body NS_Goku.CharacterMainState", after);
        }

        [Fact]
        public void InstantTransmission_Pays25KiHidesGokuAndMovesHimToTheAimedPointOr50Along()
        {
            string output = GameHost.Play(Start + "ready\naim 0 0 18\nwait 1\npress skill3\nwait 0.35\nstatus\nwait 0.3\nstatus\nscreen\n" +
                "aim 0 1.5 100\npress skill3\nwait 0.8\nstatus\n");
            // The aim meets the ground at the aimed point.
            Assert.Contains("Position (0, 0, 18)", GameHost.After(output, "status", 0));
            Assert.DoesNotContain("Model: Skin_0", GameHost.After(output, "status", 0));
            Assert.Contains("Model: Skin_0", GameHost.After(output, "status", 1));
            Assert.Contains("] 75 / 100\n", GameHost.After(output, "screen"));
            // Aimed level, it meets no world surface: 50 units along it.
            Assert.Contains("Position (0, 0, 68)", GameHost.After(output, "status", 2));
        }

        [Fact]
        public void KiCharge_WhileHeldRaisesKi16PercentASecondLowersStrainAndAddsArmor()
        {
            // Level 10: Ki 102 / 325; Kaioken builds strain, shown as the Ki bar's red tint.
            string output = GameHost.Play(Start + "loadout utility Ki Charge\nready\nlevel 10\nwait 0.5\nhold F 3\nwait 3\nscreen\n" +
                "hold skill3 1\nstatus\nscreen\nwait 0.5\nstatus\n");
            Assert.Contains("KiBar tint 1,0.", GameHost.After(output, "screen", 0));
            // Armor 120 is the base 20 plus 100 while charging.
            Assert.Contains("armor 120,", GameHost.After(output, "status", 0));
            // 16% of 325 a second, plus the regen of level 10 (5.5 a second).
            Assert.InRange(Ki(output, 1) - Ki(output, 0), 52f + 4f, 52f + 7f);
            // One second of charging clears all the strain built by 3 s of Kaioken, so the tint
            // disappears.
            Assert.DoesNotContain("tint", GameHost.After(output, "screen", 1));
            Assert.Contains("armor 20,", GameHost.After(output, "status", 1));
        }
    }
}
