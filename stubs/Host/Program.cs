// Stand-in for the game program (Risk of Rain 2 started with BepInEx): loads the plug-in and plays a script of player
// actions, one command a line, from a file argument or stdin, printing what the player would see.
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string plugin = Path.Combine(AppContext.BaseDirectory, "PlayableGoku.dll");
            TextReader script = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            var game = new Game();
            game.Boot(plugin);
            string line;
            while ((line = script.ReadLine()) != null)
            {
                int comment = line.IndexOf('#');
                line = (comment >= 0 ? line.Substring(0, comment) : line).Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                try
                {
                    game.Run(line);
                }
                catch (GameException e)
                {
                    Console.WriteLine("! " + e.Message);
                }
            }
            return 0;
        }
    }

    public class GameException : Exception
    {
        public GameException(string message) : base(message) { }
    }
}
