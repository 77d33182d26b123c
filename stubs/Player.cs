// Stand-in for the Unity player: a console program that builds what the game's scene held (the
// text meshes "in" and "out" and the object holding Terminal and TerminalEffect), calls each
// behaviour's Start once and Update every frame, feeds the console's keys into Input and prints
// the two meshes as plain terminal text. Esc quits.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using TMPro;
using UnityEngine;

public static class Player
{
    private static readonly Regex s_tagRegex = new Regex("</?(mspace|color|mark)(=[^>]*)?>");
    private static readonly Dictionary<ConsoleKey, KeyCode> s_namedKeys = new Dictionary<ConsoleKey, KeyCode> {
        { ConsoleKey.Enter, KeyCode.Return }, { ConsoleKey.Spacebar, KeyCode.Space }, { ConsoleKey.Tab, KeyCode.Tab },
        { ConsoleKey.Backspace, KeyCode.Backspace }, { ConsoleKey.Home, KeyCode.Home }, { ConsoleKey.End, KeyCode.End },
        { ConsoleKey.LeftArrow, KeyCode.LeftArrow }, { ConsoleKey.RightArrow, KeyCode.RightArrow },
        { ConsoleKey.UpArrow, KeyCode.UpArrow }, { ConsoleKey.DownArrow, KeyCode.DownArrow },
    };
    private static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
    /// <summary>
    /// The last exception thrown by an Update, as the engine's log would hold it.
    /// </summary>
    public static string s_log = string.Empty;

    /// <summary>
    /// Builds the scene with text meshes of the given height in lines and starts its behaviours.
    /// </summary>
    public static void buildScene(int rows)
    {
        foreach (string name in new string[] { "in", "out" })
        {
            new GameObject(name).AddComponent<TextMeshPro>().rectTransform.rect.height = rows;
        }
        GameObject terminal = new GameObject("terminal");
        s_behaviours = new List<MonoBehaviour> { terminal.AddComponent<Terminal>(), terminal.AddComponent<TerminalEffect>() };
        Player.call("Start");
    }

    /// <summary>
    /// One frame with the given typed text and keys held down.
    /// </summary>
    public static void frame(string text, params KeyCode[] keys)
    {
        Input.setFrame(text, keys);
        Player.call("Update");
    }

    private static void call(string method)
    {
        foreach (MonoBehaviour behaviour in s_behaviours)
        {
            try
            {
                behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                s_log = e.InnerException.GetType().Name + ": " + e.InnerException.Message;
            }
        }
    }

    /// <summary>
    /// The text of a mesh with its rich text tags dropped; a mark turns into reverse video.
    /// </summary>
    public static string plain(string name, bool marks)
    {
        string text = GameObject.Find(name).GetComponent<TextMeshPro>().text;
        return s_tagRegex.Replace(text, (match) => !marks || match.Groups[1].Value != "mark" ? string.Empty : match.Value[1] == '/' ? "\x1b[27m" : "\x1b[7m");
    }

    private static KeyCode[] keysOf(ConsoleKeyInfo key)
    {
        List<KeyCode> keys = new List<KeyCode>();
        if ((key.Modifiers & (ConsoleModifiers.Control | ConsoleModifiers.Alt)) != 0)
        {
            keys.Add(KeyCode.LeftControl);
        }
        KeyCode code;
        // A terminal sends Ctrl+Space as the NUL character, which the console reads as Ctrl+2.
        if (key.KeyChar == '\0' && key.Key == ConsoleKey.D2)
        {
            keys.Add(KeyCode.Space);
        }
        else if (s_namedKeys.TryGetValue(key.Key, out code) || (key.Key.ToString().Length == 1 && Enum.TryParse(key.Key.ToString(), out code)))
        {
            keys.Add(code);
        }
        return keys.ToArray();
    }

    /// <summary>
    /// One screen line of a panel: cut or padded to the width, counting only visible characters.
    /// </summary>
    private static string cell(List<string> lines, int row, int width)
    {
        string line = row < lines.Count ? lines[row] : string.Empty;
        StringBuilder result = new StringBuilder();
        int visible = 0;
        for (int i = 0; i < line.Length && visible < width; ++i)
        {
            result.Append(line[i]);
            if (line[i] == '\x1b')
            {
                int end = line.IndexOf('m', i);
                result.Append(line, i + 1, end - i);
                i = end;
            }
            else
            {
                ++visible;
            }
        }
        return result.Append("\x1b[0m").Append(' ', width - visible).ToString();
    }

    public static void Main(string[] args)
    {
        Console.TreatControlCAsInput = true;
        Console.CursorVisible = false;
        int rows = Console.WindowHeight - 1;
        Player.buildScene(rows);
        Stopwatch clock = Stopwatch.StartNew();
        bool pressed = false;
        while (true)
        {
            string text = string.Empty;
            KeyCode[] keys = new KeyCode[0];
            // A frame with a key is followed by one without, as a key is let go before the next.
            if (!pressed && Console.KeyAvailable)
            {
                ConsoleKeyInfo key = Console.ReadKey(true);
                if (key.Key == ConsoleKey.Escape)
                {
                    break;
                }
                keys = Player.keysOf(key);
                bool modifier = Array.IndexOf(keys, KeyCode.LeftControl) >= 0;
                text = !modifier && key.KeyChar >= ' ' && key.KeyChar != '\x7f' ? key.KeyChar.ToString() : string.Empty;
            }
            else if (!pressed)
            {
                Thread.Sleep(30);
            }
            Time.deltaTime = (float)clock.Elapsed.TotalSeconds;
            clock.Restart();
            Player.frame(text, keys);
            pressed = keys.Length != 0 || text.Length != 0;

            int width = Console.WindowWidth;
            int inWidth = width * 3 / 5;
            List<string> inLines = new List<string>(Player.plain("in", true).Split('\n'));
            List<string> outLines = new List<string>(Player.plain("out", true).Split('\n'));
            StringBuilder screen = new StringBuilder("\x1b[H");
            for (int row = 0; row < rows; ++row)
            {
                screen.Append(Player.cell(inLines, row, inWidth - 1)).Append('|').Append(Player.cell(outLines, row, width - inWidth)).Append('\n');
            }
            screen.Append(Player.cell(new List<string> { "Esc quits. Log: " + s_log }, 0, width - 1));
            Console.Write(screen.ToString());
        }
        Console.Write("\x1b[0m\x1b[2J\x1b[H");
        Console.CursorVisible = true;
    }
}
