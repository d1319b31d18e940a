/*
 * Checks that when a second player joins, they receive the first player's transformation, unique
 * skill, Kaioken and Spirit Bomb messages, read from the MiniRpc lines of the log dumps. A second
 * script checks that a form mastered after the join is relayed with its mastered hair.
 */
using Xunit;

namespace PlayableGoku.Tests
{
    public class MultiplayerTests
    {
        /// <summary>
        /// Builds a regex from message and destination, so both must be plain text without regex
        /// metacharacters; the byte count matches any number.
        /// </summary>
        private static void AssertDelivered(string log, string message, string destination)
        {
            Assert.Matches("MiniRpc: " + message + @" \(\d+ bytes\) to " + destination + "\n", log);
        }

        [Fact]
        public void Join_TheFirstPlayersMessagesReachTheServerAndTheSecondPlayer()
        {
            // The four log dumps are read in order: 0 after tapping F, 1 after the unique skill V,
            // 2 after holding F for Kaioken and 3 after charging Spirit Bomb.
            string output = GameHost.Play("menu\nselect Goku\nloadout special Spirit Bomb\nready\njoin\nlevel 20\nspawn GolemBody 0 0 3\naim 0 1 3\nwait 1\n"
                + "press F\nwait 3\nstatus\nlog\npress V\nwait 0.5\nanim\nwait 4\nenemies\nlog\nhold F 1\nwait 1\nlog\nhold skill4 3\nwait 2\nlog\n");
            Assert.Contains("Player 2 joined", output);

            string transform = GameHost.After(output, "log", 0);
            AssertDelivered(transform, "BodyChangeMainContainer", "the client of player 2");
            AssertDelivered(transform, "TransformationAuraContainer", "the client of player 2");
            Assert.Contains("Model: Skin_0, T_SSJ, eyes Eye_Cyan, hair SuperSaiyanHair SSJ_Yellow", GameHost.After(output, "status"));
            // The server relays the first player's animator values to the others only.
            AssertDelivered(transform, "ClientAnimatorBoolContainer", "the client of player 2");
            Assert.DoesNotMatch(@"ClientAnimatorBoolContainer \(\d+ bytes\) to the client of player 1", transform);

            string unique = GameHost.After(output, "log", 1);
            Assert.Contains("layer 1 AngryKamehameha_Skill_0", GameHost.After(output, "anim"));
            AssertDelivered(unique, "AnimatorPlayAnimationContainer", "the client of player 2");
            AssertDelivered(unique, "GameObjectSpawnContainer", "the client of player 2");
            AssertDelivered(unique, "ServerDamageContainer", "the server from player 1");
            // The Angry Kamehameha uses up all of the golem's 480 health, and its damage is sent
            // to the server from player 1.
            Assert.Contains("GolemBody(Clone): health 0 / 480 (dead)", GameHost.After(output, "enemies"));

            AssertDelivered(GameHost.After(output, "log", 2), "BodyChangeKaiokenContainer", "the client of player 2");
            AssertDelivered(GameHost.After(output, "log", 3), "SpiritBombDataContainer", "the client of player 2");

            // Ultra Instinct taken alone, mastered after a second player joined: the relayed hair is the mastered one.
            string mastered = GameHost.Play("select Goku\nready\nlevel 30\nwait 12\nhit 5000\nwait 6\njoin\nwait 425\nstatus\n");
            Assert.Contains("hair UltraInstinctHair UI_White", GameHost.After(mastered, "status"));
        }
    }
}
