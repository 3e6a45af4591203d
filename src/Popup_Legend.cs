/*
 * Shows a legend popup with per-entry video-watch progress. RefreshList reads each legend record
 * from saved data and sets the progress bars, labels and income text. It swaps the video button
 * for a completed marker once the watch count reaches the total. OnAdClick stores the clicked
 * entry, so the ad callbacks credit, save, report and refresh that entry. Update rechecks ad
 * availability and the totals once per second.
 */
using Core.Utilities;
using Doozy.Engine;
using Doozy.Engine.Progress;
using Doozy.Engine.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class Popup_Legend : MonoBehaviour, RewardAdCallBack
{
    public List<Progressor> itemList;

    public List<UIButton> videoButtonList;

    public List<Image> enoughButtonList;

    public List<Text> labelList;

    public List<Text> incomeList;
    
    public Text totalEarnTxt;

    public Text totalOfflineTxt;

    public ScrollRect scroll;

    /// <summary>
    /// Index of the entry whose ad is being shown. Only OnAdClick sets it, and WatchSuccess and
    /// WatchFailed both read it.
    /// </summary>
    private int _curIndex = 0;

    void Start()
    {
        RefreshList();
        totalEarnTxt.text = string.Format(TextManager.instance.getString("text_100023"), GameDataManager.instance.GetTotalEarn());
        SetTotalOffline();
        // Resets the scroll content to its origin so the list opens at the start.
        scroll.content.localPosition = Vector2.zero;
    }

    void SetTotalOffline()
    {
        // Integer division turns the offline cap from seconds into whole hours: 7200 gives 2 and
        // 5400 gives 1.
        int max = PassengerTransportTycoon.Config.Offline_Award_MaxTime / 60 / 60;
        if (GameDataManager.instance.GetTotalOfflineTime()>0)
        {
            // When extra offline hours exist, the value becomes the string "max+extra", for
            // example "2+3".
            totalOfflineTxt.text = string.Format(TextManager.instance.getString("text_100012"),max+"+" + GameDataManager.instance.GetTotalOfflineTime());
        }
        else
        {
            totalOfflineTxt.text = string.Format(TextManager.instance.getString("text_100012"),max);
        }
    }

    void RefreshList()
    {
        // The count comes from itemList, so legends and every parallel list need at least that
        // many entries.
        for (int i=0;i<itemList.Count;i++)
        {
            LegendDomain data = GameDataManager.instance.Domain.legends[i];
            // The float cast makes 3 of 5 give 0.6 instead of integer 0.
            float progress = (float)data.watchVideoCount/data.totalCount;
            if (progress>=1)
            {
                hideVideoButton(i);
                // Type 2 entries send UnlockVip on every refresh in which they are complete, not
                // only the first time.
                if (data.type==2)
                {
                    GameEventMessage.SendEvent("UnlockVip");
                }
            }
            else
            {
                showVideoButton(i);
            }
            labelList[i].text = string.Format(TextManager.instance.getString("text_100016"), data.totalCount);
            itemList[i].SetValue(progress);
            itemList[i].transform.Find("Text").GetComponent<Text>().text = data.watchVideoCount + "/" + data.totalCount;
            if (data.type==1)
            {
                incomeList[i].text = string.Format(TextManager.instance.getString("text_100015"), data.earn);
            }
            else
            {
                incomeList[i].text = string.Format(TextManager.instance.getString("text_100026"), data.earn);
            }
        }
    }

    void hideVideoButton(int index)
    {
        videoButtonList[index].gameObject.SetActive(false);
        enoughButtonList[index].gameObject.SetActive(true);
        // Marks the legend as collected and saves. This runs for each completed entry on every
        // refresh.
        GameDataManager.instance.Domain.legends[index].isGet = true;
        GameDataManager.instance.SaveData();
    }

    void showVideoButton(int index)
    {
        videoButtonList[index].gameObject.SetActive(true);
        enoughButtonList[index].gameObject.SetActive(false);
    }

    public void OnClose()
    {
        GetComponent<UIPopup>().Hide();
    }

    public void OnAdClick(int index)
    {
        _curIndex = index;
        AdManager.instance.ShowRewardAd(this, PassengerTransportTycoon.Config.POSITION_LEGEND);
    }

    public void WatchSuccess(int plf,string codeId)
    {
        GameDataManager.instance.Domain.legends[_curIndex].watchVideoCount++;
        GameDataManager.instance.SaveData();
        // The report id is 301 plus the entry index, so entry 0 reports 301 and entry 2 reports
        // 303. WatchFailed uses the same id.
        NetworkUtil.Instance.PostAD(301+_curIndex,1, 1, 0, plf, codeId);
        RefreshList();
    }

    public void WatchFailed(int opt, int errorCode, int plf, string codeId)
    {
        NetworkUtil.Instance.PostAD(301 + _curIndex, 1, opt, errorCode, plf, codeId);
    }

    float _updateTimer = 0f;
    // Update is called once per frame
    void Update()
    {
        _updateTimer += Time.deltaTime;
        // Runs once per second. Ad buttons are enabled only while a reward ad is loaded, and the
        // totals are re-read so the text follows the saved data.
        if (_updateTimer >= 1)
        {
            _updateTimer = 0;


            if (AdManager.instance.isRewardLoaded)
            {
                for (int i = 0; i < videoButtonList.Count; i++)
                {
                    videoButtonList[i].EnableButton();
                }
            }
            else
            {
                for (int i = 0; i < videoButtonList.Count; i++)
                {
                    videoButtonList[i].DisableButton();
                }
            }
            totalEarnTxt.text = string.Format(TextManager.instance.getString("text_100023"), GameDataManager.instance.GetTotalEarn());
            SetTotalOffline();
        }
    }
}
