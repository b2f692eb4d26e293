// Stand-in for the Google Mobile Ads SDK (not available here): a rewarded ad loads at once and Show reports its reward at once; nothing is shown.
using System;

namespace GoogleMobileAds.Api
{
    public class InitializationStatus
    {
    }

    public class AdRequest
    {
    }

    public class LoadAdError
    {
        public string GetMessage() { return "No ad"; }

        public override string ToString() { return GetMessage(); }
    }

    public class ResponseInfo
    {
        public override string ToString() { return "stand-in ad response"; }
    }

    public class Reward
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public static class MobileAds
    {
        public static bool RaiseAdEventsOnUnityMainThread { get; set; }

        public static void Initialize(Action<InitializationStatus> initCompleteAction)
        {
            initCompleteAction?.Invoke(new InitializationStatus());
        }
    }

    public class RewardedAd
    {
        private bool m_Destroyed;
        private bool m_Shown;

        public event Action OnAdFullScreenContentClosed;

        public static void Load(string adUnitId, AdRequest request, Action<RewardedAd, LoadAdError> adLoadCallback)
        {
            adLoadCallback(new RewardedAd(), null);
        }

        // An ad can be shown once, until it is destroyed.
        public bool CanShowAd()
        {
            return !m_Destroyed && !m_Shown;
        }

        public void Show(Action<Reward> userRewardEarnedCallback)
        {
            m_Shown = true;
            userRewardEarnedCallback?.Invoke(new Reward { Type = "Reward", Amount = 1 });
            OnAdFullScreenContentClosed?.Invoke();
        }

        public ResponseInfo GetResponseInfo()
        {
            return new ResponseInfo();
        }

        public void Destroy()
        {
            m_Destroyed = true;
        }
    }
}
