/*
 * Shows the wrapped interstitial when its load callback runs, and only if the ad reports itself
 * loaded; otherwise the call does nothing.
 */
using Android.Gms.Ads;


namespace soundapp
{

    public class InterstitialAdListener : AdListener
    {
        private readonly InterstitialAd _ad;

        public InterstitialAdListener(InterstitialAd ad)
        {
            _ad = ad;
        }

        public override void OnAdLoaded()
        {
            base.OnAdLoaded();
            if (_ad.IsLoaded)
            {
                _ad.Show();
            }
        }
    }
}
