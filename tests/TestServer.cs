using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using ServerStandIn;

// The game-server stand-in, started once in this process on free ports, with the client's settings
// (Resources/ copied, every port moved) set as the engine's Resources folder.
static class TestServer
{
    public static GameServer Server;
    public static string Resources;

    public static GameServer Start()
    {
        if (Server == null)
        {
            Resources = CopyWithFreePorts();
            Server = new GameServer();
            Server.Start(Resources);
        }
        UnityEngine.Engine.ResourcesPath = Resources;
        return Server;
    }

    // A copy of Resources/ in a temp folder (the data files too) with every port moved to a free one.
    public static string CopyWithFreePorts()
    {
        string to = Path.Combine(Path.GetTempPath(), "server-test-" + Guid.NewGuid().ToString("N"));
        CopyWithFreePorts(FindResources(), to);
        return to;
    }

    static string FindResources()
    {
        for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "Resources", "ServerStandIn.json")))
                return Path.Combine(d.FullName, "Resources");
        throw new DirectoryNotFoundException("Resources");
    }

    // Every port in the settings (URLs on 127.0.0.1 and *Port fields) moved to a free one, the same port to the same one;
    // the other files as they are.
    static void CopyWithFreePorts(string from, string to)
    {
        Dictionary<string, string> ports = new Dictionary<string, string>();
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, file.Substring(from.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            if (!file.EndsWith(".json"))
            {
                File.Copy(file, target);
                continue;
            }
            string text = Regex.Replace(File.ReadAllText(file), @"(127\.0\.0\.1:|Port"":\s*)(\d+)", m => m.Groups[1].Value + FreePort(ports, m.Groups[2].Value));
            File.WriteAllText(target, text);
        }
    }

    static string FreePort(Dictionary<string, string> ports, string port)
    {
        string free;
        if (!ports.TryGetValue(port, out free))
            ports[port] = free = FreePort().ToString();
        return free;
    }

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
