/*
 * Builds the game's scene in code. The managers come first, each set up in a callback that adds
 * the components and children its fields refer to. Then come a 1080 by 1920 canvas and a bus
 * object, and the floating text and the progress ring are both handed the bus. Popups made with
 * the local Popup helper start inactive under the canvas. The time-limited popup is made with Add
 * instead, so nothing here deactivates it. The offline popup is built before LoadK because LoadK
 * is handed its GameObject.
 */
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
    /// options, facility info and offline earnings hidden until shown (LoadK shows the last when
    /// there are offline earnings), the time-limited task opened.
    /// </summary>
    public static void Game()
    {
        // A popup stays inactive, as in Unity's scene, until it is shown.
        T Popup<T>(Transform parent, Action<T> setup) where T : Component, new()
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            go.transform.parent = parent;
            go.AddComponent<UIPopup>();
            var popup = go.AddComponent<T>();
            // setup runs only once both UIPopup and T are on the object, so it can fill T's fields
            // and build children while the object is still inactive. T is returned for callers
            // that keep it, as the offline popup does.
            setup(popup);
            return popup;
        }

        Add<GameManager>("GameManager", null, g => g.gameObject.AddComponent<AudioSource>());
        Add<AudioManager>("AudioManager", null, a =>
        {
            a.audioSource = a.gameObject.AddComponent<AudioSource>();
            a.AudioParent = a.gameObject;
            // There is one AudioRes per AudioName constant, in enum order. Each gets a new empty
            // AudioClip named after the constant in lower case, so a constant Foo gives a clip
            // named foo.
            a.AudioRes = Enum.GetValues<AudioName>()
                .Select(n => new AudioRes { name = n, clip = new AudioClip { name = n.ToString().ToLower() } }).ToArray();
        });
        Add<GameDataManager>("GameDataManager");
        Add<AdManager>("AdManager");
        Add<EffectsManager>("EffectsManager", null, e =>
        {
            // Both boom objects are children of the EffectsManager and start hidden.
            e.moneyBoom = Child(e.transform, "MoneyBoom");
            e.moneyBoom.SetActive(false);
            e.diamondBoom = Child(e.transform, "DiamondBoom");
            e.diamondBoom.SetActive(false);
        });

        var canvas = new GameObject("Canvas").AddComponent<RectTransform>();
        canvas.sizeDelta = new Vector2(1080, 1920);
        var bus = new GameObject("Bus").transform;
        // The bus sits at (2, -1, 0). Both the text and the ring are handed this transform along
        // with the canvas.
        bus.position = new Vector3(2, -1, 0);

        // The callback puts RectTransform, Text, Outline and Poolable on the text's object.
        // SetTextData is then called on the component that Add returns.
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
            // The ring's background and fill are separate pictures under it, and progressTarget
            // points at the fill.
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
            // Index 0 means sound and 1 means music in both callbacks. Each lambda captures o, so
            // a toggle only calls back into this popup.
            o.soundToggle.OnToggleOn = () => o.ToggleOnCallBack(0);
            o.soundToggle.OnToggleOff = () => o.ToggleOffCallBack(0);
            o.musicToggle.OnToggleOn = () => o.ToggleOnCallBack(1);
            o.musicToggle.OnToggleOff = () => o.ToggleOffCallBack(1);
        });

        var prefabs = new GameObject("Prefabs");
        // Prefabs is inactive, so the InfoItem template under it never shows. Popup_Info gets the
        // template itself through Info_item_prefab.
        prefabs.SetActive(false);
        var infoItem = Child(prefabs.transform, "InfoItem");
        Label(infoItem.transform, "title");
        Picture(Child(infoItem.transform, "Icon_bg").transform, "Icon");
        // The template's children are a title label, an Icon inside Icon_bg, and an add_text label
        // inside add.
        Label(Child(infoItem.transform, "add").transform, "add_text");
        Popup<Popup_Info>(canvas, i =>
        {
            i.TitleText = Label(i.transform, "Title");
            i.Container = Child(i.transform, "Container").transform;
            i.Info_item_prefab = infoItem;
        });

        var offline = Popup<Popup_Offline>(canvas, o =>
        {
            o.offLineMoneyText = Label(o.transform, "Money");
            o.desText = Label(o.transform, "Des");
            o.maxOfflineTime = Label(o.transform, "MaxTime");
            o.limitDesc = Label(o.transform, "Limit");
            o.AdGetButton = Button(o.transform, "AdButton");
            o.DiamondButton = Button(o.transform, "DiamondButton");
        });
        // LoadK is given the offline popup's GameObject, which is why that popup is built first
        // and kept in offline.
        Add<LoadK>("LoadK", null, l => l.offlinePopup = offline.gameObject);

        // This popup is made with Add rather than the Popup helper, so nothing here deactivates
        // it. Init is called on the component that Add returns.
        Add<Popup_TimeLimited>("Popup_TimeLimited", canvas, t =>
        {
            // Its UIPopup is added by hand because the Popup helper, which adds one, is not used
            // for this popup.
            t.gameObject.AddComponent<UIPopup>();
            t.TimeText = Label(t.transform, "Time");
            t.TaskText = Label(t.transform, "Task");
            // The progress bar, the award images and the award label sit under their own children.
            // Of the award parts, only AwardGO is kept in a field.
            t.Progressor = Child(t.transform, "Progress").AddComponent<Progressor>();
            t.AwardGO = Child(t.transform, "Award");
            Picture(t.AwardGO.transform, "Image1");
            Picture(t.AwardGO.transform, "Image2");
            Label(t.AwardGO.transform, "Text");
            t.GetAwardBtn = Button(t.transform, "GetButton");
            t.AdAwardBtn = Button(t.transform, "AdButton");
        }).Init();
    }
}
