// Stand-in for the game's server: the console program; serves until killed and takes an operator's commands from a piped input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NetworkModel.Support;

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
            // Only a pipe or a file: a server started in the background of a terminal must not read it.
            string command;
            while (Console.IsInputRedirected && (command = Console.ReadLine()) != null)
                Console.WriteLine(Run(server, command.Trim()));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        // What an operator types while it runs: "mail TO HEADER|BODY" (TO a login, UUID or nick name),
        // "solution REQUEST_UID PREMIUM_DELTA COMMON_DELTA [forced]" (support's answer to a request).
        static string Run(GameServer server, string command)
        {
            string[] words = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 3 && words[0] == "mail" && words[2].Contains("|"))
            {
                string[] text = words[2].Split(new[] { '|' }, 2);
                return server.PostMail(words[1], text[0].Trim(), text[1].Trim()) ? "mail to " + words[1] + " sent" : "no user " + words[1];
            }
            words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int premium, common;
            if (words.Length >= 4 && words[0] == "solution" && int.TryParse(words[2], out premium) && int.TryParse(words[3], out common))
            {
                Solution solution = new Solution
                {
                    Forced = words.Length > 4 && words[4] == "forced",
                    Actions = new List<SolutionAction> { new SolutionAction { PremiumDelta = premium, CommonDelta = common } }
                };
                return server.SetSolution(words[1], solution) ? "solution for " + words[1] + " set" : "no support request " + words[1];
            }
            return "commands: mail TO HEADER|BODY | solution REQUEST_UID PREMIUM_DELTA COMMON_DELTA [forced]";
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
