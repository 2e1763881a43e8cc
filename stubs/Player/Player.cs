// Host example standing in for Unity's player: creates the UI scenes' objects, signs in once, runs the frame loop and takes screen commands from standard input.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
    const float FrameSeconds = 1f / 30f;

    static readonly Queue<string> Lines = new Queue<string>();
    static bool InputEnded;

    static bool hooked;

    // Unity's part at start: the UI scenes get their objects, then the sign-in stand-in (once).
    public static void Start(string dataVersion)
    {
        if (!hooked)
        {
            hooked = true;
            // Unity's scene loading: the UI scenes the code loads by name get their root objects from Scenes/<name>.xml.
            string scenes = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scenes");
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                string file = Path.Combine(scenes, scene.name + ".xml");
                if (File.Exists(file))
                {
                    EngineHost.LoadView(file);
                }
            };
        }

        // The sign-in, once: the default account, its two databases, then Login checks the data files.
        Console.WriteLine("data: " + Application.persistentDataPath);
        DataHelper.CreateAllSceneDataBase();
        UserDataHelper.CreatUserSceneDataBase();
        SceneManager.LoadScene("Login");
        EngineHost.Step(FrameSeconds);
        FileDownloaded.Init.TestingFiles(dataVersion);
    }

    public static int Main(string[] args)
    {
        Console.OutputEncoding = new UTF8Encoding(false);
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: mono Player.exe <dataVersion>");
            return 2;
        }
        string dataVersion = args[0];

        Start(dataVersion);

        Thread reader = new Thread(ReadInput);
        reader.IsBackground = true;
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double last = clock.Elapsed.TotalSeconds;
        double waitUntil = 0;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            EngineHost.Step((float)(now - last));
            last = now;

            if (now >= waitUntil)
            {
                string line = null;
                bool ended;
                lock (Lines)
                {
                    if (Lines.Count > 0)
                    {
                        line = Lines.Dequeue();
                    }
                    ended = InputEnded && Lines.Count == 0 && line == null;
                }
                if (ended)
                {
                    return Quit();
                }
                if (line != null)
                {
                    Console.WriteLine("> " + line);
                    try
                    {
                        double seconds;
                        if (!Run(line.Trim(), out seconds))
                        {
                            return Quit();
                        }
                        waitUntil = clock.Elapsed.TotalSeconds + seconds;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.ToString());
                    }
                }
            }

            double rest = FrameSeconds - (clock.Elapsed.TotalSeconds - now);
            if (rest > 0)
            {
                Thread.Sleep((int)(rest * 1000));
            }
        }
    }

    // Unity's quit: every scene object gets OnDestroy (FileDownloaded aborts its download thread), then the process ends.
    static int Quit()
    {
        EngineHost.Reset();
        return 0;
    }

    static void ReadInput()
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            lock (Lines)
            {
                Lines.Enqueue(line);
            }
        }
        lock (Lines)
        {
            InputEnded = true;
        }
    }

    // One screen command; false on quit. seconds = how long to keep running frames before the next command.
    static bool Run(string line, out double seconds)
    {
        seconds = 0;
        if (line.Length == 0)
        {
            return true;
        }
        string[] parts = line.Split(new[] { ' ' }, 2);
        string rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        switch (parts[0])
        {
            case "quit":
                return false;
            case "wait":
                seconds = double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture);
                return true;
            case "click":
                Click(rest);
                return true;
            case "type":
                string[] pathAndText = rest.Split(new[] { ' ' }, 2);
                TypeText(pathAndText[0], pathAndText.Length > 1 ? pathAndText[1] : string.Empty);
                return true;
            case "show":
                Show(rest);
                return true;
            default:
                Console.WriteLine("commands: click <path> | type <path> <text> | wait <seconds> | show [path] | quit");
                return true;
        }
    }

    public static GameObject Find(string path)
    {
        GameObject go = EngineHost.Find(path);
        if (go == null)
        {
            Console.WriteLine("no object " + path);
        }
        else if (!go.activeInHierarchy)
        {
            Console.WriteLine(path + " is not shown");
            go = null;
        }
        return go;
    }

    /// <summary>
    /// Unlike Unity, which delivers a click through the EventSystem as pointer down, up and click
    /// events, this only invokes onClick or flips isOn, so IPointerDownHandler and
    /// IPointerUpHandler components such as ToggleValueChange never see the press.
    /// </summary>
    public static void Click(string path)
    {
        GameObject go = Find(path);
        if (go == null)
        {
            return;
        }
        Button button = go.GetComponent<Button>();
        Toggle toggle = go.GetComponent<Toggle>();
        Selectable selectable = button != null ? (Selectable)button : toggle;
        if (selectable == null)
        {
            Console.WriteLine(path + " is neither a Button nor a Toggle");
        }
        else if (!selectable.interactable)
        {
            Console.WriteLine(path + " is not interactable");
        }
        else if (button != null)
        {
            button.onClick.Invoke();
        }
        else
        {
            toggle.isOn = !toggle.isOn;
        }
    }

    public static void TypeText(string path, string text)
    {
        GameObject go = Find(path);
        if (go == null)
        {
            return;
        }
        InputField input = go.GetComponent<InputField>();
        if (input == null)
        {
            Console.WriteLine(path + " is not an InputField");
            return;
        }
        if (!input.interactable)
        {
            Console.WriteLine(path + " is not interactable");
            return;
        }
        input.text = text;
        // In Unity onEndEdit fires when the user leaves the field after typing; here it fires
        // immediately after the whole text is assigned at once.
        input.onEndEdit.Invoke(input.text);
    }

    // The screen: every active Text, InputField and Toggle under the path (or under every root), one line each.
    static void Show(string path)
    {
        if (path.Length > 0)
        {
            GameObject go = Find(path);
            if (go != null)
            {
                Print(go.transform, path);
            }
            return;
        }
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            if (root.activeSelf)
            {
                Print(root.transform, root.name);
            }
        }
    }

    static void Print(Transform t, string path)
    {
        Text text = t.GetComponent<Text>();
        if (text != null)
        {
            Console.WriteLine(path + " = \"" + Escape(text.text) + "\"");
        }
        InputField input = t.GetComponent<InputField>();
        if (input != null)
        {
            Console.WriteLine(path + " [input] = \"" + Escape(input.text) + "\"");
        }
        Toggle toggle = t.GetComponent<Toggle>();
        if (toggle != null)
        {
            Console.WriteLine(path + " [toggle] " + (toggle.isOn ? "on" : "off"));
        }
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                Print(child, path + "/" + child.name);
            }
        }
    }

    static string Escape(string s)
    {
        return s == null ? string.Empty : s.Replace("\n", "\\n");
    }
}
