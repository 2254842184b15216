// Stand-in for the Unity player: starts the content server and the game, runs frames and feeds
// input from commands (a file argument or stdin), one a line: wait S, click NAME, tap X Y, key,
// back, screen; lines starting with # are comments.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        var port = int.Parse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "8765");
        ContentServer.Start(port, Path.Combine(AppContext.BaseDirectory, "content"));
        new GameObject("Game").AddComponent<Scripts.Game.Startup>();

        var input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        string line;
        while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }

            Console.WriteLine("> " + line.Trim());
            switch (words[0])
            {
                case "wait":
                    EngineLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "click":
                    if (!EngineLoop.Click(words[1]))
                    {
                        Console.WriteLine("no clickable " + words[1]);
                    }
                    EngineLoop.Step();
                    break;
                case "tap":
                    var world = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0f);
                    Input.SimulateTap(Camera.main.WorldToScreenPoint(world));
                    EngineLoop.Step();
                    break;
                case "key":
                case "back":
                    Input.SimulateKeyDown(words[0] == "key" ? KeyCode.Space : KeyCode.Escape);
                    EngineLoop.Step();
                    break;
                case "screen":
                    PrintScreen();
                    break;
                default:
                    Console.WriteLine("unknown command " + words[0]);
                    break;
            }
        }
    }

    private static void PrintScreen()
    {
        foreach (var layout in new[] { "Canvas", "CanvasUI" }.SelectMany(name => GameObject.Find(name).GetComponentsInChildren<Layout>()))
        {
            Console.WriteLine("[screen] {0} alpha {1:0.##}", layout.name.Replace("(Clone)", ""), layout.GetComponent<CanvasGroup>().alpha);
            foreach (var text in layout.GetComponentsInChildren<Text>().Where(t => !string.IsNullOrEmpty(t.text)))
            {
                Console.WriteLine("  text {0}: {1}", text.name, text.text.Replace("\n", " | "));
            }
            foreach (var button in layout.GetComponentsInChildren<Button>())
            {
                Console.WriteLine("  button {0}{1}{2}", button.name, button.enabled ? "" : " disabled", UnityEngine.EventSystems.EventSystem.CanClick(button) ? "" : " not-clickable");
            }
        }
    }
}
