// Stand-in for the game's server: the console program; serves until killed.
using System;
using System.IO;
using System.Threading;

namespace ServerStandIn
{
    public static class Program
    {
        // Argument: the Resources folder; else the first one found walking up from the program's folder.
        public static int Main(string[] args)
        {
            string resources = args.Length > 0 ? args[0] : FindResources(AppDomain.CurrentDomain.BaseDirectory);
            if (resources == null || !File.Exists(Path.Combine(resources, "ServerStandIn.json")))
            {
                Console.Error.WriteLine("usage: Server.exe [Resources folder holding ServerStandIn.json]");
                return 1;
            }
            GameServer server = new GameServer();
            server.Start(resources);
            foreach (string line in server.Describe())
                Console.WriteLine(line);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        static string FindResources(string dir)
        {
            for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Resources", "ServerStandIn.json")))
                    return Path.Combine(d.FullName, "Resources");
            return null;
        }
    }
}
