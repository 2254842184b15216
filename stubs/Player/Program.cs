// Stand-in for the Unity player: starts the content server and the game, runs frames and feeds
// input from commands (a file argument or stdin), one a line: wait S, click NAME, tap X Y, key,
// back, screen, items, cloud KEY VALUE, internet on|off; lines starting with # are comments.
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
        var size = (Environment.GetEnvironmentVariable("GAME_SCREEN") ?? "1280x720").Split('x');
        UnityEngine.Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), true);
        new GameObject("Game").AddComponent<Scripts.Game.Startup>();
        Helpdesk.Register();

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
                case "cloud":
                    // Stands in for the cloud-save plug-in: a value saved on another device arrives.
                    if (int.TryParse(words[2], out var number)) PlayerPrefs.SetInt(words[1], number); else PlayerPrefs.SetString(words[1], words[2]);
                    GameKit.DependencyInjection.IoC.Resolve<GameKit.Services.IMessageService>().Send("Cloud.Update");
                    EngineLoop.Step();
                    break;
                case "internet":
                    // On a device, losing the connection fails every request, but here only the
                    // scene bundle paths answer 503 and /online reports offline, while the gallery
                    // and helpdesk paths keep answering.
                    ContentServer.Online = words[1] == "on";
                    break;
                case "screen":
                    PrintScreen();
                    break;
                case "items":
                    // The selectable unfound items of the scene (none outside one): name, world position, set text.
                    foreach (var item in Scripts.Scene.Scene.Instance.GetComponentsInChildren<Scripts.Scene.Item>().Where(i => i.IsSelectable && !i.IsFound))
                    {
                        Console.WriteLine("[item] {0} {1:0.##} {2:0.##} {3}", item.name, item.transform.position.x, item.transform.position.y, item.Set == null ? "" : item.Set.GetText());
                    }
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
            foreach (var toggle in layout.GetComponentsInChildren<Toggle>())
            {
                Console.WriteLine("  toggle {0} {1}", toggle.name, toggle.isOn ? "on" : "off");
            }
            foreach (var image in layout.GetComponentsInChildren<Image>().Where(i => i.enabled && i.type == Image.Type.Filled))
            {
                Console.WriteLine("  fill {0} {1:0.##}", image.name, image.fillAmount);
            }
            foreach (var image in layout.GetComponentsInChildren<Image>().Where(i => i.sprite != null))
            {
                Console.WriteLine("  image {0}: {1}", image.name, image.sprite.name);
            }
            foreach (var slider in layout.GetComponentsInChildren<Slider>())
            {
                Console.WriteLine("  slider {0} {1:0.##}", slider.name, slider.value);
            }
        }
        // Score popups, and particle effects with the object each sits on.
        var popups = GameObject.Find("FloatingText").GetComponentsInChildren<Text>().Select(t => t.text.Replace("\n", " "));
        var effects = new[] { "Scene", "CameraUI" }.SelectMany(name => GameObject.Find(name).GetComponentsInChildren<ParticleSystem>())
            .Select(p => (p.name + "@" + p.transform.parent.name).Replace("(Clone)", ""));
        if (popups.Any() || effects.Any())
        {
            Console.WriteLine("[screen] popups: {0}\n[screen] effects: {1}", string.Join(" | ", popups), string.Join(" ", effects));
        }
    }
}
