// The start: does the Unity player's part for the scripts in src/. It sets the player's folders and
// product name, reads the build's scene list (scenes/*.txt beside it, in name order), calls the
// start-up methods, loads the first scene and runs frames at 60 per second until Application.Quit,
// applying one line of standard input before each frame (see the README for the commands).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Tobii.StreamEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public static class Program
{
    const float FrameTime = 1f / 60f;

    // The image analysis service's stand-in on this machine, started when a scene needs it.
    static readonly VisionServiceStandIn vision = new VisionServiceStandIn();

    public static int Main(string[] args)
    {
        int homeArg = Array.IndexOf(args, "--home");
        Setup(homeArg >= 0 && homeArg + 1 < args.Length ? args[homeArg + 1] : AppContext.BaseDirectory, args);
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        double next = 0;
        float waitLeft = 0f;
        while (!EngineLoop.HasQuit)
        {
            if (waitLeft <= 0f && lines.TryTake(out string line))
            {
                if (line.Trim() == "quit") Application.Quit();
                else waitLeft = Apply(line);
            }
            EngineLoop.RunFrame(FrameTime);
            waitLeft -= FrameTime;
            next += FrameTime;
            double ahead = next - clock.Elapsed.TotalSeconds;
            if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }
        return 0;
    }

    /// <summary>
    /// Sets the folders (StreamingAssets in the home folder, PersistentData beside it as HOME.PersistentData;
    /// Resources and the scene list beside the player), the product name and scene list, and loads the first scene.
    /// </summary>
    public static void Setup(string home, string[] args)
    {
        string player = AppContext.BaseDirectory;
        Application.streamingAssetsPath = Path.Combine(home, "StreamingAssets");
        Application.persistentDataPath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(home)) + ".PersistentData";
        Application.dataPath = home;
        Resources.path = Path.Combine(player, "Resources");
        int product = Array.IndexOf(args, "--product");
        if (product >= 0 && product + 1 < args.Length) Application.productName = args[product + 1];
        Directory.CreateDirectory(Application.streamingAssetsPath);
        Directory.CreateDirectory(Application.persistentDataPath);
        Directory.SetCurrentDirectory(home);
        SceneManager.LoadBuildList(string.Concat(Directory.GetFiles(Path.Combine(player, "scenes"), "*.txt").OrderBy(f => f, StringComparer.Ordinal).Select(f => File.ReadAllText(f) + "\n")));
        SceneManager.sceneLoaded += (scene, mode) => Debug.Log("player: scene loaded: " + scene.name);
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            // ImageAnalyser's endpoint keeps its path and query; its host becomes the local stand-in.
            foreach (ImageAnalyser analyser in Object.FindObjectsOfType<ImageAnalyser>(true))
                analyser.cognitiveServicesEndpoint = new Uri(new Uri(vision.Start()), new Uri(analyser.cognitiveServicesEndpoint).PathAndQuery).ToString();
        };
        RunStartupMethods();
        SceneManager.LoadNow(SceneUtility.GetScenePathByBuildIndex(0));
    }

    static void RunStartupMethods()
    {
        foreach (Type type in typeof(Singleton<>).Assembly.GetTypes())
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null) m.Invoke(null, null);
    }

    /// <summary>Applies one input line; returns the seconds to run before the next line.</summary>
    public static float Apply(string line)
    {
        string[] w = System.Text.RegularExpressions.Regex.Matches(line, "\"([^\"]*)\"|(\\S+)")
            .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
        if (w.Length == 0 || w[0].StartsWith("#")) return 0f;
        try
        {
            switch (w[0])
            {
                case "key":
                    Input.Press(w[1].Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray());
                    break;
                case "gaze":
                    SimulatedVisitor.GazeX = Number(w[1]);
                    SimulatedVisitor.GazeY = Number(w[2]);
                    break;
                case "head":
                    SimulatedVisitor.HeadX = Number(w[1]);
                    SimulatedVisitor.HeadY = Number(w[2]);
                    SimulatedVisitor.HeadZ = Number(w[3]);
                    break;
                case "away":
                case "present":
                    SimulatedVisitor.Present = w[0] == "present";
                    break;
                case "mouse":
                    Input.SetMousePosition(new Vector3(Number(w[1]), Number(w[2]), 0f));
                    break;
                case "click":
                    Input.Click(0);
                    break;
                case "scroll":
                    Input.Scroll(Number(w[1]));
                    break;
                case "send":
                    Send(w[1], w[2], string.Join(" ", w.Skip(3)));
                    break;
                case "say":
                    Microsoft.CognitiveServices.Speech.SpeechInput.Say(string.Join(" ", w.Skip(1)));
                    break;
                case "pick":
                    SimpleFileBrowser.FileBrowser.Answer(w[1] == "cancel" ? null : string.Join(" ", w.Skip(1)));
                    break;
                case "wait":
                    return Number(w[1]);
                default:
                    Debug.Log("player: unknown command: " + line);
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            Debug.Log("player: cannot apply '" + line + "': " + e.Message);
        }
        return 0f;
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Calls a public method on the component named by type or object name, as a UI event would.</summary>
    public static void Send(string target, string method, string value)
    {
        MonoBehaviour component = Object.FindObjectsOfType<MonoBehaviour>(true)
            .Where(c => c.GetType().Name == target || c.gameObject.name == target)
            .FirstOrDefault(c => c.GetType().GetMethods().Any(m => m.Name == method));
        MethodInfo mi = component?.GetType().GetMethods().FirstOrDefault(m => m.Name == method && m.GetParameters().Length <= 1);
        if (mi == null)
        {
            Debug.Log("player: no " + target + "." + method);
            return;
        }
        ParameterInfo[] ps = mi.GetParameters();
        object[] args = ps.Length == 0 ? new object[0] : new[] { Convert(value, ps[0].ParameterType) };
        try
        {
            mi.Invoke(component, args);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
    }

    static object Convert(string value, Type type)
    {
        if (type == typeof(string)) return value;
        if (type == typeof(bool)) return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        if (type.IsEnum) return Enum.Parse(type, value, true);
        if (type == typeof(Vector2)) { string[] v = value.Trim('(', ')').Split(','); return new Vector2(Number(v[0]), Number(v[1])); }
        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }
}
