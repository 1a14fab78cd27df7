using System;
using System.IO;

namespace StackEyes.Example
{
    /// <summary>
    /// The start: loads the config (src's data file, or the file named as the first argument),
    /// starts the game's scene and plays it on the commands read from standard input, one a line.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var path = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "Gameconfig", "StackEyesCustomConfig.json");
            var session = new Session(Session.LoadConfig(path), Console.Out);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!session.Run(line))
                {
                    Console.WriteLine("unknown command: " + line.Trim());
                }
            }

            return 0;
        }
    }
}
