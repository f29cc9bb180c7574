using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using Xunit;

/// <summary>
/// The program as a user runs it: the host started in its own process, fed commands on standard
/// input, read back through `screen`. Disposing quits it and fails on any exception it reported.
/// </summary>
public sealed class Session : IDisposable
{
    public sealed class Item
    {
        public string Kind, Text;
        public float X, Y, W, H;
        public float CX => X + W / 2;
        public float CY => Y + H / 2;
    }

    readonly Process process;
    readonly StringBuilder errors = new StringBuilder();

    public Session(int width = 640, int height = 960)
    {
        var start = new ProcessStartInfo("dotnet", "exec \"" + typeof(Host).Assembly.Location + "\" " + width + " " + height)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8,
        };
        process = Process.Start(start);
        process.ErrorDataReceived += (s, e) => { lock (errors) errors.AppendLine(e.Data); };
        process.BeginErrorReadLine();
    }

    public Session Do(string command)
    {
        process.StandardInput.WriteLine(command);
        return this;
    }

    public List<Item> Screen()
    {
        Do("screen");
        return Read(process.StandardOutput);
    }

    /// <summary>The items of one `screen` answer, read from the host's output.</summary>
    public static List<Item> Read(System.IO.TextReader output)
    {
        string head = output.ReadLine();
        int n = int.Parse(head.Split(", ")[1].Split(' ')[0]);
        var items = new List<Item>();
        for (int i = 0; i < n; i++)
        {
            string line = output.ReadLine();
            int at = line.LastIndexOf(" at ");
            string[] pos = line.Substring(at + 4).Replace(" size ", ",").Replace('x', ',').Split(',');
            string kind = line.Split(' ')[0];
            string text = kind == "text" || kind == "field" ? line.Substring(kind.Length + 2, at - kind.Length - 3) : line.Substring(kind.Length, at - kind.Length).Trim();
            float[] v = pos.Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
            items.Add(new Item { Kind = kind, Text = text, X = v[0], Y = v[1], W = v[2], H = v[3] });
        }
        return items;
    }

    /// <summary>The last drawn text that holds s (the topmost), or null.</summary>
    public Item Find(string s)
    {
        return Screen().LastOrDefault(i => i.Kind == "text" && i.Text.Contains(s));
    }

    /// <summary>Lets half seconds pass, up to seconds, until a text holding s is drawn; that text, or null.</summary>
    public Item Await(string s, float seconds)
    {
        for (float t = 0; t < seconds && Find(s) == null; t += 0.5f)
            Do("wait 0.5");
        return Find(s);
    }

    /// <summary>
    /// A swipe up from the pin on the bottom edge at x until a text holding expect is drawn; an
    /// enemy that meets the line sends the pin back, so the swipe is tried again.
    /// </summary>
    public void SwipeUp(float x, string expect)
    {
        for (int i = 0; i < 4; i++)
        {
            Do("drag " + x + " 700 " + x + " 500");
            if (Await(expect, 9) != null)
                return;
        }
        Assert.Fail("no \"" + expect + "\" after the cut");
    }

    /// <summary>
    /// From the main menu, wins stage 1 and goes back to the main menu; gives the stars the win
    /// screen lit (one to three by the time left). A swipe up from x 288 on the bottom edge hides
    /// 10 of the 32 columns, past the stage's 30%.
    /// </summary>
    public static int WinStage1(Session s)
    {
        // After a win the stage picker shows the next stage; a drag to the right goes back one.
        s.Tap("开始冒险").Tap("进入关卡").Do("drag 200 240 500 240").Do("wait 1");
        s.Tap("进入关卡").Tap("出战", 6).Do("tap 288 890").Do("wait 2");
        s.SwipeUp(288, "挑战成功");
        s.Await("确定", 10);
        int stars = s.Screen().Count(i => i.Text == "tex/star_lit");
        s.Tap("确定").Tap("返回").Tap("返回");
        return stars;
    }

    /// <summary>Taps the middle of the text holding s, then lets the frames after it run.</summary>
    public Session Tap(string s, float wait = 1)
    {
        Item item = Find(s);
        Assert.True(item != null, "no \"" + s + "\" on the screen");
        return TapAt(item, wait);
    }

    /// <summary>Taps the middle of item, then lets the frames after it run.</summary>
    public Session TapAt(Item item, float wait = 1)
    {
        return Do(TapCommand(item)).Do("wait " + wait.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>The host command that taps the middle of item.</summary>
    public static string TapCommand(Item item)
    {
        return string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", item.CX, item.CY);
    }

    public void Dispose()
    {
        Do("quit");
        process.WaitForExit();
        lock (errors)
            Assert.True(errors.ToString().Trim().Length == 0, errors.ToString());
    }
}
