// The host's part: starts the client scripts in the engine stand-in as the game's first scene
// would, and runs the frame loop until the program quits or a limit is reached.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Program
{
    const string USAGE = "usage: Start [--input FILE] [--frames N] [--seconds T] [--data DIR] [--persistent DIR]";

    /// <summary>
    /// The first scene: its objects by name with the components that nothing in the code creates.
    /// Components are found by name in the game's assembly; one not in the build yet is skipped.
    /// </summary>
    static readonly string[][] SCENE =
    {
        new[] { "ThreadDispatcher", "ThreadDispatcher" },
        new[] { "GameClient", "Core.GameClient" },
        new[] { "EventManager", "EventManager" },
        new[] { "MetricsManager", "MetricsManager" },
        new[] { "OffersManager", "OffersManager" },
        new[] { "DialogManager", "DialogManager" },
        new[] { "TextManager", "TextManager" },
        new[] { "UICamera", "UnityEngine.Camera", "UICamera" },
        new[] { "MultiviewManager", "MultiviewManager" },
        new[] { "SpeechManager", "SpeechManager" },
        new[] { "GameManager", "GameManager" },
    };

    public static int Main(string[] _Args)
    {
        string input = null;
        int frames = 0;
        double seconds = 0;
        try
        {
            for (int i = 0; i < _Args.Length; ++i)
            {
                switch (_Args[i])
                {
                    case "--input": input = _Args[++i]; break;
                    case "--frames": frames = int.Parse(_Args[++i], CultureInfo.InvariantCulture); break;
                    case "--seconds": seconds = double.Parse(_Args[++i], CultureInfo.InvariantCulture); break;
                    case "--data": Engine.ResourcesRoot = Path.GetFullPath(_Args[++i]); break;
                    case "--persistent": Engine.PersistentDataPath = Path.GetFullPath(_Args[++i]); break;
                    default: throw new ArgumentException("unknown option " + _Args[i]);
                }
            }
            if (input != null) Engine.SetInputScript(File.ReadAllLines(input));
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.Message);
            Console.Error.WriteLine(USAGE);
            return 2;
        }

        LoadScene();

        // The clock follows the wall clock, so the network's timeouts and the game's timers agree.
        Engine.Paced = true;
        Stopwatch clock = Stopwatch.StartNew();
        for (int frame = 0; !Engine.HasQuit; ++frame)
        {
            if (frames > 0 && frame >= frames) break;
            if (seconds > 0 && clock.Elapsed.TotalSeconds >= seconds) break;
            if (input != null && Engine.InputDone) break;
            Engine.Step();
        }
        if (!Engine.HasQuit) Application.Quit();
        Engine.Step();
        return 0;
    }

    /// <summary>
    /// Creates every object inactive first and then activates them, so that, as in a loaded
    /// scene, all of them exist before the first Awake runs.
    /// </summary>
    static void LoadScene()
    {
        Assembly game = typeof(Print).Assembly;
        List<GameObject> objects = new List<GameObject>();
        foreach (string[] entry in SCENE)
        {
            GameObject go = new GameObject(entry[0]);
            go.SetActive(false);
            for (int i = 1; i < entry.Length; ++i)
            {
                Type type = game.GetType(entry[i]) ?? typeof(GameObject).Assembly.GetType(entry[i]);
                if (type == null)
                    Console.Error.WriteLine("[Start] " + entry[i] + " is not in the build; the scene goes without it");
                else
                    go.AddComponent(type);
            }
            objects.Add(go);
        }
        // The scene's one serialized reference: the text manager's line-break rules file.
        TextManager text = objects.Find(_Object => _Object.name == "TextManager").GetComponent<TextManager>();
        if (text != null)
            text.LineBreakRules = new[] { Resources.Load<TextAsset>("LineBreakRules") };
        // The UI camera as the scene sets it: it stands at z 10000 (UICamera.Init), so its far plane
        // lies beyond the UI at z 0 and up, and the groups UILayout hides by the far distance fall past it.
        Camera camera = objects.Find(_Object => _Object.name == "UICamera").GetComponent<Camera>();
        if (camera != null)
            camera.farClipPlane = 20000f;
        foreach (GameObject go in objects)
            go.SetActive(true);
    }
}
