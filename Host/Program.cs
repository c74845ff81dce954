using System;
using System.IO;
using GameServer;
using UnityEngine;

namespace Host
{
    /// <summary>The start: plays the game on the engine stand-in, one typed command per line of standard input.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The REST back end talks to the server stand-in, started here unless GAME_SERVER_URL names one.
            LocalGameServer server = null;
            if (Environment.GetEnvironmentVariable("GAME_ONLINE") == "rest" && Environment.GetEnvironmentVariable("GAME_SERVER_URL") == null)
            {
                server = new LocalGameServer(Path.Combine(Application.persistentDataPath, "game-server.json"));
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.url);
            }
            Session session = Session.Start();
            string line;
            while (!session.finished && (line = Console.ReadLine()) != null)
            {
                Console.Write(session.Execute(line));
            }
            server?.Dispose();
            return 0;
        }
    }
}
