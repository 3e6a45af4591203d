using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Reflection;
using Doozy.Engine.Progress;
using Doozy.Engine.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: plays Unity's part. Builds the scene, runs frames, and reads lines until its input
/// ends: "Type.Method arg…" calls that public method on the scene's component of that type, as a
/// button's onClick does, or else on the GameObject of that type or name; "wait SECONDS" runs
/// frames for that much game time; "screen [NAME]" prints what the screen shows.
/// </summary>
public static class Program
{
    public const float FrameTime = 1f / 30;

    public static void Main()
    {
        Scene.Build();
        EngineLoop.RunFrame(FrameTime);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#")) continue;
            try
            {
                Execute(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e.GetType().Name + ": " + e.Message);
            }
        }
    }

    public static void Execute(string line)
    {
        var words = Split(line);
        if (words[0] == "wait")
        {
            EngineLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture), FrameTime);
            return;
        }
        if (words[0] == "screen")
        {
            string name = words.Count > 1 ? words[1] : null;
            foreach (var top in EngineLoop.Objects.Where(o => name == null ? o.transform.parent == null : o.name == name))
                if (top.activeInHierarchy) Print(top.transform);
            return;
        }
        int dot = words[0].LastIndexOf('.');
        if (dot < 0) throw new ArgumentException("expected Type.Method, wait SECONDS or screen [NAME]");
        string typeName = words[0].Substring(0, dot), methodName = words[0].Substring(dot + 1);
        var args = words.Skip(1).ToArray();
        MethodInfo Find(object o) => o?.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
        object target = EngineLoop.Objects.SelectMany(o => o.GetComponentsInChildren<MonoBehaviour>(true))
            .FirstOrDefault(c => c.GetType().Name == typeName);
        var method = Find(target);
        if (method == null)
        {
            target = (target as Component)?.gameObject ?? EngineLoop.Objects.FirstOrDefault(o => o.name == typeName)
                ?? throw new ArgumentException("no " + typeName + " in the scene");
            method = Find(target) ?? throw new ArgumentException("no " + typeName + "." + methodName + " with " + args.Length + " arguments");
        }
        var values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
        object result;
        try
        {
            result = method.Invoke(target, values);
        }
        catch (TargetInvocationException e)
        {
            throw e.InnerException;
        }
        if (result != null) Console.WriteLine("=> " + result);
    }

    /// <summary>
    /// A line for each active object under t that shows something (a hidden view shows nothing): its
    /// path, then its text, picture, bar, toggle or disabled button; outside the Canvas (the world),
    /// its position.
    /// </summary>
    private static void Print(Transform t)
    {
        var go = t.gameObject;
        if (go.GetComponent<UIView>() is UIView view && view.IsHidden) return;
        var shown = new List<string>();
        if (go.GetComponent<Text>() is Text text) shown.Add("\"" + text.text + "\"");
        if (go.GetComponent<Image>() is Image image) shown.Add(image.sprite ? image.sprite.name : "-");
        if (go.GetComponent<Progressor>() is Progressor bar) shown.Add(Number(bar.Value) + "/" + Number(bar.MaxValue));
        if (go.GetComponent<UIToggle>() is UIToggle toggle) shown.Add(toggle.IsOn ? "on" : "off");
        if (go.GetComponent<UIButton>() is UIButton button) shown.Add(button.Interactable ? "button" : "button disabled");
        string path = go.name;
        for (var p = t.parent; p != null; p = p.parent) path = p.gameObject.name + "/" + path;
        // A world object with no script nor camera is its art, as a sprite renderer shows it.
        if (!path.StartsWith("Canvas/") && path != "Canvas" && (shown.Count > 0 || !go.GetComponent<Behaviour>()))
            shown.Add("(" + t.position.x.ToString("0.0", CultureInfo.InvariantCulture) + ", " + t.position.y.ToString("0.0", CultureInfo.InvariantCulture) + ")");
        if (shown.Count > 0) Console.WriteLine(path + " " + string.Join(" ", shown));
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf) Print(t.GetChild(i));
    }

    private static string Number(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);

    private static object Convert(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type.IsEnum) return Enum.Parse(type, text);
        if (type == typeof(BigInteger)) return BigInteger.Parse(text, CultureInfo.InvariantCulture);
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    private static List<string> Split(string line)
    {
        var words = new List<string>();
        for (int i = 0; i < line.Length;)
        {
            if (char.IsWhiteSpace(line[i])) { i++; continue; }
            int end;
            if (line[i] == '"')
            {
                end = line.IndexOf('"', i + 1);
                if (end < 0) end = line.Length;
                words.Add(line.Substring(i + 1, end - i - 1));
                i = end + 1;
                continue;
            }
            end = i;
            while (end < line.Length && !char.IsWhiteSpace(line[end])) end++;
            words.Add(line.Substring(i, end - i));
            i = end;
        }
        return words;
    }
}
