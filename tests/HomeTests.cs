/*
 * Covers the home screen, the downloadable singers screen, the saved singers screen and the share
 * button, driven through Phone and checked against Host's stack, started services, chooser and
 * dialogs. Tests either save singers first with Phone.SaveSinger or let a screen fetch the three
 * singers in the served data. The last two tests stop the server or serve the faulty data file to
 * reach the screens' offline and failure paths.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidSQLite;
using Xunit;

namespace soundapp.tests
{
    // Home, share, the download section and the saved singers; the offline dialogs.
    public class HomeTests
    {
        /// <summary>
        /// Runs before each test; leftover screens, saved files or a stopped or faulty server from
        /// another test would change the row counts.
        /// </summary>
        public HomeTests() => Phone.Reset();

        [Fact]
        public void HomeShowsTheSavedSingersStartsTheServiceAndBackLeaves()
        {
            // Singer 2 is saved first yet listed second, so the home list is sorted rather than
            // kept in insertion order.
            Phone.SaveSinger(2, "ابوبكر سالم");
            Phone.SaveSinger(1, "ايوب طارش");
            Phone.Start<MainActivity>();
            Assert.Equal(new[] { "ايوب طارش", "ابوبكر سالم" }, Phone.RowTexts(Resource.Id.Text1));
            // Starting home also starts the service whose type is named MyServices.
            Assert.Contains(Host.Services.Keys, t => t.Name == "MyServices");
            Phone.Item(1);
            Assert.Equal("ابوبكر سالم", Phone.Shows<ActivityListChant>().Title);
            Host.Back();
            Phone.Shows<MainActivity>();
            // Back from home leaves the app instead of reopening a screen.
            Host.Back();
            Assert.True(Host.InBackground);
        }

        [Fact]
        public void HomeFetchesTheSingersWhenNoneAreSaved()
        {
            Phone.Start<MainActivity>();
            // With nothing saved, home fetches the three served singers, hides its progress layout
            // and stores them; row 2, column 1 of getallsinger is the third singer's name.
            Phone.WaitFor(() => Phone.Rows == 3);
            Assert.Equal(ViewStates.Gone, Phone.Find<LinearLayout>(Resource.Id.progressLayout).Visibility);
            Assert.Equal("فيصل علوي", new SqliteDB().getallsinger()[2, 1]);
        }

        [Fact]
        public void ShareOpensTheChooserWithTheStoreLink()
        {
            Phone.Start<MainActivity>();
            Phone.Tap(Resource.Id.imgshare);
            // The chooser wraps the share intent in its ExtraIntent extra, which is unwrapped to
            // check the action, the type and the store link text.
            var chosen = (Intent)Host.Chooser.Extras[Intent.ExtraIntent];
            Assert.Equal(Intent.ActionSend, chosen.Action);
            Assert.Equal("text/plain", chosen.Type);
            Assert.Equal("https://play.google.com/store/apps/details?id=com.qualevo.songyemen", chosen.GetStringExtra(Intent.ExtraText));
            // Cleared so the next check sees only the chooser opened by the list screen's share
            // button.
            Host.Chooser = null;
            Phone.Start<Activitylist>(ChantListTests.ListOf(1));
            Phone.Tap(Resource.Id.share);
            Assert.Equal("text/plain", ((Intent)Host.Chooser.Extras[Intent.ExtraIntent]).Type);
        }

        [Fact]
        public void DownloadSectionFetchesSingersOpensTheirChantsAndGoesBackHome()
        {
            Phone.Start<MainActivity>();
            Phone.WaitFor(() => Phone.Rows == 3);
            // The download button opens the singers screen; item 1 there is the second served
            // singer, and the list it opens gets 2 as numsinger.
            Phone.Tap(Resource.Id.imgdownload);
            Phone.Shows<Activitysingeritems>();
            Assert.Equal("ابوبكر سالم", Phone.RowTexts(Resource.Id.title)[1]);
            Phone.Item(1);
            Assert.Equal(2, Phone.Shows<Activitylist>().Intent.GetIntExtra("numsinger", 0));
            // Back walks the stack: list, then singers screen, then home.
            Host.Back();
            Phone.Shows<Activitysingeritems>();
            Host.Back();
            Phone.Shows<MainActivity>();
        }

        [Fact]
        public void SavedSingersOpenTheirChantsOrTheDownloadSectionWhenNone()
        {
            // With no singer saved, this screen hands over to the download section, which fetches
            // and stores the three singers, so the second start lists three rows at once.
            Phone.Start<Activitysingeritemsthatsaved>();
            Phone.Shows<Activitysingeritems>();
            Phone.WaitFor(() => Phone.Rows == 3);
            Phone.Start<Activitysingeritemsthatsaved>();
            Assert.Equal(3, Phone.Rows);
            // Item 2 opens the saved chants of singer 3.
            Phone.Item(2);
            Assert.Equal(3, Phone.Shows<ActivityListChant>().Intent.GetIntExtra("numsinger", 0));
            Phone.Start<Activitysingeritemsthatsaved>();
            Host.Back();
            Phone.Shows<MainActivity>();
        }

        [Fact]
        public void WithTheServiceUnreachableTheScreensAskForTheInternet()
        {
            // With the server stopped every request fails, so each screen opens the internet
            // dialog instead of loading.
            Phone.StopServer();
            Phone.Start<MainActivity>();
            Assert.Equal("الاتصال للانترنت", Phone.Dialog.Title);
            Phone.Answer(true);
            // Yes on home leaves it with its progress hidden, while yes on the list screen leads
            // home.
            Assert.Equal(ViewStates.Gone, Phone.Find<LinearLayout>(Resource.Id.progressLayout).Visibility);
            Phone.Start<Activitysingeritems>();
            Assert.Equal("الاتصال للانترنت", Phone.Dialog.Title);
            Phone.Start<Activitylist>(ChantListTests.ListOf(1));
            Phone.Answer(true);
            Phone.Shows<MainActivity>();
        }

        [Fact]
        public void WhenTheServiceFailsTheScreensHideTheirProgress()
        {
            // The faulty file lacks the singers, so each screen must still hide its progress
            // layout, and the list for singer 5 ends with no rows.
            Phone.StartServer("../tests/faulty_data.json");
            Phone.Start<MainActivity>();
            Phone.WaitFor(() => Phone.Find<LinearLayout>(Resource.Id.progressLayout).Visibility == ViewStates.Gone);
            Phone.Start<Activitysingeritems>();
            Phone.WaitFor(() => Phone.Find<LinearLayout>(Resource.Id.progressLayout).Visibility == ViewStates.Gone);
            Phone.Start<Activitylist>(ChantListTests.ListOf(5));
            Phone.WaitFor(() => Phone.Find<LinearLayout>(Resource.Id.progressLayout).Visibility == ViewStates.Gone);
            Assert.Equal(0, Phone.Rows);
        }
    }
}
