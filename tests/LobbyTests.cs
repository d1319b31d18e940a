/*
 * Plays lobby scripts through GameHost.Play and checks the returned text: character select sounds
 * and animations, the Transformations tab's form list, skin choice and pausing. Each test sends
 * one newline-separated command script and reads the output after a given command, with the
 * numeric argument picking a later use of it, so 1 is the second screen dump. Choices made in the
 * lobby are checked again in the run that follows ready.
 */
using System.Linq;
using System.Text.RegularExpressions;
using NS_Goku;
using Xunit;

namespace PlayableGoku.Tests
{
    public class LobbyTests
    {
        // The on-screen buttons in the order drawn.
        private static string Buttons(string screen)
        {
            // Collects the label after each line shaped like Button [bounds] label and joins them
            // with single spaces, so a two-word label such as SHOW MORE reads as two words in the
            // result.
            return string.Join(" ", Regex.Matches(screen, @"^Button \[[^\]]*\] (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void CharacterSelect_GokuWavesSpeaksAndRenamesTheTab_CommandoPutsItBack()
        {
            string output = GameHost.Play("menu\nselect Goku\nsounds\nanim\nscreen\nselect Commando\nscreen\nselect Goku\nready\nsounds\n");
            Assert.Contains("sound " + Sounds.goku_select + " ", GameHost.After(output, "sounds"));
            Assert.Contains("Goku_Display: layer 0 OnSurvivorSelect_HeyWave", GameHost.After(output, "anim"));
            string goku = GameHost.After(output, "screen");
            Assert.Contains("tabs: *Transformations* | Skills | Loadout", goku);
            Assert.Contains("  Skill 3: Kamehameha | Spirit Bomb\n", goku);
            Assert.DoesNotContain("Skill 4", goku);
            // Selecting Commando afterwards must restore the Overview tab name and drop the REMOVE
            // button and the Ultimate Skill row.
            string commando = GameHost.After(output, "screen", 1);
            Assert.Contains("tabs: *Overview* | Skills | Loadout", commando);
            Assert.DoesNotContain("REMOVE", commando);
            Assert.DoesNotContain("Ultimate Skill", commando);
            Assert.Contains("sound " + Sounds.readyup_voice + " ", GameHost.After(output, "sounds", 1));
        }

        [Fact]
        public void TransformationsTab_PreviewsRemovesAndAddsForms_AndTheNextRunUsesTheList()
        {
            // Clicking SSJ and then REMOVE removes the selected form, and SSJ4 is added from the
            // extra forms that SHOW MORE reveals; in the run, level 30 and a tap of F then
            // transform into SSJ2, now first in the list.
            string output = GameHost.Play("menu\nselect Goku\nclick SSJ2\nscreen\nclick SSJ\nclick REMOVE\nclick SHOW MORE\nclick SSJ4\nscreen\n"
                + "ready\nlevel 30\nwait 1\npress F\nwait 2\nscreen\n");
            string preview = GameHost.After(output, "screen");
            Assert.Contains("Display Goku_Display(Clone): Skin_0, T_SSJ2, eyes Eye_Cyan, hair SuperSaiyanHair SSJ_Yellow, aura Aura_SSJ2_FX(Clone)", preview);
            Assert.Contains("Power Level Needed: 100,000", preview);
            Assert.Contains("Ki Drain: 12 Per Second", preview);
            Assert.Contains("Damage: +100%", preview);
            Assert.Contains("Ki Blast Barrage", preview);
            Assert.Contains("Unleash an Barrage of Ki Blasts", preview);
            // Before editing, five forms are listed, followed by the REMOVE and SHOW MORE buttons.
            Assert.Equal("SSJ SSJ2 SSJ3 SSG SSB REMOVE SHOW MORE", Buttons(preview));
            // SSJ4 lands between SSJ3 and SSG, and the forms left out of the list (SSJ, SSB3, SSR)
            // are drawn after SHOW MORE.
            Assert.Equal("SSJ2 SSJ3 SSJ4 SSG SSB REMOVE SHOW MORE SSJ SSB3 SSR", Buttons(GameHost.After(output, "screen", 1)));
            Assert.Contains("Super Saiyan 2 - Power Level", GameHost.After(output, "screen", 2));
        }

        [Fact]
        public void TransformationsTab_TheLastFormCannotBeRemoved()
        {
            string output = GameHost.Play("menu\nselect Goku\nclick REMOVE\nclick REMOVE\nclick REMOVE\nclick REMOVE\nscreen\n");
            // Four removals from the five default forms leave SSB alone, and with one form left no
            // REMOVE button is drawn.
            Assert.Equal("SSB SHOW MORE", Buttons(GameHost.After(output, "screen")));
        }

        [Fact]
        public void Skins_ButtonOneShowsSkin1OnTheDisplayAndOnTheNextRunsBody()
        {
            string output = GameHost.Play("menu\nselect Goku\ntab Loadout\nscreen\nclick 1\nscreen\nready\nstatus\n");
            string before = GameHost.After(output, "screen");
            Assert.Contains("Skins", before);
            // The Loadout tab offers skins 0 and 1; clicking 1 changes the display model's skin
            // and hair and carries over to the body model in the run.
            Assert.Equal("0 1", Buttons(before));
            Assert.Contains("Display Goku_Display(Clone): Skin_0,", before);
            Assert.Contains("Display Goku_Display(Clone): Skin_1, T_BASE, hair Skin_1_BP_HAIR Base_Black", GameHost.After(output, "screen", 1));
            Assert.Contains("Model: Skin_1,", GameHost.After(output, "status"));
        }

        [Fact]
        public void Pause_HidesTheInRunHud()
        {
            string output = GameHost.Play("menu\nselect Goku\nready\nwait 1\npause\nscreen\nunpause\nscreen\n");
            string paused = GameHost.After(output, "screen");
            Assert.Contains("[Paused]", paused);
            Assert.DoesNotContain("KiBar", paused);
            Assert.DoesNotContain("Power Level", paused);
            string unpaused = GameHost.After(output, "screen", 1);
            // After unpausing, the HUD returns with the full Ki bar of 100 and the base power
            // level of 1,000.
            Assert.Contains("100 / 100", unpaused);
            Assert.Contains("Base Form - Power Level: 1,000", unpaused);
        }
    }
}
