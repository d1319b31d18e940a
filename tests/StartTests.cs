/*
 * Checks what the plug-in registers at boot, and that its config file is written on first start
 * and read again on the next. The config test passes Play a fresh temporary directory as a second
 * argument, so the file lands under BepInEx/config there and persists between the two Play calls.
 */
using System.IO;
using NS_Goku;
using Xunit;

namespace PlayableGoku.Tests
{
    public class StartTests
    {
        [Fact]
        public void Boot_RegistersGokuHisSkillsProjectilesAndImpactEffects()
        {
            string output = GameHost.Play("menu\nselect Goku\nscreen\n");
            // These exact strings pin each skill family's members and their order, so adding or
            // renaming a skill changes them.
            Assert.Contains("Loaded plug-in GokuMod 2.5.2 (com.Talnetix.GokuMod)", output);
            Assert.Contains("Survivors: CommandoBody, GokuBody", output);
            Assert.Contains("Skill family GokuPrimarySkillFamily: Triple Kick\n", output);
            Assert.Contains("Skill family GokuSecondarySkillFamily: Double Ki Blast, Meteor Crash\n", output);
            Assert.Contains("Skill family GokuUtilitySkillFamily: Instant Transmission, Ki Charge\n", output);
            Assert.Contains("Skill family GokuSpecialSkillFamily: Kamehameha, Spirit Bomb\n", output);
            Assert.Contains("Skill family GokuBonusSkillFamily: Spirit Bomb Explode\n", output);
            Assert.Contains("Skill family GokuUniqueSkillFamily: Angry Kamehameha, Ki Blast Barrage, Dragon Fist, God Bind, God Fist Kamehameha, Godly Display, Kamehameha x10, Black Kamehameha\n", output);
            Assert.Contains("Projectiles: KiBlastProjectile, MageLightningBombProjectile, SpiritbombProjectile", output);
            Assert.Contains("Main menu (effects: KiBlastProjectile_ImpactClone, SpiritbombProjectile_ImpactClone)", output);
            Assert.Contains("Selected Goku (body GokuBody)", output);
        }

        [Fact]
        public void Config_IsWrittenOnFirstStartAndEditedValuesTakeEffectAtTheNext()
        {
            string dir = Directory.CreateTempSubdirectory("goku").FullName;
            string first = GameHost.Play("menu\nselect Goku\nscreen\nsounds\n", dir);
            string cfgPath = Path.Combine(dir, "BepInEx", "config", "com.Talnetix.GokuMod.cfg");
            string cfg = File.ReadAllText(cfgPath);
            Assert.Contains("Transform Key = F", cfg);
            Assert.Contains("Power Down Key = X", cfg);
            Assert.Contains("Unique Skill Key = V", cfg);
            Assert.Contains("Enable Goku Voice = True", cfg);
            Assert.Contains("by tapping F", GameHost.After(first, "screen"));
            Assert.Contains("sound " + Sounds.goku_select + " ", GameHost.After(first, "sounds"));

            // Rebinds transform to G and turns the voice off; the lowercase false must also be
            // read as off.
            File.WriteAllText(cfgPath, cfg.Replace("Transform Key = F", "Transform Key = G").Replace("Enable Goku Voice = True", "Enable Goku Voice = false"));
            // Level 20 makes Super Saiyan available, so F leaving the form at base while G
            // transforms shows that the new key took effect.
            string second = GameHost.Play("menu\nselect Goku\nscreen\nsounds\nready\nlevel 20\nwait 1\npress F\nwait 2\nscreen\npress G\nwait 2\nscreen\n", dir);
            Assert.Contains("by tapping G", GameHost.After(second, "screen"));
            // With the voice disabled, selecting Goku posts no select sound.
            Assert.DoesNotContain("sound " + Sounds.goku_select + " ", GameHost.After(second, "sounds"));
            Assert.Contains("Base Form - Power Level", GameHost.After(second, "screen", 1));
            Assert.Contains("Super Saiyan - Power Level", GameHost.After(second, "screen", 2));
            Directory.Delete(dir, true);
        }
    }
}
