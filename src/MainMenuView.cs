using Doozy.Engine.Progress;
using PassengerTransportTycoon;
using UnityEngine;

/// <summary>
/// The main menu ("Transport"/"MainMenu" view); its bar shows the double earnings left.
/// </summary>
public class MainMenuView : MonoBehaviour
{
    public Progressor progressor;

    void Start()
    {
        resetProgressor();
    }

    /// <summary>
    /// As AdView's bar: the max is the time rounded up to whole Double_Earn_Intervals.
    /// </summary>
    public void resetProgressor()
    {
        DoubleEarnDomain doubleEarn = GameDataManager.instance.Domain.doubleEarn;
        float total = (float)System.Math.Ceiling(doubleEarn.time / Config.Double_Earn_Interval);
        progressor.SetMax(total * Config.Double_Earn_Interval);
        progressor.SetValue(doubleEarn.time);
    }
}
