/*
 * Plays run scripts and checks body stats, the Ki bar, Zenkai, death, jumping, flight and skill
 * states. State reads the body's entity state type name from a status dump, and KiBar, imported
 * statically from GameHost, gives the current and max Ki from a screen dump. Values that depend on
 * time steps and on regen during waits are asserted as ranges.
 */
using System.Text.RegularExpressions;
using NS_Goku;
using Xunit;
using static PlayableGoku.Tests.GameHost;

namespace PlayableGoku.Tests
{
    // In a run: spawn, Ki, Zenkai, death, jump, flight and skill input, played from the host.
    public class RunTests
    {
        /// <summary>
        /// Every test prefixes its script with this, so each run begins at level 1 with Goku
        /// selected.
        /// </summary>
        private const string Start = "menu\nselect Goku\nready\n";

        private static string State(string status)
        {
            // Returns the text between States: Body and the next comma, for example
            // NS_Goku.FlightState; if no such line is present the failed match yields an empty
            // string.
            return Regex.Match(status, @"States: Body (\S+),").Groups[1].Value;
        }

        [Fact]
        public void Spawn_GokuBodyHasThePluginsStatsAndEntersTheMainState()
        {
            string status = GameHost.After(GameHost.Play(Start + "status\n"), "status");
            Assert.Contains("Body GokuBody(Clone) (Goku): health 200 / 200, level 1", status);
            // These are the level 1 base values, and the Zenkai test checks the same numbers again
            // after a new run resets them.
            Assert.Contains("Stats: damage 12, armor 20, attack speed 1, move speed 7, regen 4, jumps 2", status);
            Assert.Equal("NS_Goku.CharacterMainState", State(status));
        }

        [Fact]
        public void Ki_BarRegeneratesGrowsWithLevelPaysSkillCostsAndBlocksSkillsWithoutEnough()
        {
            string output = GameHost.Play(Start + "screen\npress skill3\nwait 0.5\nscreen\nwait 2\nscreen\n"
                + "press skill3\nwait 0.5\npress skill3\nwait 0.5\npress skill3\nwait 0.5\nscreen\npress skill3\nstatus\nlevel 5\nscreen\n");
            // Ki starts full at 100; one Instant Transmission costs 25, leaving 75, and two
            // seconds later it is 77, about one point a second of regen.
            Assert.Equal((100, 100), KiBar(GameHost.After(output, "screen", 0)));
            Assert.Equal((75, 100), KiBar(GameHost.After(output, "screen", 1)));
            Assert.Equal((77, 100), KiBar(GameHost.After(output, "screen", 2)));
            // three more Instant Transmissions (25 each) leave less than the fourth costs: it does not start
            Assert.InRange(KiBar(GameHost.After(output, "screen", 3)).current, 1, 24);
            Assert.Equal("NS_Goku.CharacterMainState", State(GameHost.After(output, "status")));
            Assert.Equal(200, KiBar(GameHost.After(output, "screen", 4)).max);
        }

        [Fact]
        public void Zenkai_EachDeathRaisesTheCountTheRevivedBodyGainsTenPercentAndANewRunResetsIt()
        {
            // Two deaths, each revived with respawn; the second select and ready then begin a
            // fresh run.
            string output = GameHost.Play(Start + "hit 10000\nrespawn\nhit 10000\nrespawn\nstatus\nscreen\nselect Goku\nready\nstatus\nscreen\n");
            // Two Zenkai stacks give 1.2 times each base stat: 12 x 1.2 = 14.4 damage, 20 x 1.2 =
            // 24 armor, 7 x 1.2 = 8.4 move speed, 4 x 1.2 = 4.8 regen, and attack speed 1 becomes
            // 1.2.
            Assert.Contains("Stats: damage 14.4, armor 24, attack speed 1.2, move speed 8.4, regen 4.8,", GameHost.After(output, "status", 0));
            // The Zenkai icon's box label shows the death count: 2 here and 0 in the new run.
            Assert.Contains("ZenkaiBoostIcon\nBox [361,744,64,64] 2\n", GameHost.After(output, "screen", 0));
            Assert.Contains("Stats: damage 12, armor 20, attack speed 1, move speed 7, regen 4,", GameHost.After(output, "status", 1));
            Assert.Contains("ZenkaiBoostIcon\nBox [361,744,64,64] 0\n", GameHost.After(output, "screen", 1));
        }

        [Fact]
        public void Death_PlaysTheDeathAnimationResetsTheFormAndPostsTheDeathVoice()
        {
            // At level 20, F turns Goku Super Saiyan, so the lethal hit shows that death resets
            // the form to base.
            string output = GameHost.Play(Start + "level 20\nwait 1\npress F\nwait 5\nscreen\nsounds\nhit 10000\nanim\nsounds\nscreen\n");
            Assert.Contains("Super Saiyan - Power Level", GameHost.After(output, "screen", 0));
            Assert.Contains("(dead)", GameHost.After(output, "hit 10000"));
            Assert.Contains("seph_obj(Clone): layer 0 Death ", GameHost.After(output, "anim"));
            Assert.Contains("sound " + Sounds.death_voices + " ", GameHost.After(output, "sounds", 1));
            Assert.Contains("Base Form - Power Level", GameHost.After(output, "screen", 1));
        }

