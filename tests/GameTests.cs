/*
 * Checks presentation code against the running scene: audio playback, the sound and music settings
 * kept in PlayerPrefs, the options popup toggles, the facility info popup rows, and the floating
 * text and progress ring that track the bus on screen. Tests launch with Start, call handlers by
 * name through Run and advance time with EngineLoop, then read component state directly. Find is
 * shared with the other test classes through a static import and locates components among the
 * engine's objects.
 */
using System.Collections.Generic;
using System.Linq;
using Doozy.Engine.Progress;
using Doozy.Engine.Soundy;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Sound, options, facility info, floating text and progress ring.</summary>
public class GameTests : SceneTest
{
    /// <summary>
    /// Returns the component from the first object in EngineLoop.Objects that has one. Unity's bool
    /// conversion skips missing and destroyed components, and First throws when none matches, so a
    /// missing component fails the test at once.
    /// </summary>
    internal static T Find<T>() where T : Component =>
        EngineLoop.Objects.Select(o => o.GetComponent<T>()).First(c => c);

    /// <summary>
    /// GameObject.Find only sees active objects, so this lookup fails once the bus has been hidden.
    /// </summary>
    static Transform Bus => GameObject.Find("Bus").transform;

    void ShowOptions()
    {
        // A frame runs after activation so the assertions see the popup after its first update.
        Find<Popup_Option>().gameObject.SetActive(true);
        EngineLoop.RunFrame(Program.FrameTime);
    }

    [Fact]
    public void PlayAudioPlaysTheClipOfThatNameAndNothingWhileSoundIsOff()
    {
        Start();
        var source = Find<AudioManager>().audioSource;
        // The Money name plays the clip named money. soundConfig is read again on the next call
        // without a relaunch, so the second call plays nothing.
        Run("AudioManager.PlayAudio Money");
        Assert.Equal("money", Assert.Single(source.played).name);
        PlayerPrefs.SetInt("soundConfig", 0);
        Run("AudioManager.PlayAudio Money");
        Assert.Single(source.played);
    }

    [Fact]
    public void OptionsStartFromPlayerPrefsAndTheTogglesStoreAndMute()
    {
        // Set before Start so the launch reads it: music starts muted, while sound, left unset,
        // starts on.
        PlayerPrefs.SetInt("musicConfig", 0);
        Start();
        var option = Find<Popup_Option>();
        var music = Find<GameManager>().GetComponent<AudioSource>();
        Assert.True(music.mute);
        ShowOptions();
        Assert.True(option.soundToggle.IsOn);
        Assert.False(option.musicToggle.IsOn);
        Assert.True(option.musicOffImg.gameObject.activeSelf);
        Assert.False(option.musicOnImg.gameObject.activeSelf);

        // Argument 0 is the sound toggle and 1 the music toggle. The off callback writes 0 to its
        // PlayerPrefs key, mutes, and shows the off image; the on callback writes 1, unmutes, and
        // shows the on image.
        Run("Popup_Option.ToggleOffCallBack 0");
        Assert.Equal(0, PlayerPrefs.GetInt("soundConfig", 1));
        Assert.True(SoundyManager.IsMuted);
        Assert.True(option.soundOffImg.gameObject.activeSelf);
        Assert.False(option.soundOnImg.gameObject.activeSelf);
        Run("Popup_Option.ToggleOnCallBack 0", "Popup_Option.ToggleOnCallBack 1");
        Assert.False(SoundyManager.IsMuted);
        Assert.Equal(1, PlayerPrefs.GetInt("musicConfig", 0));
        Assert.False(music.mute);
        Assert.True(option.musicOnImg.gameObject.activeSelf);
        Run("Popup_Option.ToggleOffCallBack 1");
        Assert.True(music.mute);

        Run("Popup_Option.OnClose");
        Assert.False(option.gameObject.activeSelf);
    }

    [Fact]
    public void AStoredValueOtherThanOneCountsAsOff()
    {
        PlayerPrefs.SetInt("soundConfig", 2);
        PlayerPrefs.SetInt("musicConfig", -1);
        Start();
        Assert.True(Find<GameManager>().GetComponent<AudioSource>().mute);
        ShowOptions();
        Assert.False(Find<Popup_Option>().soundToggle.IsOn);
        Assert.False(Find<Popup_Option>().musicToggle.IsOn);
    }

    [Fact]
    public void InfoShowsTheFacilityWithARowPerChildAndSceneTwoFallsBack()
    {
        Start();
        var info = Find<Popup_Info>();
        string Row(int i, string path) => info.Container.GetChild(i).Find(path).GetComponent<Text>().text;
        Sprite Icon(int i) => info.Container.GetChild(i).Find("Icon_bg/Icon").GetComponent<Image>().sprite;

        // Facility 1 fills six rows: row 1 is titled 10 with +10%, and row 5 shows +200% with an
        // icon.
        Run("Popup_Info.Init 1");
        Assert.Equal("Bus Station", info.TitleText.text);
        Assert.Equal(6, info.Container.childCount);
        Assert.Equal("10", Row(1, "title"));
        Assert.Equal("+10%", Row(1, "add/add_text"));
        Assert.Equal("+200%", Row(5, "add/add_text"));
        Assert.NotNull(Icon(5));

        Run("Popup_Info.Init 2");
        // Rows are counted only after a frame, and by then only facility 2's three rows remain.
        EngineLoop.RunFrame(Program.FrameTime);
        Assert.Equal("Ticket Office", info.TitleText.text);
        Assert.Equal(3, info.Container.childCount);
        Assert.Equal("+25%", Row(1, "add/add_text"));

        // CurSceneIndex is static and outlives the test, so it is put back in finally even when an
        // assertion fails.
        GameConfigNew.CurSceneIndex = 2;
        try
        {
            // In scene 2, ids 6 and 2 still give every row an icon, and going back to facility 1
            // rebuilds all six rows with the last icon set.
            Run("Popup_Info.Init 6", "Popup_Info.Init 2");
            Assert.All(Enumerable.Range(0, 3), i => Assert.NotNull(Icon(i)));
            Run("Popup_Info.Init 1");
            EngineLoop.RunFrame(Program.FrameTime);
            Assert.Equal(6, info.Container.childCount);
            Assert.NotNull(Icon(5));
        }
        finally
        {
            GameConfigNew.CurSceneIndex = 1;
        }
    }

