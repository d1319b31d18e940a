/*
 * Checks transformations in a run: the first Super Saiyan cutscene and its stats, Ki drain back to
 * base, Kaioken steps, power level pop-ups and mastery, the HUD layout, and Ultra Instinct from a
 * lethal hit. Scripts skip the menu command and go straight to select Goku and ready. Long waits
 * advance play time so that drain, regen and mastery progress build up.
 */
using System.Linq;
using System.Text.RegularExpressions;
using NS_Goku;
using Xunit;
using static PlayableGoku.Tests.GameHost;

namespace PlayableGoku.Tests
{
    // Transformations played from the host: main forms, Kaioken, power level and mastery, the HUD, Ultra Instinct.
    public class TransformationTests
    {
        private const string Start = "select Goku\nready\n";

        [Fact]
        public void MainForm_TapTransformsWithCutsceneStatsLooksAndKiDrain_PowerDownAndEmptyKiGoBack()
        {
            // Steps: tap F at level 4 for the first Super Saiyan with its cutscene, wait until Ki
            // runs out, then at level 20 tap F twice for SSJ and SSJ2 and power down with X.
            string output = GameHost.Play(Start + "level 4\nwait 1\nstatus\nsounds\npress F\nstatus\nwait 2\nstatus\nscreen\nsounds\nwait 5\nscreen\nwait 40\nstatus\nscreen\nsounds\n"
                + "level 20\nwait 3\npress F\nwait 1\npress F\nwait 2\nstatus\npress X\nwait 1\nstatus\n");
            // Level 4 damage: 12 + 3 x 2.4 = 19.2.
            Assert.Contains("Stats: damage 19.2, armor 20,", GameHost.After(output, "status"));
            Assert.Contains("Body NS_Goku.TransformationCutsceneState", GameHost.After(output, "status", 1));
            string ssj = GameHost.After(output, "status", 2);
            // Super Saiyan multiplies damage by 1.5 (19.2 to 28.8) and adds 10 armor.
            Assert.Contains("Stats: damage 28.8, armor 30,", ssj);
            Assert.Contains("Model: Skin_0, T_SSJ, eyes Eye_Cyan, hair SuperSaiyanHair SSJ_Yellow", ssj);
            Assert.Contains("aura Aura_SSJ_FX(Clone)", ssj);
            Assert.Contains("Super Saiyan - Power Level: 10,900", GameHost.After(output, "screen"));
            string sounds = GameHost.After(output, "sounds", 1);
            Assert.Contains("sound " + Sounds.aura_ssj + " ", sounds);
            Assert.Contains("sound " + Sounds.first_ssj + " ", sounds);
            // Five seconds in the form drain more than 20 Ki, even with regen.
            Assert.True(KiBar(GameHost.After(output, "screen", 1)).current < KiBar(GameHost.After(output, "screen")).current - 20);
            // Ki ran out: back to base form
            Assert.Contains("Model: Skin_0, T_BASE, hair Skin_0_BP_HAIR Base_Black, eyes Eye_Black", GameHost.After(output, "status", 3));
            Assert.Contains("Base Form - Power Level", GameHost.After(output, "screen", 2));
            Assert.Contains("sound " + Sounds.power_down + " ", GameHost.After(output, "sounds", 2));
            // SSJ again without cutscene, then SSJ2, then power down
            string ssj2 = GameHost.After(output, "status", 4);
            // The second tap of F goes from SSJ straight to SSJ2, which has 20 more armor than
            // base.
            Assert.Contains("armor 40,", ssj2);
            Assert.Contains("T_SSJ2", ssj2);
            // X powers down: damage returns to 57.6, the level 20 base of 12 + 19 x 2.4, and armor
            // returns to 20.
            Assert.Contains("Stats: damage 57.6, armor 20,", GameHost.After(output, "status", 5));
        }

        [Fact]
        public void Kaioken_HoldingStepsUpSpeedDamageAndRedTint_MaxStrainStuns()
        {
            // Four one-second holds of F step Kaioken up to its last level; then eight one-second
            // status dumps follow the strain until the stun.
            string output = GameHost.Play(Start + "hold F 1\nwait 1\nstatus\nhold F 1\nwait 1\nhold F 1\nwait 1\nhold F 1\nwait 1\nstatus\nscreen\n"
                + string.Concat(Enumerable.Repeat("wait 1\nstatus\n", 8)));
            string x1 = GameHost.After(output, "status");
            // First step: damage and move speed are 1.2 times base (14.4, 8.4), and attack speed
            // is 1.3.
            Assert.Contains("Stats: damage 14.4, armor 20, attack speed 1.3, move speed 8.4,", x1);
            Assert.Contains("skin tint 1,0.7,0.7, aura AuraStart_KK_FX(Clone), aura Aura_KK_FX(Clone)", x1);
            string x20 = GameHost.After(output, "status", 1);
            // Last step: damage and move speed are 2.2 times base (26.4, 15.4), attack speed is
            // 2.2, and the skin tint is full red.
            Assert.Contains("Stats: damage 26.4, armor 20, attack speed 2.2, move speed 15.4,", x20);
            Assert.Contains("skin tint 1,0,0,", x20);
            Assert.Contains("aura Aura_KKX20_FX(Clone)", x20);
            string screen = GameHost.After(output, "screen");
            Assert.Contains("KiBar tint 1,0,0", screen);
            Assert.Contains("KiBar_MaxStrain", screen);
            // Takes the first of status dumps 2 to 9 that shows BetterStunState; First throws,
            // failing the test, if max strain has not stunned within those eight seconds.
            string stunned = Enumerable.Range(2, 8).Select(i => GameHost.After(output, "status", i)).First(s => s.Contains("Body NS_Goku.BetterStunState"));
            // The stun clears Kaioken: stats are back to base and the tint is gone.
            Assert.Contains("Stats: damage 12, armor 20, attack speed 1, move speed 7,", stunned);
            Assert.DoesNotContain("skin tint", stunned);
        }

