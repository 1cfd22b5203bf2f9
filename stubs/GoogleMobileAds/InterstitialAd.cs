// Stand-in for the Google Mobile Ads interstitial (namespace GoogleMobileAds.Api): it loads at once
// and is "shown" by reporting it through the engine driver.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        private string adUnitId;

        private bool loaded;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>
        /// Shows a loaded ad once; a new one has to be loaded for the next.
        /// </summary>
        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            Driver.Report("ad: interstitial shown");
        }

        public void Destroy()
        {
            loaded = false;
        }
    }
}
