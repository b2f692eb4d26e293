/*
 * Loads and shows Google Mobile Ads rewarded ads, and turns an earned reward into either a timed
 * buff or a shop reward handled by AdsMgr. The first instance to start is kept in curMgr and owns
 * the current RewardedAd, and every static method works through it. LoadRewardedAd destroys any
 * held ad and requests a new one. A fresh load follows each earned reward and each close of the
 * current ad. Reward effects run in coroutines that wait 0.2 seconds first, and the shop path
 * passes the reward to AdsMgr.SPlayRewardAds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;

public class SampleAdsMgr : MonoBehaviour
{
    private string _adUnitId = "ca-app-pub-3940256099942544/5224354917";
    private RewardedAd _rewardedAd;
    private static SampleAdsMgr curMgr;

    public enum ADRewardType
    {
        AdAtkBuff,
        AdGoldBuff,
        AdExpBuff
    }
    //################################################################################
    public void Start()
    {
        if (curMgr != null)
        {
            GameObject.Destroy(gameObject);
        }
        else
        {
            curMgr = this;
        }

        // Makes the SDK raise its ad callbacks on Unity's main thread, so the handlers below can
        // touch Unity objects and start coroutines.
        MobileAds.RaiseAdEventsOnUnityMainThread = true;
        MobileAds.Initialize((InitializationStatus initStatus) =>
        {
        });

        // The load is requested right after Initialize is called, without waiting for its
        // completion callback.
        LoadRewardedAd();
    }


    //################################################################################
    /// <summary>
    /// Loads the ad.
    /// </summary>
    public static void LoadRewardedAd()
    {
        // Clean up the old ad before loading a new one.
        if (curMgr._rewardedAd != null)
        {
            // The old ad is released before its reference is replaced, so only one ad is held at a
            // time.
            curMgr._rewardedAd.Destroy();
            curMgr._rewardedAd = null;
        }

        Debug.Log("Loading the rewarded ad.");

        // create our request used to load the ad.
        var adRequest = new AdRequest();


        // send the request to load the ad.
        RewardedAd.Load(curMgr._adUnitId, adRequest,
            (RewardedAd ad, LoadAdError error) =>
            {
                // if error is not null, the load request failed.
                if (error != null || ad == null)
                {
                    // Nothing is retried on failure and _rewardedAd stays null. The ad-showing
                    // branches then do nothing until a later LoadRewardedAd call succeeds.
                    Debug.LogError("Rewarded ad failed to load an ad " +
                                   "with error : " + error);
                    return;
                }

                Debug.Log("Rewarded ad loaded with response : "
                          + ad.GetResponseInfo());

                curMgr._rewardedAd = ad;
                ad.OnAdFullScreenContentClosed += () =>
                {
                    // The identity check stops an ad that has already been replaced from starting
                    // another load. For example, a reward callback has already called
                    // LoadRewardedAd, which set _rewardedAd to null, so the later close of that ad
                    // does not load again.
                    if (curMgr._rewardedAd == ad)
                    {
                        LoadRewardedAd();
                    }
                };
            });
    }
    //################################################################################
    /// <summary>
    /// Shows the ad.
    /// </summary>
    public static void ShowRewardedAd(ADRewardType adRewardType)
    {
        // If no loaded ad can be shown, the request is dropped with no reward and no callback.
        if (curMgr._rewardedAd != null && curMgr._rewardedAd.CanShowAd())
        {
            curMgr._rewardedAd.Show((Reward reward) =>
            {
                MobileAds.RaiseAdEventsOnUnityMainThread = true;
                Debug.Log(String.Format("Rewarded ad rewarded the user. Type: {0}, amount: {1}.",
                  reward.Type,
                  reward.Amount));

                // The reward is applied through a coroutine on curMgr, after the 0.2 second wait,
                // rather than directly inside the SDK callback.
                curMgr.StartCoroutine(curMgr.adRewardCor(adRewardType));

                // This destroys the ad just shown and starts loading the next one.
                LoadRewardedAd();
            });
        }
    }
    //################################################################################
    IEnumerator adRewardCor(ADRewardType adRewardType)
    {
        yield return new WaitForSeconds(0.2f);
        // Each reward type maps to exactly one AdBuffMgr call. The type was fixed when
        // ShowRewardedAd was called.
        switch (adRewardType)
        {
            case ADRewardType.AdAtkBuff:
                AdBuffMgr.SOnAdBuffAttack();
                break;
            case ADRewardType.AdGoldBuff:
                AdBuffMgr.SOnAdBuffGold();
                break;
            case ADRewardType.AdExpBuff:
                AdBuffMgr.SOnAdBuffExp();
                break;
        }

    }

    //################################################################################
    public static void ShowRewardedShopAd(AdsMgr.eRewardType rewtype, int irewid)
    {
        // When shop entry 1 has a buyCnt of 1, the shop reward is granted without showing any ad.
        if (DataHandler.GetShop(1).buyCnt == 1)
        {
            curMgr.StartCoroutine(curMgr.adShopRewardCor(rewtype, irewid));
        }
        else
        {
            if (curMgr._rewardedAd != null && curMgr._rewardedAd.CanShowAd())
            {
                curMgr._rewardedAd.Show((Reward reward) =>
                {
                    MobileAds.RaiseAdEventsOnUnityMainThread = true;
                    Debug.Log(String.Format("Rewarded ad rewarded the user. Type: {0}, amount: {1}.",
                    reward.Type,
                    reward.Amount));

                    curMgr.StartCoroutine(curMgr.adShopRewardCor(rewtype, irewid));

                    LoadRewardedAd();
                });
            }
        }
    }
    IEnumerator adShopRewardCor(AdsMgr.eRewardType rewtype, int irewid)
    {
        yield return new WaitForSeconds(0.2f);
        // Hands the reward to AdsMgr, which finishes it as Success when the device is online and
        // as Fail otherwise.
        AdsMgr.SPlayRewardAds(rewtype, irewid);
    }
}
