/*
 * Shows a reward popup for one VIP offer type. Start and Init both build a lookup from VipType to
 * the inspector-assigned resources, keeping the first entry per type. Init then fills the title,
 * icon, description and amount for the chosen type. Accepting by reward ad or by diamonds calls
 * GetAward, which hides the popup and broadcasts a CustomMessage with the type and amount; closing
 * sends the same message with −1. Update tracks ad availability every frame and the limit notice
 * once per second.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.Utilities;
using System.Numerics;
using PassengerTransportTycoon;
using Doozy.Engine.UI;
using DG.Tweening;
using Doozy.Engine;

public class Popup_Vip : MonoBehaviour, RewardAdCallBack
{
    public Text TitleText;
    public Image IconImg;
    public Text DesText;
    public Image AwardTypeImg;
    public Text NumText;

    public UIButton WatchBtn;
    public UIButton DiamondBtn;

    public VipPopRes[] Res;

    private float timer;

    VipType _curType;

    /// <summary>
    /// Built lazily because Init can run before Start. Later duplicates of a type in Res are
    /// ignored.
    /// </summary>
    Dictionary<VipType, VipPopRes> _dic;

    BigInteger _awardNum;

    public Text limitDesc;

    void Start()
    {
        _dic = new Dictionary<VipType, VipPopRes>();
        foreach (var res in Res)
        {
            if (!_dic.ContainsKey(res.type))
            {
                _dic.Add(res.type, res);
            }
        }
        limitDesc.text = Config.TIP;
    }

    public void Init(VipType type,BigInteger num)
    {
        _curType = type;
        _awardNum = num;

        // Builds the lookup here only if Start has not run yet.
        if (_dic==null)
        {
            _dic = new Dictionary<VipType, VipPopRes>();
            foreach (var res in Res)
            {
                if (!_dic.ContainsKey(res.type))
                {
                    _dic.Add(res.type, res);
                }
            }
        }

        Debug.Log("当前类型:" + type);

        // A type with no entry in Res makes these lookups throw KeyNotFoundException.
        TitleText.text = TextManager.instance.getString(_dic[_curType].title);
        IconImg.sprite = _dic[_curType].icon;
        IconImg.SetNativeSize();
        DesText.text = TextManager.instance.getString(_dic[_curType].des);
        AwardTypeImg.sprite = _dic[_curType].award;
        AwardTypeImg.SetNativeSize();
        // CashSpeed shows fixed text instead of the amount.
        if (type==VipType.CashSpeed)
        {
            NumText.text = TextManager.instance.getString("text_695");
        }
        else
        {
            NumText.text = PassengerTransportTycoon.Global.serializeNumber(_awardNum);
        }
    }

    public void OnClose()
    {
        GetComponent<UIPopup>().Hide();
        // Sends −1 as the amount, whereas GetAward sends the stored award amount.
        Message.Send<CustomMessage>(new CustomMessage(_curType,-1));
        Debug.Log("show inter");
        // After closing, an interstitial appears only when the SDK allows one for "close_buff".
        if (TalteRix.GameSDK.getInstance().CanShowInterstitial("close_buff"))
        {
            AdManager.instance.ShowInter("close_buff", 2);
        }
    }

    public void OnWatchAd()
    {
        if (Config.DEBUG)
        {
            GetAward();
            return;
        }
        if (AdManager.instance.isRewardLoaded)
        {
            AdManager.instance.ShowRewardAd(this, GetAdType());
        }
    }

    public string GetAdType()
    {
        // Maps the current type to an ad placement. Any type not listed here uses POSITION_TUHAO.
        switch (_curType)
        {
            case VipType.Bus:
                return Config.POSITION_BUS;
            case VipType.VipCar:
                return Config.POSITION_VIP_CAR;
            case VipType.CashSpeed:
                return Config.POSITION_CASH_SPEED;
            default:
                return Config.POSITION_TUHAO;
        }
    }

    public void OnUseDiamond()
    {
        // The purchase goes through when the balance is at least the cost.
        if (GameDataManager.instance.Domain.currency.diamond >= Config.Ad_Cost_Diamond)
        {
            GameDataManager.instance.AddDiamond(-Config.Ad_Cost_Diamond);
            NetworkUtil.Instance.PostData(NetworkUtil.TYPE_CONSUMPTION, NetworkUtil.OPT_2);
            Debug.Log(11);
            GetAward();
        }
    }

    void Update()
    {
        if (AdManager.instance.isRewardLoaded)
        {
            WatchBtn.EnableButton();
        }
        else
        {
            WatchBtn.DisableButton();
        }

        timer += Time.deltaTime;
        if (timer >= 1)
        {
            timer = 0;
            if (AdManager.instance.GetGDTShowCount() >= Config.TOTAL_GDT_SHOW_COUNT)
            {
                limitDesc.transform.gameObject.SetActive(true);
            }
            else
            {
                limitDesc.transform.gameObject.SetActive(false);
            }
        }
    }


    public void GetAward()
    {
        GetComponent<UIPopup>().Hide();
        Message.Send<CustomMessage>(new CustomMessage(_curType,_awardNum));
    }

    public void WatchSuccess(int plf, string codeId)
    {
        GetAward();
        // The integer value of the VipType serves as the ad report id.
        NetworkUtil.Instance.PostAD((int)_curType, 1, 1, 0, plf, codeId);
    }

    public void WatchFailed(int opt, int errorCode, int plf, string codeId)
    {
        NetworkUtil.Instance.PostAD((int)_curType, 1, opt, errorCode, plf, codeId);
    }

    /// <summary>
    /// Message payload carrying the offer type and amount; OnClose sends −1 as the amount.
    /// </summary>
    public class CustomMessage : Message
    {
        public VipType Type;
        public BigInteger Num;

        public CustomMessage(VipType type, BigInteger num)
        {
            Type = type;
            Num = num;
        }
    }

}
