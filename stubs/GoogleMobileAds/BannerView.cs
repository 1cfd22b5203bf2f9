// Stand-in for the Google Mobile Ads banner (namespace GoogleMobileAds.Api): no network; it reports
// through the engine driver when the banner comes on screen or goes off it.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        private string adUnitId;
        private AdSize size;
        private AdPosition position;

        private bool loaded;
        private bool visible = true;   // a loaded banner shows unless hidden, as the real one does
        private bool destroyed;
        private bool onScreen;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.size = size;
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            Refresh(false);
        }

        public void Show()
        {
            visible = true;
            Refresh(false);
        }

        public void Hide()
        {
            visible = false;
            Refresh(false);
        }

        public void SetPosition(AdPosition position)
        {
            bool moved = position != this.position;
            this.position = position;
            Refresh(moved);
        }

        public void Destroy()
        {
            destroyed = true;
            Refresh(false);
        }

        private void Refresh(bool moved)
        {
            bool now = loaded && visible && !destroyed;
            if (now && (!onScreen || moved))
            {
                Driver.Report("ad: banner shown (" + (position == AdPosition.Top ? "top" : "bottom") + ")");
            }
            else if (!now && onScreen)
            {
                Driver.Report("ad: banner hidden");
            }
            onScreen = now;
        }
    }
}
