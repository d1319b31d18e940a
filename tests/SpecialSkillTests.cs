using NS_Goku;
using Xunit;
using static PlayableGoku.Tests.GameHost;

namespace PlayableGoku.Tests
{
    // The special skills played against a GolemBody (480 health, armor 20: damage taken x 100 / 120).
    public class SpecialSkillTests
    {
        private const string SpiritBombRun = "menu\nselect Goku\nloadout special Spirit Bomb\nready\n";

        [Fact]
        public void Kamehameha_ChargedTwoSeconds_BeamDealsTwelvePlusTenPerChargeTimesDamage()
        {
            string output = GameHost.Play("menu\nselect Goku\nready\nspawn GolemBody 0 0 15\naim 0 1 15\nhold skill4 2\nscreen\nwait 2\nenemies\n");
            // Ki: 100 - 30 at the start - the drain over the ~1.25 s of charge past 0.75 s.
            Assert.InRange(Ki(output, 0), 25f, 40f);
            // charge ~2.25 (1 + seconds charged past 0.75 s): (12 + 10 x 1.25) x 12 damage x 100/120 = 245 over the 15 ticks.
            Assert.InRange(480f - Golem(output, 0), 236f, 250f);
            // The beam leaves the surviving golem in StunState.
            Assert.Contains("state StunState", GameHost.After(output, "enemies"));
        }

        [Fact]
        public void SpiritBomb_FliesSlowlyAndHurtsANearbyMonsterByAFifthOfItsDamageEveryHalfSecond()
        {
            string output = GameHost.Play(SpiritBombRun + "spawn GolemBody 0 0 20\naim 0 0 20\nhold skill4 3.5\nscreen\nwait 1\nenemies\nwait 2\nenemies\nwait 1\nenemies\n");
            Assert.InRange(Ki(output, 0), 28f, 40f);
            // Still far after 1 s (6.5 m/s from 20 m away); then ticks of 20% x 12 x (18 + 6 x ~0.5) x 100/120 = ~42 each 0.5 s.
            Assert.Equal(480f, Golem(output, 0));
            float firstTicks = 480f - Golem(output, 1);
            float nextSecond = Golem(output, 1) - Golem(output, 2);
            Assert.InRange(firstTicks, 38f, 44f);
            // The first two seconds include travel time and contain one tick. The following second
            // contains two ticks.
            Assert.InRange(nextSecond, 2f * firstTicks - 2f, 2f * firstTicks + 1f);
        }

        [Fact]
        public void SpiritBombExplode_AimingAtTheLiveBombSwapsTheSpecialSlotAndDetonatesItAfterASecond()
        {
            // Level 3 raises the Ki maximum, and 25 s of waiting refills Ki to pay for the bomb
            // and its 60 Ki detonation.
            string output = GameHost.Play(SpiritBombRun + "level 3\nwait 25\nspawn GolemBody 0 0 30\naim 0 0 30\nhold skill4 3.5\nwait 2\nstatus\n"
                + "aim 0 9 16\nwait 0.2\nstatus\nscreen\npress skill4\nscreen\nwait 0.5\nenemies\nwait 1\nenemies\nstatus\nsounds\n");
            Assert.Contains("special = Spirit Bomb\n", GameHost.After(output, "status", 0));
            // Aiming at the live bomb swaps the special slot to the detonation skill.
            Assert.Contains("special = Spirit Bomb Explode\n", GameHost.After(output, "status", 1));
            Assert.Contains("] Ring", GameHost.After(output, "screen", 0));
            Assert.InRange(Ki(output, 0) - Ki(output, 1), 59f, 61f);
            Assert.Equal(480f, Golem(output, 0));
            // The blast: the bomb's damage, 16.8 x (18 + 6 x ~0.5) x 100/120 = ~294, on every monster in its radius.
            Assert.InRange(480f - Golem(output, 1), 285f, 300f);
            // Once the bomb has detonated, the slot goes back to Spirit Bomb.
            Assert.Contains("special = Spirit Bomb\n", GameHost.After(output, "status", 2));
            Assert.Contains("sound " + Sounds.spiritbomb_explosion + " ", GameHost.After(output, "sounds"));
        }

        [Fact]
        public void SpiritBombExplode_NotOfferedForABombWithThreeSecondsOrLessToLive()
        {
            string output = GameHost.Play(SpiritBombRun + "aim 0 0 30\nhold skill4 3.5\naim 0 9 6.5\nwait 1\nstatus\naim 0 9 146\nwait 21.5\nstatus\n");
            Assert.Contains("special = Spirit Bomb Explode\n", GameHost.After(output, "status", 0));
            // After 21.5 s more the same bomb has at most 3 s left, so aiming at it no longer
            // swaps the slot.
            Assert.Contains("special = Spirit Bomb\n", GameHost.After(output, "status", 1));
        }
    }
}
