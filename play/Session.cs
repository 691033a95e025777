// The session commands of the start (README, "Start"): each line drives the loaded scene as a player and the
// platform would — taps, drags, held buttons, typed text, the back key, the app going to the background — and `show`
// prints the screen as text. Pointer commands go where the event system would send them: to an object that is shown
// and not covered by the screen fade or hidden by a CanvasGroup.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Assets.Runtime.Data;
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Player;
using Assets.Scripts.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Session
{
    /// <summary>
    /// Every message of the session, the echoed command, errors and the `show` screen, goes to this
    /// writer, so it can be swapped to capture the output.
    /// </summary>
    public static TextWriter Out = Console.Out;

    /// <summary>Runs one command line; false once the session is over (quit, or the app quit by itself).</summary>
    public static bool Run(string line)
    {
        // Everything from the first '#' on is a comment, even inside the text of a `type` command;
        // a line left blank runs nothing and keeps the session going.
        int hash = line.IndexOf('#');
        line = (hash >= 0 ? line.Substring(0, hash) : line).Trim();
        if (line.Length == 0)
        {
            return true;
        }
        Out.WriteLine("> " + line);
        // A null separator splits on any whitespace, and empty entries are dropped, so "click
        // Play" gives two words.
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        string error = null;
        try
        {
            // Only the command word is lowercased; the arguments keep their case because object
            // names are matched as written, and the whole line goes along so `type` can recover
            // text with spaces in it.
            error = Execute(words[0].ToLowerInvariant(), words.Skip(1).ToArray(), line);
        }
        catch (FormatException)
        {
            // Raised by int.Parse or float.Parse on an argument that isn't a number, e.g. "frames
            // ten".
            error = "not a number in: " + line;
        }
        catch (IndexOutOfRangeException)
        {
            // Raised when a command reads args[n] past the words given, e.g. "hold Jump" without a
            // frame count.
            error = "missing argument in: " + line;
        }
        catch (Exception e)
        {
            error = e.GetType().Name + ": " + e.Message;
        }
        if (error != null)
        {
            Out.WriteLine("error: " + error);
        }
        // Checked after every line, whatever the command was, so a quit the scene asks for by
        // itself also ends the session.
        if (EngineHost.QuitRequested)
        {
            Out.WriteLine("[session] the app has quit");
            return false;
        }
        return true;
    }

    private static string Execute(string command, string[] args, string line)
    {
        switch (command)
        {
            case "frames": EngineHost.Frames(int.Parse(args[0], CultureInfo.InvariantCulture)); return null;
            case "seconds": EngineHost.Seconds(float.Parse(args[0], CultureInfo.InvariantCulture)); return null;
            case "click": return Click(args[0]);
            // With one argument the drag goes to PlayField: "drag 2" runs Drag("PlayField", 2),
            // while "drag Slider 2" names the object.
            case "drag": return args.Length == 1 ? Drag("PlayField", Number(args[0])) : Drag(args[0], Number(args[1]));
            case "hold": return Hold(args[0], int.Parse(args[1], CultureInfo.InvariantCulture));
            // The pattern skips the command and the object name and at most one space, and keeps
            // the rest as written: "type Name hello  world" types "hello  world", and "type Name"
            // types an empty string.
            case "type": return Type(args[0], Regex.Match(line, @"^\S+\s+\S+\s?(.*)$").Groups[1].Value);
            case "key": return Key(args[0]);
            case "pause": EngineHost.ApplicationPause(true); return null;
            case "resume": EngineHost.ApplicationPause(false); return null;
            case "quit": EngineHost.ApplicationQuit(); return null;
            case "show": Out.Write(Show()); return null;
            default: return "unknown command: " + command;
        }
    }

    private static float Number(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>The object a pointer can reach, or why not (returned as the error).</summary>
    private static string Target(string name, out GameObject go, bool pointer = true)
    {
        go = EngineHost.Find(name);
        if (go == null)
        {
            return "no object named " + name;
        }
        if (!go.activeInHierarchy)
        {
            return name + " is not shown";
        }
        if (Hidden(go))
        {
            return name + " is hidden";
        }
        if (pointer && go.GetComponent<IPointerDownHandler>() == null && go.GetComponent<IPointerUpHandler>() == null && go.GetComponent<IDragHandler>() == null)
        {
            return name + " takes no pointer";
        }
        // Only whether the fade is active and takes raycasts matters here, not its alpha or where
        // the target is, so such a fade blocks every pointer command.
        if (Scene.Fade != null && Scene.Fade.raycastTarget && Scene.Fade.isActiveAndEnabled)
        {
            return name + " is covered by the screen fade";
        }
        return null;
    }

    /// <summary>Under a CanvasGroup that neither shows nor takes pointers.</summary>
    private static bool Hidden(GameObject go)
    {
        // Starts at the object itself and walks every ancestor, so one such CanvasGroup anywhere
        // above hides the whole branch.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null && (!group.blocksRaycasts || group.alpha <= 0f))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The middle of the screen in pixels; pointer commands press there, not at the object's own
    /// position.
    /// </summary>
    private static Vector2 Center => new Vector2(Screen.width / 2f, Screen.height / 2f);

    public static string Click(string name)
    {
        string error = Target(name, out GameObject go);
        if (error == null)
        {
            EngineHost.Click(go);
        }
        return error;
    }

    /// <summary>Pointer down, the drag in four steps over four frames, pointer up with the last step's delta.</summary>
    public static string Drag(string name, float dx)
    {
        string error = Target(name, out GameObject go);
        if (error != null)
        {
            return error;
        }
        Vector2 position = Center;
        // The horizontal distance is split into four equal steps: dx 100 gives steps of 25 and
        // ends the pointer at the centre plus 100 in x.
        var step = new Vector2(dx / 4f, 0f);
        EngineHost.PointerDown(go, position);
        // One frame after the press and one after each step, five frames in all, so the scene sees
        // the drag spread over time.
        EngineHost.Frame();
        for (int i = 0; i < 4; i++)
        {
            EngineHost.Drag(go, step);
            position += step;
            EngineHost.Frame();
        }
        // The release carries the last step as its delta, (25, 0) in the example above, not the
        // whole distance.
        EngineHost.PointerUp(go, position, step);
        return null;
    }

    public static string Hold(string name, int frames)
    {
        string error = Target(name, out GameObject go);
        if (error != null)
        {
            return error;
        }
        EngineHost.PointerDown(go, Center);
        // The pointer stays down at the centre while the given number of frames run, then lifts
        // with no movement.
        EngineHost.Frames(frames);
        EngineHost.PointerUp(go, Center, Vector2.zero);
        return null;
    }

    public static string Type(string name, string text)
    {
        // Input fields and sliders are checked without the pointer-handler test.
        string error = Target(name, out GameObject go, false);
        InputField field = go != null ? go.GetComponent<InputField>() : null;
        Slider slider = go != null ? go.GetComponent<Slider>() : null;
        if (error == null && field == null && slider == null)
        {
            error = name + " is no input field or slider";
        }
        // A slider wins over an input field on the same object; a text that isn't a number throws
        // here and Run reports it as "not a number".
        if (error == null && slider != null)
        {
            slider.value = Number(text);
        }
        else if (error == null)
        {
            field.text = text;
            // The end-of-edit listeners are invoked here directly, as if the player had confirmed
            // the typed text.
            field.onEndEdit.Invoke(text);
        }
        return error;
    }

    /// <summary>Presses the key for the next frame and runs that frame.</summary>
    public static string Key(string name)
    {
        // Matched ignoring case, so "key escape" gives KeyCode.Escape; Enum.TryParse also takes a
        // number that names a key code.
        if (!Enum.TryParse(name, true, out KeyCode key))
        {
            return "unknown key: " + name;
        }
        EngineHost.KeyDown(key);
        EngineHost.Frame();
        return null;
    }

    /// <summary>The screen as text: state, labels, input fields and sliders shown, buttons that take a tap, the run.</summary>
    public static string Show()
    {
        var sb = new StringBuilder();
        GuiController gui = GuiController.Instance;
        // Without a GuiController the state shows as "-"; the time is unscaled.
        sb.AppendFormat(CultureInfo.InvariantCulture, "state: {0}   (frame {1}, {2:0.00} s)", gui != null ? gui.GetCurrentState().ToString() : "-", Time.frameCount, Time.unscaledTime);
        // The fade and the time scale are only added when they differ from normal, e.g. "time
        // scale 0.5" in slow motion.
        if (Scene.Fade != null && Scene.Fade.color.a > 0f)
        {
            sb.AppendFormat(CultureInfo.InvariantCulture, "   fade {0:0.00}", Scene.Fade.color.a);
        }
        if (Time.timeScale != 1f)
        {
            sb.AppendFormat(CultureInfo.InvariantCulture, "   time scale {0:0.##}", Time.timeScale);
        }
        sb.AppendLine();
        var buttons = new List<string>();
        foreach (GameObject go in EngineHost.SceneObjects.Where(o => o.activeInHierarchy && !Hidden(o)))
        {
            // A TextMeshPro label is read first, the legacy Text only when there is none.
            string text = go.GetComponent<TMP_Text>()?.text ?? go.GetComponent<Text>()?.text;
            InputField field = go.GetComponent<InputField>();
            Slider slider = go.GetComponent<Slider>();
            // Each object gives at most one line: an input field, else a slider as "min <value>
            // max", else its label if it has text.
            if (field != null)
            {
                sb.AppendLine("  " + go.name + ": [" + field.text + "]");
            }
            else if (slider != null)
            {
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "  {0}: {1} <{2:0.##}> {3}", go.name, slider.minValue, slider.value, slider.maxValue));
            }
            else if (!string.IsNullOrEmpty(text))
            {
                // Rich-text tags and line breaks are removed to keep one line per object:
                // "<b>Play</b>\nnow" shows as "Play now".
                sb.AppendLine("  " + go.name + ": " + Regex.Replace(text, "<[^>]*>", "").Replace("\n", " "));
            }
            if (go.GetComponent<IPointerUpHandler>() != null || go.GetComponent<IDragHandler>() != null)
            {
                buttons.Add(go.name + (Disabled(go.GetComponent<CommonButton>()) ? " (disabled)" : ""));
            }
        }
        sb.AppendLine("  buttons: " + string.Join(", ", buttons));
        sb.AppendLine("  " + RunState());
        return sb.ToString();
    }

    /// <summary>A CommonButton greyed by EnableButton(false): an image no longer in its remembered colour.</summary>
    private static bool Disabled(CommonButton button)
    {
        // Reads the private defaultColors field of the button by reflection; a missing button,
        // field or dictionary counts as enabled.
        var colors = button == null ? null : typeof(CommonButton).GetField("defaultColors", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(button) as Dictionary<Image, Color>;
        // Disabled when any image's current colour differs from the colour remembered for it; an
        // empty dictionary is enabled.
        return colors != null && colors.Any(c => c.Key.color != c.Value);
    }

    private static string RunState()
    {
        var parts = new List<string>();
        // Each part is tried on its own, so a part that can't be read yet is left out and the rest
        // still show.
        Try(parts, () => "cubes " + PlayerTowerController.GetCubesCount());
        Try(parts, () => string.Format(CultureInfo.InvariantCulture, "distance {0:0.#}", LevelMover.Instance.GetPassedDistance() + 0f));
        Try(parts, () => "coins " + GameDataManager.playerData.coinsCollected);
        Try(parts, () => string.Format(CultureInfo.InvariantCulture, "lane {0} (x {1:0.00})", PlayerController.Instance.TargetPositionX, PlayerController.Instance.Position.x));
        Try(parts, () => "running " + GameController.move.ToString().ToLowerInvariant());
        string run = string.Join("; ", parts);
        // The list is reused for the input line, which has a single part, or is empty when that
        // part fails.
        parts.Clear();
        Try(parts, () => string.Format(CultureInfo.InvariantCulture, "{0} (side speed {1:0.##}); pickup distance {2:0.##}",
            ControlSchemeManager.IsDrag ? "drag" : "side buttons", UnityEngine.Object.FindObjectOfType<PlayerInputButtons>().Speed, PlayerMapLinker.Instance.MinimumPickupDistance));
        // Gives two lines such as "run: cubes 3; distance 12.5; …" and "  input: drag (side speed
        // …)".
        return "run: " + run + "\n  input: " + string.Join("", parts);
    }

    private static void Try(List<string> parts, Func<string> part)
    {
        try
        {
            // Any exception thrown while building the part drops only that part.
            parts.Add(part());
        }
        catch (Exception)
        {
            // Not there yet (before the data loads, or without the level's gameplay part).
        }
    }
}
