using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace Tests
{
    /// <summary>
    /// Runs the player (content server and game in one process, as the README starts it) on a
    /// command script, with its own data folder and port, and returns what it printed.
    /// </summary>
    public class PlayerRun
    {
        public readonly string DataDir = Directory.CreateTempSubdirectory("game").FullName;
        public readonly Dictionary<string, string> Env = new Dictionary<string, string>();

        public PlayerRun()
        {
        }

        /// <summary>
        /// Starts from saved data: prefs are the entries of playerprefs.json, e.g. "\"beach.mode\":\"i:1\"".
        /// </summary>
        public PlayerRun(string prefs)
        {
            File.WriteAllText(Path.Combine(DataDir, "playerprefs.json"), "{" + prefs.TrimEnd(',') + "}");
        }

        /// <summary>What each "screen" command printed, in order.</summary>
        public static string[] Screens(string output)
        {
            return Regex.Split(output, @"> screen\r?\n").Skip(1).Select(s => s.Split("\n> ")[0] + "\n").ToArray();
        }

        public string Run(string commands)
        {
            var port = FreePort();
            var dll = Path.Combine(AppContext.BaseDirectory, "Player.dll");
            var info = new ProcessStartInfo("dotnet", "\"" + dll + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            info.Environment["GAME_DATA_DIR"] = DataDir;
            info.Environment["GAME_SERVER_PORT"] = port.ToString();
            info.Environment["GAME_SERVER_URL"] = "http://127.0.0.1:" + port;
            info.Environment["http_proxy"] = "http://127.0.0.1:" + port;
            info.Environment["no_proxy"] = "127.0.0.1,localhost";
            foreach (var pair in Env)
            {
                info.Environment[pair.Key] = pair.Value;
            }

            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                process.StandardInput.Write(commands.Replace("; ", "\n") + "\n");
                process.StandardInput.Close();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output + error.Result;
            }
        }

        /// <summary>
        /// Starts the game and waits through splash, title and preloader to the map.
        /// </summary>
        public const string ToMap = "wait 6; key; wait 4; ";

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
