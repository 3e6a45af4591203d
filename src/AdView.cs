/*
 * Drives the double-earnings panel: a progressor shows the remaining double-earn time, rounded up
 * to whole intervals, and a row of nodes marks where the current grant count falls in a cycle of
 * three. On task 18, while a PlayerPrefs flag is unset, the first grant is free. Every other grant
 * goes through a rewarded ad whose success callback grants it. Both paths call
 * AdManager.AddDoubleEarn, then refresh this panel's progressor and the main menu's. WatchAd reads
 * the flag that OnShow loads.
 */
using Core.Utilities;
using DG.Tweening;
using Doozy.Engine.Nody;
using Doozy.Engine.Progress;
using Doozy.Engine.UI;
using PassengerTransportTycoon;
using UnityEngine;
using UnityEngine.UI;

public class AdView : MonoBehaviour, RewardAdCallBack
{
    public Progressor progressor;

    public UIButton WatchBtn;

    public UIButton FreeBtn;

    public GameObject[] watchAdNodes;

    /// <summary>
    /// Cached in Start; both the progressor maximum and the lit nodes are derived from its time and
    /// count.
    /// </summary>
    private DoubleEarnDomain _deDomain;

    public Text limitDesc;

    /// <summary>
    /// In-memory copy of the PlayerPrefs flag: 0 until the free grant is taken, then 1.
    /// </summary>
    private int _isFirst;

    /// <summary>
    /// Accumulates frame time so that the limit-text check in Update runs about once per second.
    /// </summary>
    private float timer;

    // Start is called before the first frame update
    void Start()
    {
        _deDomain = GameDataManager.instance.Domain.doubleEarn;
        resetProgressor(true);
        limitDesc.text = Config.TIP;
    }

    public void OnShow()
    {
        _isFirst = PlayerPrefs.GetInt("_isFirstDoubleAd", 0);
        Debug.Log("_isFirst:" + _isFirst);
        // The free button replaces the watch button only on task 18 while the free grant is
        // unused; every other case shows the watch button.
        if (GameDataManager.instance.Domain.newTask.id != 0 &&
            GameDataManager.instance.Domain.newTask.id == 18 && _isFirst == 0)
        {
            FreeBtn.gameObject.SetActive(true);
            WatchBtn.gameObject.SetActive(false);
        }
        else
        {
            FreeBtn.gameObject.SetActive(false);
            WatchBtn.gameObject.SetActive(true);
        }
        
    }

    void resetProgressor(bool isFirst = false)
    {
        // Rounds the remaining time up to a whole number of intervals. Example with an interval of
        // 1800: time 2500 leaves 700, so floor(1.39)+1 = 2 and the maximum is 3600; time 3600
        // gives exactly 2 and also 3600; time 0 gives a maximum of 0.
        float total = _deDomain.time % Config.Double_Earn_Interval > 0
            ? Mathf.Floor(_deDomain.time / Config.Double_Earn_Interval) + 1
            : Mathf.Floor(_deDomain.time / Config.Double_Earn_Interval);
        progressor.SetMax(total * Config.Double_Earn_Interval);
        progressor.SetValue(_deDomain.time);
        // Every node is hidden first, so each branch below starts from an empty row.
        for (var i = 0; i < watchAdNodes.Length; i++)
        {
            watchAdNodes[i].SetActive(false);
        }

        if (isFirst)
        {
            if (_deDomain.count % 3 == 0)
            {
                for (var i = 0; i < watchAdNodes.Length; i++)
                {
                    // Copying i into idx gives each delayed callback its own index instead of the
                    // shared loop variable.
                    var idx = i;
                    DOTween.Sequence().AppendInterval(2f).AppendCallback(() =>
                    {
                        watchAdNodes[idx].SetActive(false);
                    });
                }
            }
        }
        else
        {
            if (_deDomain.count > 0)
            {
                // Lights (count-1)%3+1 nodes: a count of 4 lights one node, 5 lights two, 6 lights
                // three. This needs at least three entries in watchAdNodes.
                for (var i = 0; i <= (_deDomain.count - 1) % 3; i++)
                {
                    watchAdNodes[i].SetActive(true);
                }

                // At each multiple of three the full row stays visible for one second, then a
                // delayed sequence hides every node.
                if (_deDomain.count % 3 == 0)
                {
                    for (var i = 0; i < watchAdNodes.Length; i++)
                    {
                        var idx = i;
                        DOTween.Sequence().AppendCallback(() =>
                        {
                            watchAdNodes[idx].SetActive(false);
                        }).SetDelay(1f);
                    }
                }
            }
        }
    }


    void Update()
    {
        // Nothing is refreshed while the view is hidden.
        if (GetComponent<UIView>().IsHidden)
        {
            return;
        }

        if (_deDomain.time > 0)
        {
            progressor.SetValue(_deDomain.time);
        }
        else
        {
            if (progressor.Value != 0)
                progressor.SetValue(0);
        }


        if (AdManager.instance.isRewardLoaded)
        {
            WatchBtn.EnableButton();
        }
        else
        {
            WatchBtn.DisableButton();
        }

        timer += Time.deltaTime;
        if (timer >= 1f)
        {
            timer = 0f;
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

    public void WatchAd()
    {
        EffectsManager.instance.ShowUIStarEffect(WatchBtn.RectTransform, true);
        // The free path stores the flag in memory and in PlayerPrefs before granting, so later
        // clicks take the ad path. It then refreshes both progressors and moves the graph to the
        // MainMenu node.
        if (GameDataManager.instance.Domain.newTask.id != 0 &&
            GameDataManager.instance.Domain.newTask.id == 18 && _isFirst == 0)
        {
            _isFirst = 1;
            PlayerPrefs.SetInt("_isFirstDoubleAd", 1);
            Debug.Log("save _isFirst:" + _isFirst);
            AdManager.instance.AddDoubleEarn();
            resetProgressor();
            UIView.GetViews("Transport", "MainMenu")[0]
                .GetComponent<MainMenuView>().resetProgressor();
            GraphController.Get("TransportGraphController").GoToNodeByName("MainMenu");
        }
        else
        {
            // In debug the ad is requested even when none is reported loaded; otherwise a click
            // without a loaded ad does nothing.
            if (Config.DEBUG)
            {
                AdManager.instance.ShowRewardAd(this, Config.POSITION_DOUBLE_INCOME);
            }
            else
            {
                if (AdManager.instance.isRewardLoaded)
                {
                    AdManager.instance.ShowRewardAd(this, Config.POSITION_DOUBLE_INCOME);
                }
            }
        }
    }

    public void WatchSuccess(int plf, string codeId)
    {
        AdManager.instance.AddDoubleEarn();
        resetProgressor();
        NetworkUtil.Instance.PostAD(5, 1, 1, 0, plf, codeId);
        UIView.GetViews("Transport", "MainMenu")[0]
            .GetComponent<MainMenuView>().resetProgressor();
    }

    /// <summary>
    /// Only reports the failure; there is no grant and no view refresh.
    /// </summary>
    public void WatchFailed(int opt, int errorCode, int plf, string codeId)
    {
        Debug.Log("广告展示失败");
        NetworkUtil.Instance.PostAD(5, 1, opt, errorCode, plf, codeId);
    }
}
