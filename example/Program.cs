using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start: plays Unity's part. Builds the scene, runs frames, and reads lines until its input
/// ends: "Type.Method arg…" calls that public method on the scene's component of that type, as a
/// button's onClick does; "wait SECONDS" runs frames for that much game time.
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
        int dot = words[0].LastIndexOf('.');
        if (dot < 0) throw new ArgumentException("expected Type.Method or wait SECONDS");
        string typeName = words[0].Substring(0, dot), methodName = words[0].Substring(dot + 1);
        var target = EngineLoop.Objects.SelectMany(o => o.GetComponentsInChildren<MonoBehaviour>(true))
            .FirstOrDefault(c => c.GetType().Name == typeName)
            ?? throw new ArgumentException("no " + typeName + " in the scene");
        var args = words.Skip(1).ToArray();
        var method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length)
            ?? throw new ArgumentException("no " + typeName + "." + methodName + " with " + args.Length + " arguments");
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
