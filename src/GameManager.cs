using Doozy.Engine;
using Doozy.Engine.UI;
using UnityEngine;

/// <summary>
/// The game's root object; its AudioSource plays the music. It applies the boosts claimed in
/// Popup_Vip.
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

    void OnEnable()
    {
        Message.AddListener<Popup_Vip.CustomMessage>(OnVipMessage);
    }

    void OnDisable()
    {
        Message.RemoveListener<Popup_Vip.CustomMessage>(OnVipMessage);
    }

    /// <summary>
    /// CashSpeed is the double-earn boost; the other offers pay their amount. -1: declined.
    /// </summary>
    void OnVipMessage(Popup_Vip.CustomMessage message)
    {
        if (message.Num < 0)
        {
            return;
        }
        if (message.Type == VipType.CashSpeed)
        {
            AdManager.instance.AddDoubleEarn();
            UIView.GetViews("Transport", "MainMenu")[0]
                .GetComponent<MainMenuView>().resetProgressor();
        }
        else
        {
            GameDataManager.instance.AddMoney(message.Num, false, true);
            EffectsManager.instance.SpawnBoomAward(BoomAwardType.Money);
        }
    }
}
