// Stand-in for the Google Mobile Ads request, size and position types (namespace
// GoogleMobileAds.Api): plain values, nothing is sent anywhere.
namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        /// <summary>
        /// Full screen width, height after the screen.
        /// </summary>
        public static readonly AdSize SmartBanner = new AdSize(-1, -2);

        private int width;
        private int height;

        public AdSize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public enum AdPosition
    {
        Top,
        Bottom
    }
}
