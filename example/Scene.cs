using System;
using Doozy.Engine.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene, built in code as Unity loads it: each object inactive first, its inspector fields
/// set, then activated. The start and the tests both build it here.
/// </summary>
public static partial class Scene
{
    public static void Build()
    {
        EngineLoop.Reset();
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        AddSdk();
        Game();
        AddReport();
        BuildNetwork();
        Vip();
    }

    /// <summary>A GameObject with a component of type T, set up while inactive and then activated.</summary>
    public static T Add<T>(string name, Transform parent = null, Action<T> setup = null) where T : Component, new()
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.parent = parent;
        var component = go.AddComponent<T>();
        setup?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    /// <summary>A plain child object, as a prefab's or a popup's parts are.</summary>
    public static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        return go;
    }

    public static Text Label(Transform parent, string name) => Child(parent, name).AddComponent<Text>();

    public static Image Picture(Transform parent, string name) => Child(parent, name).AddComponent<Image>();

    /// <summary>A button, with the RectTransform every UI element has.</summary>
    public static UIButton Button(Transform parent, string name)
    {
        var button = Child(parent, name);
        button.AddComponent<RectTransform>();
        return button.AddComponent<UIButton>();
    }
}