        [Fact]
        public void PowerLevel_UnlockAndMasteryPopUps_MasteryLowersKiDrain()
        {
            // Level 13 unlocks Super Saiyan; another 412 seconds in the form master it and 480
            // more perfect it.
            string output = GameHost.Play(Start + "level 13\nwait 1\nscreen\npress F\nwait 2\nscreen\nwait 412\nscreen\nwait 8\nscreen\nwait 480\nscreen\n");
            string unlocked = GameHost.After(output, "screen");
            Assert.Contains("Base Form - Power Level: 696,600", unlocked);
            Assert.Contains("Super Saiyan Unlocked!", unlocked);
            // at level 13 the Ki regen matches the Super Saiyan drain until it is mastered
            Assert.Equal(KiBar(GameHost.After(output, "screen", 1)).current, KiBar(GameHost.After(output, "screen", 2)).current);
            string mastered = GameHost.After(output, "screen", 3);
            Assert.Contains("Super Saiyan Is Now Mastered!", mastered);
            // Once the form is mastered, the drain falls below regen, so Ki rises over the next 8
            // seconds.
            Assert.True(KiBar(mastered).current > KiBar(GameHost.After(output, "screen", 2)).current);
            Assert.Contains("Super Saiyan Is Now Perfected!", GameHost.After(output, "screen", 4));
        }

        [Fact]
        public void Hud_ShowsFormInItsColourPowerLevelNextFormAndMastery()
        {
            string output = GameHost.Play(Start + "screen\nlevel 13\nwait 1\nscreen\npress F\nwait 2\nscreen\nwait 425\nscreen\n");
            string start = GameHost.After(output, "screen");
            // The base form label is white at x 81.9, inside its background texture at 76.9, and
            // no Transformation_Available icon is shown until a level unlocks a form.
            Assert.Contains("Texture [76.9,720,280,25] TransformationText_background\nLabel [81.9,720,270,25] Base Form - Power Level: 1,000 colour 1,1,1\n", start);
            Assert.DoesNotContain("Transformation_Available", start);
            Assert.Contains("Texture [81.9,690,25,25] Transformation_Available", GameHost.After(output, "screen", 1));
            string ssj = GameHost.After(output, "screen", 2);
            Assert.Contains("Super Saiyan - Power Level: 696,600 colour 1,0.92,0.02", ssj);
            Assert.Contains("Transformation_Available", ssj);
            // Two mastery squares appear under Super Saiyan; after 425 seconds the first is
            // filled, marking mastery.
            Assert.Contains("Texture [111.9,695,15,15] Square_background\nTexture [131.9,695,15,15] Square_background\n", ssj);
            Assert.Contains("Texture [111.9,695,15,15] Square_background_filled\nTexture [131.9,695,15,15] Square_background\n", GameHost.After(output, "screen", 3));
        }

        [Fact]
        public void UltraInstinct_LethalHitStartsCutsceneIntoUltraInstinct_ThenHitsAreDodgedForKi()
        {
            // Level 30 and a 12-second wait, then a 5000 hit that would kill: it starts the Ultra
            // Instinct cutscene instead, and health stays at 954.
            string output = GameHost.Play(Start + "level 30\nwait 12\nscreen\nhit 5000\nstatus\nanim\nhit 300\nwait 6\nstatus\nscreen\nsounds\nhit 100\nhit 100\nscreen\nsounds\n");
            Assert.Contains("Base Form - Power Level: 1,203,055,360", GameHost.After(output, "screen"));
            Assert.Contains("Hit for 5000: health 954 / 954\n", GameHost.After(output, "hit 5000"));
            Assert.Contains("Body NS_Goku.TransformationCutsceneState", GameHost.After(output, "status"));
            Assert.Contains("layer 0 Death", GameHost.After(output, "anim"));
            // invincible during the cutscene
            Assert.Contains("Hit for 300: health 954 / 954\n", GameHost.After(output, "hit 300"));
            Assert.Contains("Model: Skin_0, T_UI, eyes Eye_Silver, hair UltraInstinctHair UI_Silver, aura Aura_UI_FX(Clone)", GameHost.After(output, "status", 1));
            // the fake death counts for Zenkai: power level +10%
            string ui = GameHost.After(output, "screen", 1);
            // 1,203,055,360 x 1.1 = 1,323,360,896.
            Assert.Contains("Ultra Instinct - Power Level: 1,323,360,896", ui);
            Assert.Contains("Transformation_MaxReached", ui);
            Assert.Contains("Hit for 100: health 954 / 954\n", GameHost.After(output, "hit 100"));
            Assert.Contains("sound " + Sounds.dodges + " ", GameHost.After(output, "sounds", 1));
            // Two dodged hits of 100 cost more than 30 Ki while health stays full.
            Assert.True(KiBar(GameHost.After(output, "screen", 2)).current < KiBar(ui).current - 30);
        }
    }
}
