// The start: builds the game scene, then runs frames and reads typed commands from standard input,
// one a line (see README).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Each wait advances the engine in steps of this length, one sixtieth of a second.
    /// </summary>
    public const float FrameTime = 1f / 60f;

    public static void Main(string[] args)
    {
        // The word after --data names the save folder, taken as a full path. If the flag is absent
        // or is the last argument, the folder GameData under local application data is used
        // instead.
        int dataIndex = Array.IndexOf(args, "--data");
        string dataDir = dataIndex >= 0 && dataIndex + 1 < args.Length
            ? args[dataIndex + 1]
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GameData");
        SceneBuilder.Build(Path.GetFullPath(dataDir), args.Contains("--dev"));
        // One frame runs before the first command is read: Wait(1/60) rounds to a single tick.
        Wait(FrameTime);

        string line;
        // Reading stops at the end of input or at a line that trims to "quit", and both cases
        // reach EngineLoop.Quit.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            try
            {
                Run(line.Trim());
            }
            catch (Exception e)
            {
                // MethodInfo.Invoke wraps a handler's exception in an outer one, so the inner
                // message is printed. A failing command only prints, and the loop reads on.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
        EngineLoop.Quit();
    }

    public static void Run(string line)
    {
        // Runs of spaces count as one break, so a line of spaces gives no words and does nothing.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        switch (words[0])
        {
            case "wait":
                Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "mouse":
                Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0f);
                break;
            case "alert":
                TechMgr.NativeHelper.AnswerAlert(int.Parse(words[1]));
                break;
            case "show":
                Console.Write(Show());
                break;
            default:
                // Anything else is read as "Class.Method" with at most one argument, and later
                // words are dropped.
                Call(words[0], words.Length > 1 ? words[1] : null);
                break;
        }
    }

    public static void Wait(float seconds)
    {
        // The tick count is seconds over FrameTime, rounded and at least 1. For example, "wait
        // 0.5" gives 30 ticks and "wait 0" gives 1.
        for (int i = 0; i < Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime)); i++)
        {
            EngineLoop.Tick(FrameTime);
        }
    }

    /// <summary>
    /// Every active text on the screen, by object name.
    /// </summary>
    public static string Show()
    {
        // Empty texts are skipped, and line breaks inside a text print as " / ", so each text
        // takes one output line.
        return string.Concat(Object.FindObjectsOfType<Text>()
            .Where(text => !string.IsNullOrEmpty(text.text))
            .Select(text => text.gameObject.name + ": " + text.text.Replace("\n", " / ") + "\n"));
    }

    /// <summary>
    /// Calls a public handler on the live component of that class, as a button wired in the scene
    /// would.
    /// </summary>
    public static void Call(string command, string arg)
    {
        string[] parts = command.Split('.');
        Type type = typeof(GameScene).Assembly.GetType(parts[0]) ?? throw new ArgumentException("no class " + parts[0]);
        // A button can also call a handler on a hidden object (the mission panel's, say).
        Object target = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(b => b.GetType() == type)
            ?? GameScene.instance.transform.root.GetComponentsInChildren<MonoBehaviour>(true).FirstOrDefault(b => b.GetType() == type)
            ?? throw new ArgumentException("no live " + parts[0]);
        MethodInfo method = type.GetMethod(parts[1], BindingFlags.Public | BindingFlags.Instance) ?? throw new ArgumentException("no handler " + command);
        // Every parameter receives the same single argument, converted to its type with the
        // invariant culture. For example, "3" becomes 3 for an int parameter, and a handler with
        // no parameters ignores the argument.
        object[] args = method.GetParameters()
            .Select(p => Convert.ChangeType(arg, p.ParameterType, CultureInfo.InvariantCulture))
            .ToArray();
        method.Invoke(target, args);
    }
}
