using System;
using System.Linq;
using Core.Utilities;
using Doozy.Engine.Progress;
using Doozy.Engine.UI;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// The game's managers; a bus with a floating "+100" and a progress ring over it; the popups:
    /// options and facility info hidden until shown.
    /// </summary>
    public static void Game()
    {
        Text Label(Transform parent, string name) => Child(parent, name).AddComponent<Text>();
        Image Picture(Transform parent, string name) => Child(parent, name).AddComponent<Image>();

        // A popup stays inactive, as in Unity's scene, until it is shown.
        T Popup<T>(Transform parent, Action<T> setup) where T : Component, new()
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            go.transform.parent = parent;
            go.AddComponent<UIPopup>();
            var popup = go.AddComponent<T>();
            setup(popup);
            return popup;
        }

        Add<GameManager>("GameManager", null, g => g.gameObject.AddComponent<AudioSource>());
        Add<AudioManager>("AudioManager", null, a =>
        {
            a.audioSource = a.gameObject.AddComponent<AudioSource>();
            a.AudioParent = a.gameObject;
            a.AudioRes = Enum.GetValues<AudioName>()
                .Select(n => new AudioRes { name = n, clip = new AudioClip { name = n.ToString().ToLower() } }).ToArray();
        });
        Add<EffectsManager>("EffectsManager");

        var canvas = new GameObject("Canvas").AddComponent<RectTransform>();
        canvas.sizeDelta = new Vector2(1080, 1920);
        var bus = new GameObject("Bus").transform;
        bus.position = new Vector3(2, -1, 0);

        Add<ParticleText>("ParticleText", canvas, p =>
        {
            p.gameObject.AddComponent<RectTransform>();
            p.gameObject.AddComponent<Text>();
            p.gameObject.AddComponent<Outline>();
            p.gameObject.AddComponent<Poolable>();
        }).SetTextData("100", bus, canvas);
        Add<CircleProgress>("CircleProgress", canvas, c =>
        {
            c.gameObject.AddComponent<RectTransform>();
            c.gameObject.AddComponent<Progressor>();
            c.progressBg = Picture(c.transform, "Bg").gameObject;
            c.progressTarget = Picture(c.transform, "Fill").gameObject;
            c.objectToFollow = bus;
        }).SetProgressData(bus, canvas);

        Popup<Popup_Option>(canvas, o =>
        {
            o.soundToggle = Child(o.transform, "SoundToggle").AddComponent<UIToggle>();
            o.soundOnImg = Picture(o.soundToggle.transform, "On");
            o.soundOffImg = Picture(o.soundToggle.transform, "Off");
            o.musicToggle = Child(o.transform, "MusicToggle").AddComponent<UIToggle>();
            o.musicOnImg = Picture(o.musicToggle.transform, "On");
            o.musicOffImg = Picture(o.musicToggle.transform, "Off");
        });

        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var infoItem = Child(prefabs.transform, "InfoItem");
        Label(infoItem.transform, "title");
        Picture(Child(infoItem.transform, "Icon_bg").transform, "Icon");
        Label(Child(infoItem.transform, "add").transform, "add_text");
        Popup<Popup_Info>(canvas, i =>
        {
            i.TitleText = Label(i.transform, "Title");
            i.Container = Child(i.transform, "Container").transform;
            i.Info_item_prefab = infoItem;
        });
    }
}
