// The start: does for the game's one scene what the Unity engine does. It makes the main camera
// with the `main` component, calls Start, then runs frames of 1/60 s (input, Update, OnGUI) as
// the commands read from standard input ask, and prints what the last frame drew.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Host
{
    const float FrameTime = 1f / 60f;
    static main game;
    static bool pressed;
    static Vector2 pointer;

    static void Main(string[] args)
    {
        int width = args.Length > 1 ? int.Parse(args[0]) : 640;
        int height = args.Length > 1 ? int.Parse(args[1]) : 960;
        Start(width, height);
        string line;
        while ((line = Console.ReadLine()) != null && Execute(line, Console.Out))
        {
        }
    }

    /// <summary>
    /// The scene: engine paths and screen size, the camera object holding a Camera and `main`
    /// with what the inspector gives it, then Start and one first frame.
    /// </summary>
    public static void Start(int width, int height)
    {
        string root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "src", "resources")))
            root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
        Application.dataPath = Path.Combine(root, "src");
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-host-" + Environment.ProcessId);
        Directory.CreateDirectory(Application.persistentDataPath);
        Screen.width = width;
        Screen.height = height;

        GameObject camera = new GameObject();
        camera.AddComponent<Camera>();
        game = camera.AddComponent<main>();
        game.mComShader = new Shader();
        game.mSeShader = new Shader();
        game.mSkin = new GUISkin();
        Call("Start");
        Frame();
    }

    /// <summary>
    /// Runs one command; false for quit. Taps and drags take screen pixels from the top left.
    /// </summary>
    public static bool Execute(string line, TextWriter output)
    {
        string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0)
            return true;
        switch (a[0])
        {
            case "tap":
                Press(Num(a[1]), Num(a[2]));
                Release();
                break;
            case "press":
                Press(Num(a[1]), Num(a[2]));
                break;
            case "move":
                pointer = new Vector2(Num(a[1]), Num(a[2]));
                Frame();
                break;
            case "release":
                Release();
                break;
            case "size":
                Screen.width = (int)Num(a[1]);
                Screen.height = (int)Num(a[2]);
                Frame();
                break;
            case "hold":
                Press(Num(a[1]), Num(a[2]));
                Frames(Num(a[3]));
                Release();
                break;
            case "drag":
                Press(Num(a[1]), Num(a[2]));
                for (int i = 1; i <= 6; i++)
                {
                    pointer = new Vector2(Num(a[1]) + (Num(a[3]) - Num(a[1])) * i / 6, Num(a[2]) + (Num(a[4]) - Num(a[2])) * i / 6);
                    Frame();
                }
                Release();
                break;
            case "wait":
                Frames(Num(a[1]));
                break;
            case "screen":
                Print(output);
                break;
            case "quit":
                return false;
            default:
                output.WriteLine("unknown command: " + a[0]);
                break;
        }
        output.Flush();
        return true;
    }

    static float Num(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static void Press(float x, float y)
    {
        pointer = new Vector2(x, y);
        pressed = true;
        Frame();
    }

    static void Release()
    {
        pressed = false;
        Frame();
    }

    static void Frames(float seconds)
    {
        for (int i = 0; i < (int)Math.Round(seconds / FrameTime); i++)
            Frame();
    }

    static void Frame()
    {
        Time.deltaTime = FrameTime;
        Time.smoothDeltaTime = FrameTime;
        Input.SetPointer(pressed, new Vector3(pointer.x, Screen.height - pointer.y, 0));
        Call("Update");
        GUI.BeginFrame();
        Call("OnGUI");
    }

    // As the engine does, a script's exception is reported and the next frame runs.
    static void Call(string method)
    {
        try
        {
            typeof(main).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(game, null);
        }
        catch (TargetInvocationException e)
        {
            Console.Error.WriteLine("exception in " + method + ": " + e.InnerException);
        }
    }

    /// <summary>
    /// What the last frame drew on the screen, one a line: texts, buttons and images with their
    /// screen rects.
    /// </summary>
    static void Print(TextWriter output)
    {
        // A text drawn again within two pixels is its outline: only the last pass is printed.
        List<GUI.Drawn> shown = GUI.drawn.Where((d, i) => d.visible && !(d.kind == "text" && i + 1 < GUI.drawn.Count &&
            GUI.drawn[i + 1].kind == "text" && GUI.drawn[i + 1].text == d.text &&
            Mathf.Abs(GUI.drawn[i + 1].rect.x - d.rect.x) <= 2 && Mathf.Abs(GUI.drawn[i + 1].rect.y - d.rect.y) <= 2)).ToList();
        List<(string tex, Rect r)> sprites = Sprites();
        output.WriteLine("screen " + Screen.width + "x" + Screen.height + ", " + (sprites.Count + shown.Count) + " drawn:");
        foreach ((string tex, Rect r) in sprites)
            output.WriteLine("sprite " + tex + At(r));
        foreach (GUI.Drawn d in shown)
        {
            string at = At(d.rect);
            if (d.kind == "texture")
                output.WriteLine("image " + d.texture + at);
            else if (d.kind == "button")
                output.WriteLine("button" + at);
            else
                output.WriteLine(d.kind + " \"" + d.text.Replace("\n", "\\n") + "\"" + at);
        }
    }

    static string At(Rect r)
    {
        return string.Format(CultureInfo.InvariantCulture, " at {0:0},{1:0} size {2:0}x{3:0}", r.x, r.y, r.width, r.height);
    }

    /// <summary>
    /// What the camera shows of the world, far first: each enabled renderer with a texture, its
    /// mesh's rect on the screen (origin top left). Same-texture rects that touch in a row are one.
    /// </summary>
    static List<(string tex, Rect r)> Sprites()
    {
        var found = new List<(string tex, Rect r, float z)>();
        foreach (Renderer renderer in Renderer.live)
        {
            Mesh mesh = renderer.GetComponent<MeshFilter>()?.sharedMesh;
            Texture tex = renderer.sharedMaterial?.mainTexture;
            if (!renderer.enabled || !tex || !mesh)
                continue;
            Vector3[] v = mesh.vertices.Select(p => Camera.main.WorldToScreenPoint(renderer.transform.TransformPoint(p))).ToArray();
            if (v.Length == 0)
                continue;
            float x = v.Min(p => p.x), y = Screen.height - v.Max(p => p.y);
            Rect r = new Rect(x, y, v.Max(p => p.x) - x, Screen.height - v.Min(p => p.y) - y);
            if (x + r.width > 0 && y + r.height > 0 && x < Screen.width && y < Screen.height)
                found.Add((tex.name == "" ? "unnamed" : tex.name, r, renderer.transform.position.z));
        }
        var sprites = new List<(string tex, Rect r)>();
        foreach (var s in found.OrderByDescending(s => s.z).ThenBy(s => s.r.y).ThenBy(s => s.r.x))
        {
            int last = sprites.Count - 1;
            Rect l = last >= 0 ? sprites[last].r : default;
            if (last >= 0 && sprites[last].tex == s.tex && Mathf.Abs(l.y - s.r.y) < 0.5f && Mathf.Abs(l.height - s.r.height) < 0.5f &&
                Mathf.Abs(l.x + l.width - s.r.x) < 0.5f)
                sprites[last] = (s.tex, new Rect(l.x, l.y, s.r.x + s.r.width - l.x, l.height));
            else
                sprites.Add((s.tex, s.r));
        }
        return sprites;
    }
}