    [Fact]
    public void AnUnknownFacilityIdThrowsAndLeavesTheRows()
    {
        Start();
        var info = Find<Popup_Info>();
        Run("Popup_Info.Init 2");
        // An id with no entry throws KeyNotFoundException before the popup changes, so the title
        // and three rows of facility 2 remain.
        Assert.Throws<KeyNotFoundException>(() => Run("Popup_Info.Init 99"));
        Assert.Equal("Ticket Office", info.TitleText.text);
        Assert.Equal(3, info.Container.childCount);
    }

    [Fact]
    public void FloatingTextRisesOverTheBusFadesAndGoesBackToThePool()
    {
        Start();
        var particle = Find<ParticleText>();
        var rect = particle.GetComponent<RectTransform>();
        var label = particle.GetComponent<Text>();
        // A floating +100 is already showing over the bus after launch.
        Assert.Equal("+100", label.text);
        // The bus at (2, -1) under a camera 5 high and 16:9 wide: x 2/17.78 + 0.5 of 1080, less 540.
        Assert.Equal(121.5f, rect.anchoredPosition.x, 1);
        float y = rect.anchoredPosition.y;
        // Over the first 0.4 s the text rises at full opacity; by 0.9 s it is fading. By 2.4 s it
        // is deactivated but, as the bool check shows, not destroyed, so it stays available for
        // reuse.
        EngineLoop.Run(0.4f, Program.FrameTime);
        Assert.True(rect.anchoredPosition.y > y);
        Assert.Equal(1, label.color.a);
        EngineLoop.Run(0.5f, Program.FrameTime);
        Assert.True(label.color.a < 1);
        Assert.True(particle.gameObject.activeSelf);
        EngineLoop.Run(1.5f, Program.FrameTime);
        Assert.False(particle.gameObject.activeSelf);
        Assert.True(particle);

        particle.gameObject.SetActive(true);
        // Reusing the text resets its opacity to 1 and puts a plus sign before the value.
        particle.SetTextData("5", Bus, (RectTransform)GameObject.Find("Canvas").transform);
        Assert.Equal("+5", label.text);
        Assert.Equal(1, label.color.a);
        // Hiding its target makes the text deactivate itself on the next frame.
        Bus.gameObject.SetActive(false);
        EngineLoop.RunFrame(Program.FrameTime);
        Assert.False(particle.gameObject.activeSelf);
    }

    [Fact]
    public void ProgressRingFollowsShowsTheFillClearsWhenIdleAndHidesOutOfView()
    {
        Start();
        var ring = Find<CircleProgress>();
        var progressor = ring.GetComponent<Progressor>();
        var rect = ring.GetComponent<RectTransform>();
        Assert.Equal(121.5f, rect.anchoredPosition.x, 1);
        // The fill holds through 14 idle seconds and is cleared, with its background hidden, by
        // 15.5 seconds.
        Run("CircleProgress.OnProgressChanged 0.6");
        Assert.Equal(0.6f, progressor.Progress, 3);
        Assert.True(ring.progressBg.activeSelf);
        EngineLoop.Run(14, Program.FrameTime);
        Assert.Equal(0.6f, progressor.Progress, 3);
        EngineLoop.Run(1.5f, Program.FrameTime);
        Assert.Equal(0, progressor.Progress);
        Assert.False(ring.progressBg.activeSelf);

        // Same projection as the floating text: x 3 gives 3/17.78 + 0.5 = 0.66875 of 1080, which
        // is 722.25, less 540, giving 182.25.
        Bus.position = new Vector3(3, -1, 0);
        EngineLoop.RunFrame(Program.FrameTime);
        Assert.Equal(182.25f, rect.anchoredPosition.x, 1);
        // At x 20 the bus is off screen, so both images are disabled and the ring keeps its last
        // position instead of following; coming back into view enables the images again.
        Bus.position = new Vector3(20, -1, 0);
        EngineLoop.RunFrame(Program.FrameTime);
        Assert.False(ring.progressBg.GetComponent<Image>().enabled);
        Assert.False(ring.progressTarget.GetComponent<Image>().enabled);
        Assert.Equal(182.25f, rect.anchoredPosition.x, 1);
        Bus.position = new Vector3(3, -1, 0);
        EngineLoop.RunFrame(Program.FrameTime);
        Assert.True(ring.progressTarget.GetComponent<Image>().enabled);
    }
}
