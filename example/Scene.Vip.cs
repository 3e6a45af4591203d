/*
 * Adds the legend and boost popups and the Transport views to the scene that Game built. It finds
 * the Canvas by name and puts a hidden UIStar under the EffectsManager. The legend popup gets one
 * item per legend in GameDataManager's domain data, and its parallel lists all follow that item
 * order. The boost popup's resources pair each VipType with text keys and with sprites loaded from
 * Resources. Both views are made through a helper that names and categorises them, and both become
 * nodes of the graph controller.
 */
using System.Collections.Generic;
using System.Linq;
using Doozy.Engine.Nody;
using Doozy.Engine.Progress;
using Doozy.Engine.UI;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// The legend milestones and a boost offer opened; the main menu and the double-earn view
    /// ("Transport" views, the main menu shown) under the TransportGraphController.
    /// </summary>
    public static void Vip()
    {
        // Loads a sprite from Resources under Sprites/Vip. Resources.Load gives null when no such
        // sprite exists, so a missing file leaves that field null.
        Sprite Art(string name) => Resources.Load<Sprite>("Sprites/Vip/" + name);

        // GameObject.Find only sees active objects, so Game's canvas must exist and be active when
        // this runs.
        var canvas = GameObject.Find("Canvas").transform;
        var star = Child(EffectsManager.instance.transform, "UIStar");
        star.SetActive(false);
        EffectsManager.instance.uiStar = star;

        Add<Popup_Legend>("Popup_Legend", canvas, l =>
        {
            l.gameObject.AddComponent<UIPopup>();
            // One Item child is made per legend; with three legends these are Item0, Item1 and
            // Item2. Every list built from items keeps that order, so index i in each list refers
            // to the same legend.
            var items = Enumerable.Range(0, GameDataManager.instance.Domain.legends.Length)
                .Select(i => Child(l.transform, "Item" + i).transform).ToList();
            l.itemList = items.Select(t =>
            {
                // Each item's progress bar gets its own Text label as a child.
                var bar = Child(t, "Progress").AddComponent<Progressor>();
                Label(bar.transform, "Text");
                return bar;
            }).ToList();
            l.videoButtonList = items.Select(t => Button(t, "VideoButton")).ToList();
            l.enoughButtonList = items.Select(t => Child(t, "Enough").AddComponent<Image>()).ToList();
            l.labelList = items.Select(t => Label(t, "Label")).ToList();
            l.incomeList = items.Select(t => Label(t, "Income")).ToList();
            l.totalEarnTxt = Label(l.transform, "TotalEarn");
            l.totalOfflineTxt = Label(l.transform, "TotalOffline");
            l.scroll = Child(l.transform, "Scroll").AddComponent<ScrollRect>();
            l.scroll.content = Child(l.scroll.transform, "Content").AddComponent<RectTransform>();
        });

        Add<Popup_Vip>("Popup_Vip", canvas, v =>
        {
            v.gameObject.AddComponent<UIPopup>();
            v.TitleText = Label(v.transform, "Title");
            v.IconImg = Child(v.transform, "Icon").AddComponent<Image>();
            v.DesText = Label(v.transform, "Des");
            v.AwardTypeImg = Child(v.transform, "AwardType").AddComponent<Image>();
            v.NumText = Label(v.transform, "Num");
            v.WatchBtn = Button(v.transform, "WatchButton");
            v.DiamondBtn = Button(v.transform, "DiamondButton");
            v.limitDesc = Label(v.transform, "Limit");
            // The title key comes from text and the description key from the next number: 100040
            // gives text_100040 and text_100041. The four entries therefore use keys from
            // text_100040 to text_100047.
            VipPopRes Res(VipType type, int text, string icon, string award) => new VipPopRes
            {
                type = type, title = "text_" + text, des = "text_" + (text + 1), icon = Art(icon), award = Art(award)
            };
            v.Res = new[]
            {
                Res(VipType.Bus, 100040, "bus", "award_money"),
                Res(VipType.VipCar, 100042, "vip_car", "award_money"),
                Res(VipType.CashSpeed, 100044, "cash_speed", "award_speed"),
                Res(VipType.Tuhao, 100046, "tuhao", "award_money"),
            };
        });

        // Makes a UIView under the canvas with category Transport and a ViewName matching its
        // GameObject's name, then lets setup add the view's own component.
        UIView View(string name, System.Action<GameObject> setup) => Add<UIView>(name, canvas, v =>
        {
            v.ViewCategory = "Transport";
            v.ViewName = name;
            setup(v.gameObject);
        });
        var mainMenu = View("MainMenu", go =>
            go.AddComponent<MainMenuView>().progressor = Child(go.transform, "DoubleEarn").AddComponent<Progressor>());
        var adView = View("AdView", go =>
        {
            // The ad view is hidden as soon as it is made, which leaves the main menu as the view
            // that shows.
            go.GetComponent<UIView>().Hide();
            var ad = go.AddComponent<AdView>();
            ad.progressor = Child(go.transform, "Progress").AddComponent<Progressor>();
            ad.WatchBtn = Button(go.transform, "WatchButton");
            ad.FreeBtn = Button(go.transform, "FreeButton");
            // Makes three watch-ad markers, Node1 to Node3.
            ad.watchAdNodes = Enumerable.Range(1, 3).Select(i => Picture(go.transform, "Node" + i).gameObject).ToArray();
            ad.limitDesc = Label(go.transform, "Limit");
        });
        Add<GraphController>("TransportGraphController", null, g =>
        {
            g.ControllerName = "TransportGraphController";
            g.Nodes = new List<UIView> { mainMenu, adView };
        });
    }
}
