/*
 * Creates a banner ad view with a unit id read from stored parameters and starts loading it. A
 * nested listener requests a new ad whenever a load fails. The view is kept in a static property,
 * so all instances share the banner created last. GetAdView returns that banner, or null if no id
 * was stored or creation threw.
 */
using System;
using Android.App;
using Android.Gms.Ads;

namespace EscolaSabatina.Android
{
    public class AdMobRenderer
    {
        public AdMobRenderer(Activity context)
        {
            if (context != null)
            {
                try
                {
                    string unitId = Parametro.AdsBanner(Application.Context);

                    // StringParametro gives an empty string for a missing key and null on failure,
                    // so either case skips ad creation and leaves AdView as it was.
                    if (!String.IsNullOrEmpty(unitId))
                    {
                        AdView = new AdView(Application.Context)
                        {
                            AdSize = AdSize.Banner,
                            AdUnitId = unitId,
                            AdListener = new CustonAdListener(),
                        };

                        var requestbuilder = new AdRequest.Builder();
                        AdView.LoadAd(requestbuilder.Build());
                    }
                }
                catch (Exception ex)
                { }
            }
        }

        protected static AdView AdView { get; set; }

        public AdView GetAdView()
        {
            return AdView;
        }

        public class CustonAdListener : AdListener
        {
            public override void OnAdFailedToLoad(int errorCode)
            {
                base.OnAdFailedToLoad(errorCode);
                try
                {
                    var requestbuilder = new AdRequest.Builder();
                    // Reloads through the static property, so the retry applies to whichever
                    // banner was created most recently.
                    AdMobRenderer.AdView.LoadAd(requestbuilder.Build());
                }
                catch (Exception ex)
                { }
            }
        }
    }
}
