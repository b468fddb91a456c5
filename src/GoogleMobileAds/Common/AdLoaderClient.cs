/*
 * Declares what a platform ad loader and a loaded custom native template ad must provide. A loader
 * takes an AdRequest and reports back through a failure event or a loaded-template event. The
 * template client then serves assets by key and records clicks and impressions.
 */
using GoogleMobileAds.Api;
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    public interface IAdLoaderClient
    {
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        void LoadAd(AdRequest request);
    } // interface IAdLoaderClient

    public interface ICustomNativeTemplateClient
    {
        string GetTemplateId();

        /// <summary>
        /// Returns image assets as raw bytes rather than as a texture.
        /// </summary>
        byte[] GetImageByteArray(string key);

        List<string> GetAvailableAssetNames();

        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    } // interface ICustomNativeTemplateClient

} // namespace GoogleMobileAds.Common
