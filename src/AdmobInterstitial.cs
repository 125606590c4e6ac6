/*
 * Loads one interstitial for the given ad unit with a default request. show() then attaches a
 * listener and displays the ad at once, but only if loading has already finished.
 */
using Android.Gms.Ads;
using Android.Content.Res;


namespace soundapp
{
    public class AdmobInterstitial
    {
        private InterstitialAd _ad;
        public void Request(string adUnit)
        {
            var context = Android.App.Application.Context;
            _ad = new InterstitialAd(context);
            _ad.AdUnitId = adUnit;

            var adRequestBuilder = new AdRequest.Builder();
            _ad.LoadAd(adRequestBuilder.Build());

        }
        public void show()
        {
            var l = new InterstitialAdListener(_ad);
           _ad.AdListener = l;
            l.OnAdLoaded();
        }
       

    }
}
