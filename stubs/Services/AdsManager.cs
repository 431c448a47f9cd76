// Stand-in for the ad service (the ads SDKs: banner and interstitial ads). It shows nothing: each call prints
// what it would do and keeps that state for a test to read.
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    public bool IsInitialized { get; private set; }
    public bool IsBannerShown { get; private set; }
    public int InterstitialsShown { get; private set; }

    public void InitializeSDKs()
    {
        IsInitialized = true;
        Debug.Log("AdsManager: Initialize ad SDKs");
    }

    public void ShowBanner(bool p_show)
    {
        IsBannerShown = p_show;
        Debug.Log("AdsManager: " + (p_show ? "Show" : "Hide") + " banner");
    }

    public void ShowInterstitial()
    {
        InterstitialsShown++;
        Debug.Log("AdsManager: Show interstitial #" + InterstitialsShown);
    }
}
