// Stands in for the StartApp ads plug-in: ads load at once, show nothing, are logged, and report closed at once.
using System;

namespace StartApp
{
    public enum AdMode { AUTOMATIC, FULLPAGE, OFFERWALL }

    public enum BannerType { AUTOMATIC }

    public enum BannerPosition { BOTTOM }

    public interface AdDisplayListener
    {
        void adHidden();
        void adDisplayed();
        void adClicked();
    }

    public interface AdEventListener
    {
        void onReceiveAd();
    }

    public static class StartAppWrapper
    {
        public static void init()
        {
            Log("init");
        }

        public static void loadAd()
        {
            loadAd(AdMode.AUTOMATIC);
        }

        public static void loadAd(AdMode mode)
        {
            Log("loadAd " + mode);
        }

        public static void loadAd(AdMode mode, AdEventListener listener)
        {
            loadAd(mode);
            listener.onReceiveAd();
        }

        public static bool showAd()
        {
            Log("showAd");
            return true;
        }

        public static bool showAd(AdDisplayListener listener)
        {
            showAd();
            // Both callbacks run before showAd returns, where the real plug-in calls adHidden only
            // once the user closes the ad.
            listener.adDisplayed();
            listener.adHidden();
            return true;
        }

        // No exit ad is shown, so false: the caller goes on to quit.
        public static bool onBackPressed(string gameObjectName)
        {
            Log("onBackPressed " + gameObjectName);
            return false;
        }

        public static void addBanner(BannerType type, BannerPosition position)
        {
            Log("addBanner " + type + " " + position);
        }

        public static void removeBanner(BannerPosition position)
        {
            Log("removeBanner " + position);
        }

        private static void Log(string text)
        {
            Console.WriteLine("[ads] " + text);
        }
    }
}
