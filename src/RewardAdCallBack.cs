/// <summary>
/// Hears how a reward video shown by AdManager ended: plf is the ad platform and codeId the ad's
/// code id.
/// </summary>
public interface RewardAdCallBack
{
    void WatchSuccess(int plf, string codeId);

    void WatchFailed(int opt, int errorCode, int plf, string codeId);
}
