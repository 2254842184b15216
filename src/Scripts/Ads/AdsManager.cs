/*
 * Turns the ad messages into StartApp calls. Start registers one handler per message, and ShowAd
 * asks StartApp to load an ad with a new AdClosedListener. That listener shows the ad when it
 * arrives and runs the sender's callback when the ad is hidden. Only the two interstitial messages
 * carry a callback.
 */
using System;
using System.Reflection;
using GameKit.DependencyInjection;
using GameKit.Logging;
using GameKit.Services;
using StartApp;
using UnityEngine;

namespace Scripts.Ads
{
    /// <summary>
    /// Handles the "Ads.*" messages through StartApp. An interstitial's callback runs once the ad
    /// is hidden, or at once when no ad could be shown.
    /// </summary>
    public class AdsManager : MonoBehaviour
    {
        /// <summary>
        /// The static initializer runs in this class, so every line is prefixed "[AdsManager] ".
        /// </summary>
        private static readonly ILog log = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void Awake()
        {
            StartAppWrapper.init();
        }

        public void Start()
        {
            // The message service has to be registered before this Start runs; Startup registers
            // it before it creates this object.
            var messageService = IoC.Resolve<IMessageService>();
            messageService.Register("Ads.ShowBanner", () => StartAppWrapper.addBanner(BannerType.AUTOMATIC, BannerPosition.BOTTOM));
            messageService.Register("Ads.HideBanner", () => StartAppWrapper.removeBanner(BannerPosition.BOTTOM));
            // Senders pass the callback as the argument, e.g.
            // Send<Action>("Ads.ShowInterstitialAd", onDone); a plain Send of this name reaches no
            // handler.
            messageService.Register<Action>("Ads.ShowInterstitialAd", onClosed => ShowAd(AdMode.FULLPAGE, onClosed));
            messageService.Register<Action>("Ads.ShowInterstitialAdWithVideo", onClosed => ShowAd(AdMode.AUTOMATIC, onClosed));
            // These two pass no callback, so hiding the ad runs nothing.
            messageService.Register("Ads.ShowOfferWall", () => ShowAd(AdMode.OFFERWALL, null));
            messageService.Register("Ads.ShowMediation", () => ShowAd(AdMode.AUTOMATIC, null));
        }

        /// <summary>
        /// Loads an ad in the given mode and shows it once it has arrived.
        /// </summary>
        private static void ShowAd(AdMode mode, Action onClosed)
        {
            // Through LogEx this logs "[AdsManager] ShowAd(FULLPAGE)" for the full-page mode.
            log.Method(mode);

            StartAppWrapper.loadAd(mode, new AdClosedListener(onClosed));
        }

        private class AdClosedListener : AdDisplayListener, AdEventListener
        {
            private Action onClosed;

            public AdClosedListener(Action onClosed)
            {
                this.onClosed = onClosed;
            }

            public void adHidden()
            {
                // The callback is cleared before it runs, so any later adHidden call does nothing.
                var action = onClosed;
                onClosed = null;
                if (action != null)
                {
                    action();
                }
            }

            public void onReceiveAd()
            {
                if (!StartAppWrapper.showAd(this))
                {
                    adHidden();
                }
            }

            public void adDisplayed()
            {
            }

            public void adClicked()
            {
            }
        }
    }
}
