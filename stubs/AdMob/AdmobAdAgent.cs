// Stand-in for the AdMob Unity plug-in: AdmobAdAgent, the object whose static events report the ads' states; it delivers them from its Update (the next frame).
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdmobAdAgent : MonoBehaviour
{
    public static event Action OnReceiveAd;
    public static event Action<string> OnFailedToReceiveAd;
    public static event Action OnPresentScreen;
    public static event Action OnDismissScreen;
    public static event Action OnLeaveApplication;

    public static event Action OnReceiveAdInterstitial;
    public static event Action<string> OnFailedToReceiveAdInterstitial;
    public static event Action OnPresentScreenInterstitial;
    public static event Action OnDismissScreenInterstitial;
    /// <summary>
    /// Unlike the other events, no Fire method here raises this one, so its handlers never run in
    /// this stub; the plug-in raises it when a user leaves the app from an interstitial.
    /// </summary>
    public static event Action OnLeaveApplicationInterstitial;

    public static event Action OnAdShown;
    public static event Action OnAdHidden;

    readonly Queue<Action> mPending = new Queue<Action>();

    internal void Post(Action answer) { mPending.Enqueue(answer); }

    void Update()
    {
        // Only what was posted before this frame; answers posted now wait for the next one.
        int count = mPending.Count;
        for (int i = 0; i < count; i++) mPending.Dequeue()();
    }

    internal static void FireReceiveAd() { if (OnReceiveAd != null) OnReceiveAd(); }
    internal static void FireFailedToReceiveAd(string error) { if (OnFailedToReceiveAd != null) OnFailedToReceiveAd(error); }
    internal static void FirePresentScreen() { if (OnPresentScreen != null) OnPresentScreen(); }
    internal static void FireDismissScreen() { if (OnDismissScreen != null) OnDismissScreen(); }
    internal static void FireLeaveApplication() { if (OnLeaveApplication != null) OnLeaveApplication(); }
    internal static void FireReceiveAdInterstitial() { if (OnReceiveAdInterstitial != null) OnReceiveAdInterstitial(); }
    internal static void FireFailedToReceiveAdInterstitial(string error) { if (OnFailedToReceiveAdInterstitial != null) OnFailedToReceiveAdInterstitial(error); }
    internal static void FirePresentScreenInterstitial() { if (OnPresentScreenInterstitial != null) OnPresentScreenInterstitial(); }
    internal static void FireDismissScreenInterstitial() { if (OnDismissScreenInterstitial != null) OnDismissScreenInterstitial(); }
    internal static void FireAdShown() { if (OnAdShown != null) OnAdShown(); }
    internal static void FireAdHidden() { if (OnAdHidden != null) OnAdHidden(); }
}
