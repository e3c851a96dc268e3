// The start of GartaRel here: it does Unity's part and no more. It registers the scenes the game loads by name with
// the objects they hold, builds the persistent objects, runs the player loop at a fixed step for a given game time,
// passes each line read from standard input to the console, and prints what happens (the game's own Debug.Log lines).
// Scene objects are built the way a scene file names them: a GameObject and the script classes on it, by name.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DebuggingEssentials;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GartaRel.Example
{
    public static class Program
    {
        // The objects that live through every scene (DontDestroyOnLoad).
        static readonly string[][] PersistentObjects =
        {
            new[] { "ScarletSave", "ScarletSave" }, new[] { "Settings", "SettingsController" }, new[] { "Intl", "IntlInstance" },
            new[] { "Input", "PXInputManager" }, new[] { "Fonts", "FontManager" },
        };

        // The gameplay scene "Heroes".
        static readonly string[][] HeroesScene =
        {
            new[] { "Game", "GameManager", "GameAssets" }, new[] { "Spawner", "ScarletSpawner" }, new[] { "Level", "ScarletLevel", "LevelManager" },
            new[] { "Clock", "TimeCounter" }, new[] { "HUD", "HPUIController" },
        };

        static readonly Assembly Game = Assembly.Load("Assembly-CSharp");
        static readonly ConcurrentQueue<string> Typed = new ConcurrentQueue<string>();

        public static int Main(string[] args)
        {
            float seconds = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 30f;
            const float step = 1f / 30f;
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "GartaRel", "save");
            Directory.CreateDirectory(Application.persistentDataPath);

            Start();
            var reader = new Thread(() => { string line; while ((line = Console.In.ReadLine()) != null) Typed.Enqueue(line); }) { IsBackground = true };
            reader.Start();

            Console.WriteLine($"[host] running the player loop for {seconds} s of game time");
            for (float t = 0f; t < seconds; t += step)
            {
                while (Typed.TryDequeue(out var line))
                    if (line.Trim().Length > 0) { Console.WriteLine($"[host] > {line}"); RuntimeConsole.ExecuteCommand(line); }
                PlayerLoop.Step(step);
            }
            Console.WriteLine($"[host] stopped after {Time.time:0.0} s, frame {Time.frameCount}");
            return 0;
        }

        // Builds the persistent objects and loads the gameplay scene, the way the game's first frame would see them.
        public static void Start()
        {
            SceneManager.RegisterScene("Heroes", () => Build(HeroesScene));
            foreach (var go in Build(PersistentObjects)) UnityEngine.Object.DontDestroyOnLoad(go);
            SceneManager.LoadScene("Heroes");
        }

        static GameObject[] Build(string[][] objects) => objects.Select(o => Build(o[0], o.Skip(1).ToArray())).ToArray();

        static GameObject Build(string name, string[] scripts)
        {
            var go = new GameObject(name);
            foreach (var script in scripts)
            {
                var type = Game.GetTypes().FirstOrDefault(t => t.Name == script && typeof(Component).IsAssignableFrom(t));
                if (type == null) Console.WriteLine($"[host] {name}: script {script} is not in the build yet");
                else go.AddComponent(type);
            }
            return go;
        }
    }
}
