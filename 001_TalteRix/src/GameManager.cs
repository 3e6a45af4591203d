using UnityEngine;

/// <summary>
/// The game's root object; its AudioSource plays the music.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    void Awake()
    {
        instance = this;
        // The music starts as Popup_Option stored it: any value other than 1 is off.
        GetComponent<AudioSource>().mute = PlayerPrefs.GetInt("musicConfig", 1) != 1;
    }
}
