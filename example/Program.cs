// The host: does what the Unity player does when the game starts, and delivers input from
// standard input, one command a line (click NAME, type NAME TEXT, drag FROM TO, screen, quit).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Loaded8sServer;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Application.persistentDataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "player-data");
            using (var server = new StandInServer())
            {
                server.Start();
                WWW.apiBaseUrl = server.ApiUrl;
                Player.RegisterScenes();
                // --game practice|tutorial|match: the "Game" scene once the login shows (Scenes/GameScene.cs).
                int game = Array.IndexOf(args, "--game");
                if (game > 0 && game + 1 < args.Length) Scenes.GameScene.OpenFromHost(args[game + 1]);
                // --offline-table: the table scene alone, with no online location (an offline match).
                if (Array.IndexOf(args, "--offline-table") > 0) SceneManager.LoadScene("Table");
                else SceneManager.LoadScene(0);

                var lines = new BlockingCollection<string>();
                var reader = new Thread(() => {
                    string line;
                    while ((line = Console.ReadLine()) != null) lines.Add(line);
                    lines.Add("quit");
                }) { IsBackground = true };
                reader.Start();

                var host = new Host();
                while (!Application.quitRequested)
                {
                    DateTime frameStart = DateTime.UtcNow;
                    string command;
                    if (!host.Busy && lines.TryTake(out command) && !host.Run(command)) break;
                    host.Step();
                    TimeSpan left = TimeSpan.FromSeconds(Engine.FrameTime) - (DateTime.UtcNow - frameStart);
                    if (left > TimeSpan.Zero) Thread.Sleep(left);
                }
                // The player ends the process when it quits, threads the scripts left running included,
                // and the server stand-in with them: closing its table sockets first wakes their readers
                // into its lock while Mono shuts down, which now and then hangs the exit.
                Environment.Exit(0);
            }
            return 0;
        }
    }
}
