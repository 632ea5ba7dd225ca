// Stand-in for the MoPub ad network's plug-in: no ad is fetched or shown. It keeps which ad
// units are loaded, and showAd logs the showing of a loaded one and uses it up.
using System.Collections.Generic;
using UnityEngine;

public class MoPubAds
{
    public static string _interstitialOnGpEndId = "interstitial-on-gameplay-end";
    public static readonly HashSet<string> loaded = new HashSet<string>();

    public static void loadAd(string adUnitId)
    {
        loaded.Add(adUnitId);
    }

    public static void showAd(string adUnitId)
    {
        if (loaded.Remove(adUnitId))
        {
            Debug.Log("Interstitial " + adUnitId + " shown");
        }
    }
}
