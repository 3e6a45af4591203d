/*
 * Plays one-shot clips by AudioName through one AudioSource, using a table built from the
 * inspector's AudioRes array, and stays silent while the soundConfig preference is 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
    public AudioRes[] AudioRes;

    public UnityEngine.AudioSource audioSource;
    public GameObject AudioParent;
    public static AudioManager Instance;

    Dictionary<AudioName, AudioClip> m_audioDic;
    private void Start()
    {
        Instance = this;
        m_audioDic = new Dictionary<AudioName, AudioClip>();
        foreach (var item in this.AudioRes)
        {
            m_audioDic.Add(item.name, item.clip);
        }
    }
    public void PlayAudio(AudioName name)
    {
        // A missing preference defaults to 1, so sound plays until the preference is set to 0.
        if (PlayerPrefs.GetInt("soundConfig", 1) == 0)
        {
            return;
        }
        audioSource.PlayOneShot(m_audioDic[name]);
    }
}
