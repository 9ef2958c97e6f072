// Stand-in for the game's ad manager: no ad network is reached. It says which ad it was asked to
// show; a rewarded video is ready unless the host sets videoReady to false.
using System;

public class AdsManagerCustom
{
    public static AdsManagerCustom instance = new AdsManagerCustom();
    public bool videoReady = true;

    public void ShowUnityInterstitialAd() { Console.WriteLine("Ad: Unity interstitial shown"); }
    public void showAdmobInterstitial() { Console.WriteLine("Ad: AdMob interstitial shown"); }

    public bool ShowUnityAds_RewardedVideo(Action reward)
    {
        if (!videoReady) return false;
        Console.WriteLine("Ad: rewarded video played");
        reward();
        return true;
    }
}
