// Stand-in for the Unity player: the start. Sets the Resources folder, the screen (640x960) and the data folder,
// starts the game server stand-in when GAME_SERVER_URL is unset, loads the "Boot" scene and runs frames in real time
// (30 a second) while it reads commands, one a line, from the script file given as argument or from standard input:
//   wait S | tap X Y | tap TEXT | hold S | swipe down|up [X Y] | key NAME [S] | pause | resume | screen | quit   (EOF = quit)
// An open native alert is modal: `screen` lists it (alert: title, message, buttons) and `tap TEXT` presses its button.
// Data folder: env PLAYER_DATA, else ./PlayerData.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

public static class Program
{
    static bool _paused;

    public static int Main(string[] args)
    {
        string root = FindRoot();
        string data = Environment.GetEnvironmentVariable("PLAYER_DATA") ?? Path.Combine(Directory.GetCurrentDirectory(), "PlayerData");
        Process server = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")) ? StartServer(root) : null;
        AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop(server);
        Host.LogToConsole = Environment.GetEnvironmentVariable("PLAYER_QUIET") == null;
        Host.Init(Path.Combine(root, "001_ChartboostSDK", "Resources"), data, 640, 960);
        Frame(() => Host.LoadScene("Boot"));

        BlockingCollection<string> lines = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            for (string line; (line = input.ReadLine()) != null;)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();

        while (!Host.QuitRequested)
        {
            string line;
            if (lines.TryTake(out line, 0))
            {
                if (!Run(line.Trim()))
                {
                    break;
                }
            }
            else if (lines.IsCompleted)
            {
                break;
            }
            else
            {
                RunFor(Host.FrameTime);
            }
        }
        Frame(Host.Quit);
        Stop(server);
        return 0;
    }

    public static void Stop(Process server)
    {
        if (server != null && !server.HasExited)
        {
            server.Kill(true);
        }
    }

