using UnityEngine;

/// <summary>
/// What Popup_Vip shows for one boost type: the title and description string keys and the icon
/// and award sprites.
/// </summary>
[System.Serializable]
public class VipPopRes
{
    public VipType type;
    public string title;
    public string des;
    public Sprite icon;
    public Sprite award;
}
