/*
 * Runs the sound and music settings popup. Start reads both flags from PlayerPrefs, defaulting to
 * 1, and sets the toggles. The on and off callbacks store the new value, swap the on and off
 * icons, and mute or unmute. A type of 0 selects sound; any other value selects music.
 */
using UnityEngine;
using Doozy.Engine.Soundy;
using Core.Utilities;
using Doozy.Engine.UI;
using UnityEngine.UI;

public class Popup_Option : MonoBehaviour
{
    private int m_soundConfig = 1;
    private int m_musicConfig = 1;

    public Image soundOnImg;

    public Image soundOffImg;

    public Image musicOnImg;

    public Image musicOffImg;

    public UIToggle soundToggle;

    public UIToggle musicToggle;

    void Start()
    {
        m_soundConfig = PlayerPrefs.GetInt("soundConfig", m_soundConfig);
        m_musicConfig = PlayerPrefs.GetInt("musicConfig", m_musicConfig);


        // Any stored value other than 1 is normalised to 0 and treated as off.
        if (m_soundConfig == 1) soundToggle.ToggleOn();
        else
        {
            m_soundConfig = 0;
            soundToggle.ToggleOff();
        }
        if (m_musicConfig == 1) musicToggle.ToggleOn();
        else
        {
            m_musicConfig = 0;
            musicToggle.ToggleOff();
        }
    }

    public void ToggleOnCallBack(int type)
    {
        if (type == 0)
        {
            m_soundConfig = 1;
            // Saved at once, so the choice persists across sessions.
            PlayerPrefs.SetInt("soundConfig", m_soundConfig);
            soundOnImg.gameObject.SetActive(true);
            soundOffImg.gameObject.SetActive(false);
            // Sound effects use SoundyManager's global mute; music uses the AudioSource on the
            // GameManager object.
            SoundyManager.UnmuteAllSounds();
        }
        else
        {
            m_musicConfig = 1;
            PlayerPrefs.SetInt("musicConfig", m_musicConfig);
            musicOnImg.gameObject.SetActive(true);
            musicOffImg.gameObject.SetActive(false);
            GameManager.instance.GetComponent<AudioSource>().mute = false;
        }
    }

    public void ToggleOffCallBack(int type)
    {
        if (type == 0)
        {
            m_soundConfig = 0;
            PlayerPrefs.SetInt("soundConfig", m_soundConfig);
            soundOnImg.gameObject.SetActive(false);
            soundOffImg.gameObject.SetActive(true);
            SoundyManager.MuteAllSounds();
        }
        else
        {
            m_musicConfig = 0;
            PlayerPrefs.SetInt("musicConfig", m_musicConfig);
            musicOnImg.gameObject.SetActive(false);
            musicOffImg.gameObject.SetActive(true);
            GameManager.instance.GetComponent<AudioSource>().mute = true;
        }
    }

    public void OnClose()
    {
        GetComponent<UIPopup>().Hide();
    }
}
