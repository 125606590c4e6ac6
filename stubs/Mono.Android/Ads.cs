// Stand-in for Google's ads (Android.Gms.Ads): no ad network; loading marks an ad loaded and Show is recorded by Host.
using Android.App;
using Android.Content;
using Android.Views;

namespace Android.Gms.Ads
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdView : View
    {
        public bool Loaded { get; private set; }
        public void LoadAd(AdRequest request) => Loaded = true;
    }

    public class AdListener
    {
        public virtual void OnAdLoaded() { }
    }

    public class InterstitialAd
    {
        public InterstitialAd(Context context) { }
        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public bool IsLoaded { get; private set; }
        public void LoadAd(AdRequest request) => IsLoaded = true;
        public void Show() => Host.InterstitialsShown++;
    }
}
