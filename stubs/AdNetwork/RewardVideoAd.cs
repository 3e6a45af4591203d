// Stand-in for the reward-video ad networks the game shows ads from: csj (Pangle) and gdt
// (Tencent's Youlianghui). An ad is loaded for a code id and shown once: it reports its impression
// and the reward, or a failure with an error code when it was not loaded or has expired.
using System;
using UnityEngine;

namespace AdNetwork
{
    public enum Platform
    {
        Csj = 1,
        Gdt = 2,
    }

    public class RewardVideoAd
    {
        /// <summary>How long a loaded ad stays valid, in game seconds.</summary>
        public const float ExpireTime = 30 * 60;

        public const int ErrorNotLoaded = 40001;
        public const int ErrorExpired = 40002;

        public readonly Platform platform;
        public readonly string codeId;
        private float loadedAt = -1;

        public RewardVideoAd(Platform platform, string codeId)
        {
            this.platform = platform;
            this.codeId = codeId;
        }

        public void Load(Action onLoaded)
        {
            loadedAt = Time.time;
            Debug.Log("[ad] " + platform + " reward video loaded (" + codeId + ")");
            onLoaded();
        }

        /// <summary>The ad is used up by showing it, whether it plays or fails.</summary>
        public void Show(Action onShown, Action onReward, Action<int> onFailed)
        {
            int error = loadedAt < 0 ? ErrorNotLoaded : Time.time - loadedAt > ExpireTime ? ErrorExpired : 0;
            loadedAt = -1;
            if (error != 0)
            {
                Debug.Log("[ad] " + platform + " reward video failed, error " + error);
                onFailed(error);
                return;
            }
            Debug.Log("[ad] " + platform + " reward video shown and watched to the end");
            onShown();
            onReward();
        }
    }
}
