using PassengerTransportTycoon;
using UnityEngine;

/// <summary>
/// The loading step: at start it shows the offline-earnings popup when there is money to award.
/// </summary>
public class LoadK : MonoBehaviour
{
    public static LoadK Instance;

    public GameObject offlinePopup;

    //离线弹窗显示中
    public bool isShowOffline;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (!isShowOffline && Global.GetOfflineMoney(GameDataManager.instance.OfflineInterval) / 2 > 0)
        {
            isShowOffline = true;
            offlinePopup.SetActive(true);
        }
    }
}
