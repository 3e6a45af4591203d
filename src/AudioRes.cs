using System;
using UnityEngine;

/// <summary>
/// The sounds the game plays.
/// </summary>
public enum AudioName
{
    Click,
    Money,
    Diamond,
    Upgrade,
}

[Serializable]
public class AudioRes
{
    public AudioName name;
    public AudioClip clip;
}
