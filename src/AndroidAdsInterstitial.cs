/*
 * Loads an interstitial ad with a unit id from stored parameters and offers callbacks for when it
 * closes or fails to load. The ad and the callbacks are static. Creating another instance replaces
 * the ad for everyone, and Closed or Erro replace any handler set before. The nested listener
 * reloads after a failed load and then runs the error callback; on close it runs the close
 * callback. A caller creates an instance, checks IsLoaded and then calls Show.
 */
using System;
using Android.App;
using Android.Gms.Ads;

namespace EscolaSabatina.Android
{
    public class AndroidAdsInterstitial
    {
        public static Action OnClosed { get; set; }
        public static Action OnShow { get; set; }
        public static Action OnErro { get; set; }
        public static InterstitialAd AdView { get; set; }

        public bool IsLoaded
        {
            get
            {
                try
                {
                    // AdView stays null when no unit id was stored or the constructor failed, so
                    // this reports false instead of throwing.
                    return AdView != null && AdView.IsLoaded;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
        }

        public AndroidAdsInterstitial()
        {
            try
            {
                string unitId = Parametro.AdsIntersticial(Application.Context);

                if (!String.IsNullOrEmpty(unitId))
                {
                    AdView = new InterstitialAd(Application.Context);

                    AdView.AdUnitId = unitId;
                    AdView.AdListener = new CustonAdListener();
                    LoadAd();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Assumes AdView already exists; the constructor and the listener call it only after the
        /// ad was created.
        /// </summary>
        public static void LoadAd()
        {
            var requestbuilder = new AdRequest.Builder();
            AdView.LoadAd(requestbuilder.Build());
        }

        public void Closed(Action action)
        {
            // Wraps the action in a new delegate, so the static callback only ever holds the
            // latest registration.
            OnClosed = () =>
            {
                action();
            };
        }
        public void Erro(Action action)
        {
            OnErro = () =>
            {
                action();
            };
        }
        public void Show()
        {
            if (AdView != null) AdView.Show();
        }


        public class CustonAdListener : AdListener
        {
            public override void OnAdFailedToLoad(int errorCode)
            {
                base.OnAdFailedToLoad(errorCode);
                // Requests another ad at once, so a failing unit keeps retrying after each
                // failure, then tells the registered error callback.
                LoadAd();
                if (AndroidAdsInterstitial.OnErro != null) AndroidAdsInterstitial.OnErro();
            }

            public override void OnAdLoaded()
            {
                base.OnAdLoaded();
            }

            public override void OnAdClosed()
            {
                base.OnAdClosed();
                // Runs only the most recently registered close handler, if there is one.
                if (AndroidAdsInterstitial.OnClosed != null) AndroidAdsInterstitial.OnClosed();
            }
        }
    }
}
