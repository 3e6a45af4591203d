/*
 * Shows the offline earnings popup. Start sets the award to half the offline money for the stored
 * interval and shows it with the elapsed time and the maximum counted offline time. The player
 * claims it through getEarnMoney, either at multiplier 1 or tripled by spending diamonds or by a
 * successful reward ad. Update refreshes button states every frame and the limit notice once per
 * second. Disabling the popup clears the loader's offline flag.
 */
using Core.Utilities;
using Doozy.Engine;
using Doozy.Engine.UI;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

public class Popup_Offline : MonoBehaviour, RewardAdCallBack
{
    public Text offLineMoneyText;

    public Text desText;

    public Text maxOfflineTime;

    public UIButton AdGetButton;

    public UIButton DiamondButton;

    public Text limitDesc;

    /// <summary>
    /// The diamond price is read from config when the component is created.
    /// </summary>
    private int _diamondCost = PassengerTransportTycoon.Config.Ad_Cost_Diamond;

    /// <summary>
    /// Stored as a BigInteger, so the base award and its multiples can go past the 64-bit range.
    /// </summary>
    private BigInteger _willAwardNum = 0;

    private float timer;

    void Start()
    {
        // The base award is half of GetOfflineMoney. The ad and diamond paths pay three times
        // this, which is 1.5 times the full offline money.
        _willAwardNum = PassengerTransportTycoon.Global.GetOfflineMoney(GameDataManager.instance.OfflineInterval) / 2;
        offLineMoneyText.text = PassengerTransportTycoon.Global.serializeNumber(_willAwardNum);
        desText.text = TextManager.instance.getString("text_660") + " <color=red>"+ PassengerTransportTycoon.Global.TimeFormat(GameDataManager.instance.OfflineInterval) + "</color>";
        limitDesc.text = PassengerTransportTycoon.Config.TIP;

        // Converts extra offline hours to seconds and adds them to the configured cap. For
        // example, 2 extra hours with a 7200 s cap shows 14400 s.
        int max = GameDataManager.instance.GetTotalOfflineTime() * 60*60;
        maxOfflineTime.text = TextManager.instance.getString("text_100034") + PassengerTransportTycoon.Global.TimeFormat(max+ PassengerTransportTycoon.Config.Offline_Award_MaxTime);

    }

    // Update is called once per frame
    void Update()
    {
        if (AdManager.instance.isRewardLoaded)
        {
            AdGetButton.EnableButton();
        }
        else
        {
            AdGetButton.DisableButton();
        }

        timer += Time.deltaTime;
        if (timer >= 1)
        {
            timer = 0;
            // Shows the limit notice once the ad show count reaches the configured total.
            if (AdManager.instance.GetGDTShowCount() >= PassengerTransportTycoon.Config.TOTAL_GDT_SHOW_COUNT)
            {
                limitDesc.transform.gameObject.SetActive(true);
            }
            else
            {
                limitDesc.transform.gameObject.SetActive(false);
            }
        }



        // Needs strictly more diamonds than the cost; costDiamond checks the same condition.
        if (GameDataManager.instance.Domain.currency.diamond > _diamondCost)
        {
            DiamondButton.EnableButton();
        }
        else
        {
            DiamondButton.DisableButton();
        }
    }

    public void costDiamond()
    {
        if (GameDataManager.instance.Domain.currency.diamond > _diamondCost)
        {
            GameDataManager.instance.AddDiamond(-_diamondCost);
            NetworkUtil.Instance.PostData(NetworkUtil.TYPE_CONSUMPTION, NetworkUtil.OPT_1);

            // The diamond path pays triple, as the ad path does.
            getEarnMoney(3);
        }
    }

    public void WatchAd()
    {
        // In debug mode the ad is skipped and the triple reward is granted at once.
        if (PassengerTransportTycoon.Config.DEBUG)
        {
            getEarnMoney(3);
            return;
        }
        if (AdManager.instance.isRewardLoaded)
        {
            AdManager.instance.ShowRewardAd(this, PassengerTransportTycoon.Config.POSITION_OFFLINE);
        }
    }

    /// <summary>
    /// Plays the money effect, adds mul times the stored award and hides the popup.
    /// </summary>
    public void getEarnMoney(int mul = 1)
    {
        EffectsManager.instance.SpawnBoomAward(BoomAwardType.Money);
        GameDataManager.instance.AddMoney(_willAwardNum*mul);
        GetComponent<UIPopup>().Hide();
    }


    public void WatchSuccess(int plf, string codeId)
    {
        getEarnMoney(3);
        NetworkUtil.Instance.PostAD(4, 1, 1, 0, plf, codeId);
    }

    public void WatchFailed(int opt, int errorCode, int plf, string codeId)
    {
        Debug.Log("播放失败");
        NetworkUtil.Instance.PostAD(4, 1, opt, errorCode, plf, codeId);
    }

    /// <summary>
    /// Clears LoadK's flag whenever the popup is disabled, whichever way it was closed.
    /// </summary>
    private void OnDisable()
    {
        LoadK.Instance.isShowOffline = false;
    }
}