    public static string FindRoot()
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                if (Directory.Exists(Path.Combine(d.FullName, "001_ChartboostSDK")))
                {
                    return d.FullName;
                }
            }
        }
        return Directory.GetCurrentDirectory();
    }

    public static Process StartServer(string root, params string[] extra)
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        string dll = Path.Combine(root, "stubs", "GameServer", "bin", "Debug", "net10.0", "GameServer.dll");
        ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
        if (File.Exists(dll))
        {
            info.ArgumentList.Add(dll);
        }
        else
        {
            foreach (string a in new[] { "run", "--project", Path.Combine(root, "stubs", "GameServer"), "--" })
            {
                info.ArgumentList.Add(a);
            }
        }
        info.ArgumentList.Add("--port");
        info.ArgumentList.Add(port.ToString(CultureInfo.InvariantCulture));
        foreach (string a in extra)
        {
            info.ArgumentList.Add(a);
        }
        try
        {
            Process p = Process.Start(info);
            string url = "http://127.0.0.1:" + port;
            Stopwatch clock = Stopwatch.StartNew();
            for (string line; clock.Elapsed.TotalSeconds < 120 && (line = p.StandardOutput.ReadLine()) != null;)
            {
                if (line.StartsWith("listening"))
                {
                    Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
                    new Thread(() => p.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
                    return p;
                }
            }
            Console.Error.WriteLine("Player: the game server stand-in did not start");
            return p;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("Player: cannot start the game server stand-in: " + e.Message);
            return null;
        }
    }

    static void Frame(Action act)
    {
        try
        {
            act();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
    }

    static void RunFor(float seconds)
    {
        if (_paused)
        {
            Thread.Sleep((int)(seconds * 1000f));
            return;
        }
        Stopwatch clock = Stopwatch.StartNew();
        for (float t = 0f; t < seconds - 1E-4f && !Host.QuitRequested; t += Host.FrameTime)
        {
            // Each step is handed the fixed Host.FrameTime, and when a frame runs slow the loop
            // catches up by skipping the sleep. A Unity player does otherwise: Time.deltaTime
            // follows the real length of each frame, up to Time.maximumDeltaTime. So game time
            // here is always a whole number of equal steps.
            Frame(() => Host.Step(Host.FrameTime));
            int ahead = (int)((t + Host.FrameTime) * 1000f - clock.ElapsedMilliseconds);
            if (ahead > 0)
            {
                Thread.Sleep(ahead);
            }
        }
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static void Tap(float x, float y)
    {
        Host.TouchDown(x, y);
        RunFor(0.1f);
        Host.TouchUp(x, y);
        RunFor(Host.FrameTime);
    }

    public static bool Run(string line)
    {
        string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#"))
        {
            return true;
        }
        float x, y;
        switch (w[0])
        {
            case "quit":
                return false;
            case "wait":
                RunFor(w.Length > 1 ? F(w[1]) : 1f);
                break;
            case "tap":
                string rest = line.Substring(3).Trim();
                if (w.Length == 3 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                {
                    Tap(x, y);
                }
                else if (NativeAlert.Current != null)
                {
                    string button = Array.Find(NativeAlert.Current.Buttons, b => string.Equals(b, rest, StringComparison.OrdinalIgnoreCase));
                    if (button == null)
                    {
                        Console.Error.WriteLine("tap: not on the alert: " + rest);
                        break;
                    }
                    Frame(() => NativeAlert.Press(button));
                    RunFor(Host.FrameTime);
                }
                else if (Find(rest, out x, out y))
                {
                    Tap(x, y);
                }
                else
                {
                    Console.Error.WriteLine("tap: not on screen: " + rest);
                }
                break;
            case "hold":
                Host.TouchDown(Screen.width / 2f, Screen.height / 2f);
                RunFor(w.Length > 1 ? F(w[1]) : 1f);
                Host.TouchUp(Screen.width / 2f, Screen.height / 2f);
                RunFor(Host.FrameTime);
                break;
            case "swipe":
                bool up = w.Length > 1 && w[1] == "up";
                float x0 = w.Length > 3 ? F(w[2]) : Screen.width / 2f, from = w.Length > 3 ? F(w[3]) : Screen.height * (up ? 0.25f : 0.75f), to = from + Screen.height * (up ? 0.5f : -0.5f);
                Host.TouchDown(x0, from);
                RunFor(Host.FrameTime);
                for (int i = 1; i <= 8; i++)
                {
                    // A swipe is played as a touch down, eight evenly spaced moves one frame apart
                    // and a touch up, ten frames in all. On a device, the number and spacing of
                    // the moves follow the touch screen's own sampling.
                    Host.TouchMove(x0, from + (to - from) * i / 8f);
                    RunFor(Host.FrameTime);
                }
                Host.TouchUp(x0, to);
                RunFor(Host.FrameTime);
                break;
            case "key":
                KeyCode key = w.Length > 1 ? UnityEngine.Input.KeyFromName(w[1]) : KeyCode.None;
                Host.KeyDown(key);
                RunFor(w.Length > 2 ? F(w[2]) : 0.1f);
                Host.KeyUp(key);
                RunFor(Host.FrameTime);
                break;
            case "pause":
                Frame(() => Host.Pause(true));
                _paused = true;
                break;
            case "resume":
                _paused = false;
                Frame(() => Host.Pause(false));
                break;
            case "screen":
                foreach (string l in Host.ListScreen())
                {
                    Console.WriteLine(l);
                }
                if (NativeAlert.Current != null)
                {
                    Console.WriteLine("alert: " + NativeAlert.Current.Title);
                    Console.WriteLine("alert: " + NativeAlert.Current.Message);
                    foreach (string b in NativeAlert.Current.Buttons)
                    {
                        Console.WriteLine("alert button: " + b);
                    }
                }
                Console.Out.Flush();
                break;
            default:
                Console.Error.WriteLine("unknown command: " + line);
                break;
        }
        return true;
    }

    static bool Find(string text, out float x, out float y)
    {
        x = y = 0f;
        List<string> screen = Host.ListScreen();
        foreach (bool exact in new[] { true, false })
        {
            foreach (string l in screen)
            {
                Match m = Regex.Match(l, @"^(.*) @ \((-?\d+),(-?\d+)\)$");
                string label = m.Groups[1].Value;
                if (m.Success && (exact ? label == text : label.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    x = F(m.Groups[2].Value);
                    y = F(m.Groups[3].Value);
                    return true;
                }
            }
        }
        return false;
    }
}
