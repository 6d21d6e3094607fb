using System;
using System.IO;

namespace Host
{
    /// <summary>
    /// Starts the game in its Home scene and reads commands from standard input, one a line.
    /// Options: --data DIR (the save folder), --seed N (repeatable scrambles).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".voxel-puzzle-example");
            int? seed = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data")
                {
                    data = args[i + 1];
                }
                else if (args[i] == "--seed")
                {
                    seed = int.Parse(args[i + 1]);
                }
                else
                {
                    Console.Error.WriteLine("usage: Host [--data DIR] [--seed N]");
                    return 2;
                }
            }

            Session session = new Session(data, seed);
            string line;
            while (!session.Quit && (line = Console.ReadLine()) != null)
            {
                string output = session.Run(line);
                if (output != null)
                {
                    Console.WriteLine(output);
                }
            }
            return 0;
        }
    }
}
