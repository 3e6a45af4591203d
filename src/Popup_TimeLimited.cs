/*
 * Shows the current time-limited task. Init must run first: it caches the saved task state and its
 * config entry, then fills the countdown, description, progress target and reward. Update calls
 * updateUI each frame to refresh time and progress, enable claiming once the value meets the
 * target, and hide the popup if time runs out before completion. GetAward pays money or diamonds
 * times a multiplier, ends the task and hides the popup; the ad path pays triple.
 */
using Core.Utilities;
using Doozy.Engine;
using Doozy.Engine.Progress;
using Doozy.Engine.UI;
using PassengerTransportTycoon;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

public class Popup_TimeLimited : MonoBehaviour, RewardAdCallBack
{
    public Text TimeText;

    public Text TaskText;

    public Progressor Progressor;

    public GameObject AwardGO;

    public UIButton GetAwardBtn;

    public UIButton AdAwardBtn;

    Transform _moneyImage;

    Transform _diamondImage;

    Text _awardText;

    TimeLimitedDomain _domain;

    TimeLimitedTaskData _config;

    /// <summary>
    /// Finds the reward icons and text under AwardGO by child name once, before Init uses them.
    /// </summary>
    void Awake()
    {
        _moneyImage = AwardGO.transform.Find("Image1");
        _diamondImage = AwardGO.transform.Find("Image2");
        _awardText = AwardGO.transform.Find("Text").GetComponent<Text>();
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        updateUI();
    }

    public void OnClose()
    {
        GetComponent<UIPopup>().Hide();
    }

    public void Init()
    {
        _domain = GameDataManager.instance.Domain.timeLimited;
        _config = GameConfigManager.instance.GetTimeLimitedTaskById(_domain.id);

        // The cast to long drops any fractional seconds.
        TimeText.text = PassengerTransportTycoon.Global.TimeFormatNoWord((long)_domain.timeLeft);

        // The target comes from the task id and base value and is inserted into the config's
        // format string.
        TaskText.text = string.Format(_config.des, PassengerTransportTycoon.Global.GetTimeLimitedTargetValue(_domain.id, _config.targetBase));

        Progressor.SetMax(PassengerTransportTycoon.Global.GetTimeLimitedTargetValue(_domain.id, _config.targetBase));
        Progressor.SetValue(_domain.value);
        Debug.Log("_domain.value:" + _domain.value);
        // Both claim buttons stay disabled until the value reaches the target. Here the ad button
        // is enabled without checking whether an ad is loaded; updateUI rechecks that on the next
        // frame.
        if (_domain.value < PassengerTransportTycoon.Global.GetTimeLimitedTargetValue(_domain.id, _config.targetBase))
        {
            GetAwardBtn.DisableButton();
            AdAwardBtn.DisableButton();
        }
        else
        {
            GetAwardBtn.EnableButton();
            AdAwardBtn.EnableButton();
        }


        // awardType 0 is money and shows in serialized number format; any other type shows the
        // diamond icon and a plain number.
        if (_config.awardType == 0)
        {
            _moneyImage.gameObject.SetActive(true);
            _diamondImage.gameObject.SetActive(false);
            _awardText.text = PassengerTransportTycoon.Global.serializeNumber(PassengerTransportTycoon.Global.GetTimeLimitedAward(_domain.id, _config.awardBase));
        }
        else
        {
            _moneyImage.gameObject.SetActive(false);
            _diamondImage.gameObject.SetActive(true);
            _awardText.text = PassengerTransportTycoon.Global.GetTimeLimitedAward(_domain.id, _config.awardBase).ToString();
        }
    }

    void updateUI()
    {
        TimeText.text = PassengerTransportTycoon.Global.TimeFormatNoWord((long)_domain.timeLeft);
        Progressor.SetValue(_domain.value);

        // Time expiry is checked only while the task is unfinished, so a completed task stays open
        // for claiming after the countdown ends.
        if (_domain.value < PassengerTransportTycoon.Global.GetTimeLimitedTargetValue(_domain.id, _config.targetBase))
        {
            GetAwardBtn.DisableButton();
            AdAwardBtn.DisableButton();
            if (_domain.timeLeft <= 0)
            {
                GetComponent<UIPopup>().Hide();
            }
        }
        else
        {
            GetAwardBtn.EnableButton();
            if (AdManager.instance.isRewardLoaded)
            {
                AdAwardBtn.EnableButton();
            }
            else
            {
                AdAwardBtn.DisableButton();
            }
        }
    }

    public void GetAward(int mul = 1)
    {
        if (_config.awardType == 0)
        {
            EffectsManager.instance.SpawnBoomAward(BoomAwardType.Money);
            GameDataManager.instance.AddMoney(PassengerTransportTycoon.Global.GetTimeLimitedAward(_domain.id, _config.awardBase)* mul,false,true);
        }
        else if (_config.awardType == 1)
        {
            EffectsManager.instance.SpawnBoomAward(BoomAwardType.Diamond);
            // The award is cast to int before the multiply, so the diamond amount must fit in an
            // int.
            GameDataManager.instance.AddDiamond((int)PassengerTransportTycoon.Global.GetTimeLimitedAward(_domain.id, _config.awardBase)* mul);
        }

        // Ends the task after either branch, and also when awardType is neither 0 nor 1.
        GameDataManager.instance.EndTimeLimitedTask();
        GetComponent<UIPopup>().Hide();

    }


    public void WatchAd()
    {
        if (PassengerTransportTycoon.Config.DEBUG)
        {
            GetAward(3);
            return;
        }
        if (AdManager.instance.isRewardLoaded)
        {
            AdManager.instance.ShowRewardAd(this, PassengerTransportTycoon.Config.POSITION_TIME_LIMITED);
        }
        
    }

    public void WatchSuccess(int plf, string codeId)
    {
        GetAward(3);
        // 201 is this popup's ad report id, used on both success and failure.
        NetworkUtil.Instance.PostAD(201, 1, 1, 0, plf, codeId);
        AdManager.SendUmengEvent("TimeLimited_WatchSuccess");
    }

    public void WatchFailed(int opt,int errorCode, int plf,string codeId)
    {
        Debug.Log("播放失败");
        NetworkUtil.Instance.PostAD(201, 1, opt, errorCode, plf, codeId);
    }

}
