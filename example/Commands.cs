// The commands a user types, each played as one input, after which a frame passes (a user can't
// act twice in one frame). Objects are named by their path, as GameObject.Find takes it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>
    /// Each frame advances the engine by this length, so "frames 50" advances it by 50 × 0.02 = 1
    /// in total.
    /// </summary>
    public const float FrameLength = 0.02f;

    public static string Run(string line)
    {
        // The line splits into at most three parts, so args[1] keeps the rest of the line with its
        // spaces: "type Scene/Menu/Main/Padding 3 4" gives args ["Scene/Menu/Main/Padding", "3
        // 4"]. An empty line gives a words[0] of "".
        string[] words = line.Trim().Split(' ', 3);
        string output;
        try
        {
            // Any exception thrown while running the command becomes the output line, so a bad
            // number or a missing object is reported and the input loop goes on.
            output = Do(words[0], words.Skip(1).ToArray(), line.Trim().Substring(words[0].Length).Trim());
        }
        catch (Exception e)
        {
            output = $"{e.GetType().Name}: {e.Message}";
        }
        // The empty line, "frames", "show" and "png" only wait or look, so no frame follows them.
        // Every other command is followed by exactly one frame, including unknown commands and
        // commands that failed.
        if (!new[] { "", "frames", "show", "png" }.Contains(words[0]))
        {
            Engine.Frame(FrameLength);
        }
        return output;
    }

    static string Do(string command, string[] args, string rest)
    {
        switch (command)
        {
            case "":
                return "";
            case "frames":
                // A count of zero or less passes no frame at all.
                for (int i = int.Parse(args[0]); i > 0; i--) Engine.Frame(FrameLength);
                return "";
            case "show":
                // The path is taken from the whole rest of the line, so it may contain spaces.
                return Show(Find(rest));
            case "png":
                // The first argument is the object's path and the rest of the line is the file to
                // write. The object's RawImage must hold a Texture2D.
                File.WriteAllBytes(args[1], ((Texture2D)Find(args[0]).GetComponent<RawImage>().texture).EncodeToPNG());
                return "";
            case "click":
                Button button = Find(args[0]).GetComponent<Button>();
                // A button that is not interactable is refused, as it would be for a user, and its
                // listeners don't run.
                if (!button.interactable) return "not interactable";
                button.onClick.Invoke();
                return "";
            case "type":
                TMP_InputField field = Find(args[0]).GetComponent<TMP_InputField>();
                // With no text after the path, the field is cleared. The end-edit event then fires
                // as if the user had committed the text.
                field.text = args.Length > 1 ? args[1] : "";
                field.onEndEdit.Invoke(field.text);
                return "";
            case "toggle":
                Toggle toggle = Find(args[0]).GetComponent<Toggle>();
                if (!toggle.interactable) return "not interactable";
                // Any word other than "on" turns the toggle off.
                toggle.isOn = args[1] == "on";
                return "";
            case "scroll":
                // Assigning value, rather than calling SetValueWithoutNotify, also notifies the
                // bar's listeners.
                Find(args[0]).GetComponent<Scrollbar>().value = float.Parse(args[1]);
                return "";
            case "choose":
                // The argument is a zero-based index into the dropdown's options.
                Find(args[0]).GetComponent<TMP_Dropdown>().value = int.Parse(args[1]);
                return "";
            case "mouse":
                Input.mousePosition = new Vector3(float.Parse(args[0]), float.Parse(args[1]), 0);
                return "";
            case "input":
            case "release":
                // Numbers are peeled off the end of the line while at least one word is left for
                // the action's name. "input Mouse Move 3 4" gives the name "Mouse Move" and the
                // value Vector2(3, 4). "input Scroll 1" gives the value 1f. "input Rotate Toggle"
                // gives null, and so do three or more trailing numbers.
                List<string> words = rest.Split(' ').ToList();
                List<float> numbers = new List<float>();
                while (words.Count > 1 && float.TryParse(words[^1], out float number))
                {
                    numbers.Insert(0, number);
                    words.RemoveAt(words.Count - 1);
                }
                object value = numbers.Count == 2 ? new Vector2(numbers[0], numbers[1]) : numbers.Count == 1 ? numbers[0] : null;
                // Names can repeat: "Mouse Move", "Rotate Toggle" and "Scroll" exist both in the
                // Camera map and on the knight screen, so a command reaches every action of that
                // name.
                var actions = Scene.actions.Where(a => a.name == string.Join(" ", words)).ToList();
                if (actions.Count == 0) return "no action " + rest;
                // "release" cancels the matching actions and ignores any numbers.
                actions.ForEach(a => { if (command == "input") a.Perform(value); else a.Cancel(); });
                return "";
            default:
                return "unknown command: " + command;
        }
    }

    static GameObject Find(string path)
    {
        // GameObject.Find only finds active objects, so anything under an inactive canvas or
        // screen fails here with an ArgumentException.
        return GameObject.Find(path) ?? throw new ArgumentException("no active object " + path);
    }

    /// <summary>
    /// Adds one part for each kind of component found and joins the parts with "; ". A UI object
    /// with none of these components yields "", which Program leaves unprinted.
    /// </summary>
    static string Show(GameObject shown)
    {
        var parts = new List<string>();
        if (shown.TryGetComponent(out TMP_Text label)) parts.Add("text: " + label.text);
        if (shown.TryGetComponent(out TMP_InputField field)) parts.Add("text: " + field.text);
        if (shown.TryGetComponent(out Scrollbar bar)) parts.Add("value: " + bar.value);
        if (shown.TryGetComponent(out Toggle toggle)) parts.Add("on: " + toggle.isOn);
        if (shown.TryGetComponent(out TMP_Dropdown dropdown)) parts.Add($"value: {dropdown.value}, options: {string.Join(" | ", dropdown.options.Select(o => o.text))}");
        // Button, Toggle, Scrollbar, TMP_Dropdown and TMP_InputField all derive from Selectable,
        // so each of them also reports interactable.
        if (shown.TryGetComponent(out Selectable selectable)) parts.Add("interactable: " + selectable.interactable);
        if (shown.TryGetComponent(out RawImage image) && image.texture != null) parts.Add($"picture: {image.texture.width}x{image.texture.height}");
        if (shown.TryGetComponent(out MeshRenderer renderer)) parts.Add("colour: " + renderer.material.color);
        Transform transform = shown.transform;
        // Only objects with a plain Transform, not UI objects, report their place in the world.
        if (transform is not RectTransform) parts.Add($"position: {transform.position}, forward: {transform.forward}, scale: {transform.localScale}");
        return string.Join("; ", parts);
    }
}
