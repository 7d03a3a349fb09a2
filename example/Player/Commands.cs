// Stands in for the engine's player (Unity can't run here): it makes the assets and scenes and plays typed input.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The typed input, one command a line, as a person plays: click NAME, mouse X Y, press B, release B,
/// scroll D, wait S, where NAME, where X Y Z, look.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Runs one line; returns what it prints, or null.
    /// </summary>
    public static string Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case null:
                    return null;
                case "click":
                    return Click(string.Join(' ', words.Skip(1)));
                case "mouse":
                    Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0f);
                    return null;
                case "press":
                case "release":
                    Input.SetMouseButton(int.Parse(words[1], CultureInfo.InvariantCulture), words[0] == "press");
                    Engine.Frame();
                    return null;
                case "scroll":
                    Input.mouseScrollDelta = new Vector2(0f, Number(words[1]));
                    Engine.Frame();
                    Input.mouseScrollDelta = Vector2.zero;
                    return null;
                case "wait":
                    for (var frame = Math.Round(Number(words[1]) / Engine.FrameTime); frame > 0 && Engine.Running; frame--)
                    {
                        Engine.Frame();
                    }
                    return null;
                case "where":
                    return words.Length == 4
                        ? Where(string.Join(' ', words.Skip(1)), new Vector3(Number(words[1]), Number(words[2]), Number(words[3])))
                        : Where(string.Join(' ', words.Skip(1)));
                case "look":
                    return Look();
            }
        }
        catch (Exception exception) when (exception is FormatException || exception is IndexOutOfRangeException)
        {
        }
        return "unknown command: " + line;
    }

    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>
    /// The onClick of the active Button on the object named name, then one frame.
    /// </summary>
    private static string Click(string name)
    {
        var button = Object.FindObjectsOfType<Button>().FirstOrDefault(found => found.name == name && found.isActiveAndEnabled);
        if (button == null)
        {
            return $"no active button {name}";
        }
        button.onClick.Invoke();
        Engine.Frame();
        return null;
    }

    private static string Where(string name)
    {
        var found = Object.FindObjectsOfType<Transform>().Where(transform => transform.name == name && transform.gameObject.activeInHierarchy)
            .Select(transform => Where(name, transform.position)).ToArray();
        return found.Length > 0 ? string.Join('\n', found) : $"no active {name}";
    }

    /// <summary>
    /// The screen pixel (origin bottom left) where a world point shows.
    /// </summary>
    private static string Where(string label, Vector3 point)
    {
        var camera = Camera.main;
        if (camera == null)
        {
            return "no camera";
        }
        var pixel = camera.WorldToScreenPoint(point);
        return string.Format(CultureInfo.InvariantCulture, "{0} {1:0} {2:0}", label, pixel.x, pixel.y);
    }

    /// <summary>
    /// The active scene, the shown screen and every active text, a line each.
    /// </summary>
    private static string Look()
    {
        var texts = Object.FindObjectsOfType<TMP_Text>().Where(text => text.isActiveAndEnabled).Select(text => (text.name, text.text))
            .Concat(Object.FindObjectsOfType<Text>().Where(text => text.isActiveAndEnabled).Select(text => (text.name, text.text)));
        return string.Join('\n', new[]
        {
            "scene " + SceneManager.GetActiveScene().name,
            "screen " + (Game.Screens.CurrentScreen?.GetType().Name ?? "none"),
        }.Concat(texts.Select(text => $"{text.Item1}: {text.Item2?.Replace('\n', '|')}")));
    }
}
