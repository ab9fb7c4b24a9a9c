// Stand-ins for the ad plug-ins (ManagerGoogle, AdmobAd): not the ad services. No ad is loaded or
// shown; ManagerGoogle only keeps whether the small banner would be on screen.
using UnityEngine;

public class ManagerGoogle
{
    public static readonly ManagerGoogle Instance = new ManagerGoogle();
    public bool bannerShown;
    public void ShowSmallBanner() { bannerShown = true; }
    public void HideSmallBanner() { bannerShown = false; }
}

public class AdmobAd
{
    public enum BannerAdType { Universal_Banner_320x50 }
    static readonly AdmobAd instance = new AdmobAd();
    public static AdmobAd Instance() { return instance; }

    /// <summary>The banner's size in screen pixels: 320 x 50.</summary>
    public Vector2 GetAdSizeInPixels(BannerAdType type) { return new Vector2(320, 50); }
}
