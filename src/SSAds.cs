/*
 * Defines the ad types and banner positions used with the ad plugin, each with an explicit value.
 */
using UnityEngine;

/// <summary>
/// 广告类型
/// </summary>
public enum AdType
{
    AdTypeBannerAds = 0xAA0, //bannerads
    AdTypeInterstitialAds = 0xAA2, //interstitialads
    AdTypeRewardedAds = 0xAA4, //rewardedvideoads
    AdTypeNativeAds = 0xAA5, //nativeads
    BannerAndInterstitialAtOnce = 0xAA6, //banner and interstitial together
    /// <summary>
    /// AdTypeNone is -1, outside the values of the real types.
    /// </summary>
    AdTypeNone = -1
}


/// <summary>
/// 所在广告位置
/// </summary>
public enum BannerAdPosition
{
    /// <summary>
    /// The nine positions run from the top row to the bottom row, left to right, in consecutive
    /// values.
    /// </summary>
    kLayoutTopLeft = 0xA0,
    kLayoutTopCenter = 0xA1,
    kLayoutTopRight = 0xA2,
    kLayoutCenterLeft = 0xA3,
    kLayoutCenter = 0xA4,
    kLayoutCenterRight = 0xA5,
    kLayoutBottomLeft = 0xA6,
    kLayoutBottomCenter = 0xA7,
    kLayoutBottomRight = 0xA8,
}