        [Fact]
        public void Jump_PostsTheJumpSoundAndTheSecondJumpPlaysTheJumpAnimation()
        {
            string output = GameHost.Play(Start + "sounds\npress jump\nwait 0.2\nsounds\nanim\npress jump\nanim\nsounds\n");
            Assert.Contains("sound " + Sounds.jump + " on GokuBody(Clone)", GameHost.After(output, "sounds", 1));
            // The first jump only posts the sound; the Jump animation on the model starts with the
            // second, air jump.
            Assert.DoesNotContain("layer 0 Jump ", GameHost.After(output, "anim", 0));
            Assert.Contains("seph_obj(Clone): layer 0 Jump ", GameHost.After(output, "anim", 1));
            Assert.Contains("sound " + Sounds.jump + " on GokuBody(Clone)", GameHost.After(output, "sounds", 2));
        }

        [Fact]
        public void Flight_HoldingJumpFliesAlongMoveAndAimSprintBoostsKiDrainsAndRunningOutLocksItFiveSeconds()
        {
            // Script steps: fly forward, sprint while flying, release, hover in place for 32
            // seconds until Ki runs out, try to fly twice during the lockout, wait it out, and
            // finally hold jump inside the Kamehameha charge.
            string output = GameHost.Play(Start + "move 0 1\naim 0 0 10000\nhold jump\nwait 1\nstatus\nscreen\npress sprint\nwait 1\nstatus\nscreen\n"
                + "release jump\nwait 0.1\nstatus\nmove 0 0\nhold jump\nwait 32\nstatus\nscreen\nrelease jump\nhold jump 1\nstatus\nwait 4\nhold jump 1\nstatus\n"
                + "wait 60\npress jump\nwait 0.3\nhold skill4\nhold jump\nwait 1.5\nstatus\n");
            string flying = GameHost.After(output, "status", 0);
            Assert.Equal("NS_Goku.FlightState", State(flying));
            // Flying speed is 1.5 times the move speed of 7, giving 10.5 forward; the sprint boost
            // doubles it to 21.
            Assert.Contains(", velocity (0, -0.02, 10.5), airborne", flying);
            Assert.Contains(", velocity (0, -0.02, 21), airborne", GameHost.After(output, "status", 1));
            int flown = KiBar(GameHost.After(output, "screen", 0)).current, boosted = KiBar(GameHost.After(output, "screen", 1)).current;
            Assert.InRange(flown, 96, 99);        // 4% a second, less 1 regen
            Assert.InRange(flown - boosted, 8, 10); // 10% a second boosting
            // Releasing jump returns to the main state within 0.1 seconds.
            Assert.Equal("NS_Goku.CharacterMainState", State(GameHost.After(output, "status", 2)));
            Assert.Equal("NS_Goku.CharacterMainState", State(GameHost.After(output, "status", 3)));
            Assert.InRange(KiBar(GameHost.After(output, "screen", 2)).current, 0, 3); // ran out, regenerating since
            // Holding jump one second into the lockout does not start flight; four seconds later,
            // past the five-second lock, it does.
            Assert.Equal("NS_Goku.CharacterMainState", State(GameHost.After(output, "status", 4)));
            Assert.Equal("NS_Goku.FlightState", State(GameHost.After(output, "status", 5)));
            // jump held inside a skill that allows it hovers: past the jump's top and still in the air
            string hovering = GameHost.After(output, "status", 6);
            Assert.Equal("NS_Goku.KamehamehaSkill", State(hovering));
            Assert.Contains(", velocity (0, 0, 0), airborne", hovering);
        }

        [Fact]
        public void SkillInput_EachSlotStartsItsSkillAndTheUniqueKeyOnlyInAFormWithAUniqueSkill()
        {
            string output = GameHost.Play(Start + "press skill1\nstatus\nwait 3\npress skill2\nstatus\nwait 3\npress skill3\nstatus\nwait 1\npress skill4\nstatus\nwait 6\n"
                + "press V\nstatus\nlevel 20\nwait 1\npress F\nwait 3\npress V\nstatus\n");
            // Slots 1 to 4 start Triple Kick, Ki Blast, Instant Transmission and Kamehameha; the
            // waits between presses let each skill finish first.
            Assert.Equal("NS_Goku.TripleKickSkill", State(GameHost.After(output, "status", 0)));
            Assert.Equal("NS_Goku.KiblastSkill", State(GameHost.After(output, "status", 1)));
            Assert.Equal("NS_Goku.InstantTransmissionSkill", State(GameHost.After(output, "status", 2)));
            Assert.Equal("NS_Goku.KamehamehaSkill", State(GameHost.After(output, "status", 3)));
            // Pressing V in base form does nothing, because base has no unique skill; after
            // turning Super Saiyan at level 20 it starts Angry Kamehameha.
            Assert.Equal("NS_Goku.CharacterMainState", State(GameHost.After(output, "status", 4)));
            Assert.Equal("NS_Goku.AngryKamehamehaSkill", State(GameHost.After(output, "status", 5)));
        }
    }
}
