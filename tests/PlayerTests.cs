/*
 * Tests the online player, which streams a singer's unsaved chants, and the saved chants player,
 * which plays mp3 files from the files folder. Online tests enter through the chant list with
 * PlayFirstOnline or directly with an OnlineOf intent; saved tests enter through ActivityListChant
 * with SavedOf. Each step waits on the shown chant name and on Playing. The sample media runs
 * three seconds, so elapsed times and automatic moves to the next chant come quickly.
 */
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Widget;
using Xunit;

namespace soundapp.tests
{
    // Playing online and playing the saved chants.
    public class PlayerTests
    {
        /// <summary>
        /// Reset also stops any media the previous test left playing.
        /// </summary>
        public PlayerTests() => Phone.Reset();

        /// <summary>
        /// Null when nothing plays, so a stopped player and one whose stream failed read the same.
        /// </summary>
        static string Playing => MediaPlayer.Current.IsPlaying ? MediaPlayer.Current.Source : null;
        static string Text(int id) => Phone.Find<TextView>(id).Text;

        /// <summary>
        /// Taps play on row 0, chant 11, and waits for the online player to show its name.
        /// </summary>
        static void PlayFirstOnline()
        {
            Phone.Start<Activitylist>(ChantListTests.ListOf(1));
            Phone.WaitFor(() => Phone.Rows >= 2);
            Phone.TapRow(0, Resource.Id.imgplay);
            Phone.Shows<Activityplaychantonline>();
            Phone.WaitFor(() => Text(Resource.Id.txtchantname) == "بالله عليك");
        }

        /// <summary>
        /// Waits on both name and source, so a step passes only once the new stream is playing too.
        /// </summary>
        static void Online(int button, string name, string url)
        {
            Phone.Tap(button);
            Phone.WaitFor(() => Text(Resource.Id.txtchantname) == name && Playing == url);
        }

        [Fact]
        public void OnlinePlayerStreamsMovesThroughTheUnsavedChantsAndBackStopsIt()
        {
            PlayFirstOnline();
            // Elapsed time advances while the stream plays; textView5 holds the length.
            Phone.WaitFor(() => Text(Resource.Id.textView4) == "00:01");
            Assert.Equal("00:03", Text(Resource.Id.textView5));
            Assert.Equal("http://media-host.example/chants/11.mp3", Playing);
            Online(Resource.Id.btnplaysoundnextonline, "يا قمر", "http://chants-host.example/chants/12.mp3");
            Online(Resource.Id.btnplaysoundnextonline, "شيلة الوطن", "http://sheelat.com/uploads/songs/shylt13.mp3");
            // Next wraps from the last chant to the first; the expected URL for chant 11 here
            // differs from the one the list handed in, so the player moves through the URLs of its
            // own chant list.
            Online(Resource.Id.btnplaysoundnextonline, "بالله عليك", "http://chants-host.example/chants/11.mp3");
            Online(Resource.Id.btnplaysoundbeforeonline, "شيلة الوطن", "http://sheelat.com/uploads/songs/shylt13.mp3");
            // The three-second stream ends and the player moves on by itself, within the shorter
            // six-second wait.
            Phone.WaitFor(() => Text(Resource.Id.txtchantname) == "بالله عليك", 6);
            // Back returns to the list and stops the stream.
            Host.Back();
            Phone.Shows<Activitylist>();
            Assert.Null(Playing);
        }

        [Fact]
        public void OnlineNextSkipsSavedChantsAndUnreachableServiceOnResumeGoesHome()
        {
            // Next skips the saved chant 12, so the step goes straight from chant 11 to 13.
            Phone.SaveChant(12, "يا قمر", 1, "2", "12.mp3");
            PlayFirstOnline();
            Online(Resource.Id.btnplaysoundnextonline, "شيلة الوطن", "http://sheelat.com/uploads/songs/shylt13.mp3");
            // With the server stopped, leaving the player and coming back makes it check the
            // service again and show the internet dialog.
            Phone.StopServer();
            Phone.Start<Activityjson>();
            Host.Back();
            Phone.Shows<Activityplaychantonline>();
            Assert.Equal("الاتصال للانترنت", Phone.Dialog.Title);
            Phone.Answer(true);
            Phone.Shows<MainActivity>();
        }

        /// <summary>
        /// The same extras the list sends: singernum picks the chant list the player fetches, and
        /// chanturl and chantname set the first stream.
        /// </summary>
        static Intent OnlineOf(int singer, int chant, string url) => new Intent(Application.Context, typeof(Activityplaychantonline))
            .PutExtra("singernum", singer).PutExtra("chantnum", chant).PutExtra("chanturl", url).PutExtra("chantname", "لحن");

        [Fact]
        public void OnlinePlayerStaysUpWhenItsListOrItsStreamFails()
        {
            // Singer 5's chants fail on the faulty data, so next and before have no list to move
            // through; the current stream and screen must stay as they were, with no dialog.
            Phone.StartServer("../tests/faulty_data.json");
            Phone.Start<Activityplaychantonline>(OnlineOf(5, 51, "http://media-host.example/chants/11.mp3"));
            Phone.WaitFor(() => Text(Resource.Id.txtchantname) == "لحن");
            Phone.Tap(Resource.Id.btnplaysoundnextonline);
            Phone.Tap(Resource.Id.btnplaysoundbeforeonline);
            Phone.WaitFor(() => !Host.OpenDialogs.Any());
            Assert.Equal("http://media-host.example/chants/11.mp3", Playing);
            // Chant 41's stream fails: still no dialog, and nothing plays.
            Phone.Start<Activityplaychantonline>(OnlineOf(4, 41, "http://media-host.example/chants/41.mp3"));
            Phone.WaitFor(() => !Host.OpenDialogs.Any());
            Assert.Null(Playing);
        }

        static Intent SavedOf(int singer) => new Intent(Application.Context, typeof(ActivityListChant))
            .PutExtra("numsinger", singer).PutExtra("namesinger", "ايوب طارش").PutExtra("imagesinger", 0);

        [Fact]
        public void SavedChantsPlayFromTheFilesFolderWrapAndGoOnAtTheEnd()
        {
            Phone.SaveChant(11, "بالله عليك", 1, "1", "11.mp3");
            // Chant 13 reuses 12.mp3; singer 2's chant 21 must not appear in singer 1's list.
            Phone.SaveChant(13, "شيلة الوطن", 1, "3", "12.mp3");
            Phone.SaveChant(21, "سرحت", 2, "1", "21.mp3");
            Phone.Start<ActivityListChant>(SavedOf(1));
            // Listed by order descending, so chant 13 is row 0.
            Assert.Equal(new[] { "شيلة الوطن", "بالله عليك" }, Phone.RowTexts(Resource.Id.txtsoundname));
            // The first play shows one interstitial; playing again from the list below shows none.
            Phone.Item(1);
            Assert.Equal(1, Host.InterstitialsShown);
            Assert.Equal(Path.Combine(Phone.Home, "11.mp3"), Playing);
            Assert.Equal("00:03", Text(Resource.Id.textView5));
            Phone.WaitFor(() => Text(Resource.Id.textView4) == "00:01");
            // Seeking to 2500 ms must land the player there, allowing up to 400 ms of play before
            // the position is read.
            Host.Run(() => Host.Current.FindViewById<SeekBar>(Resource.Id.seekBar1).Seek(2500));
            Assert.InRange(MediaPlayer.Current.CurrentPosition, 2500, 2900);
            // When chant 11, the last row, ends, playback goes on to chant 13 by wrapping to the
            // first row.
            Phone.WaitFor(() => Playing == Path.Combine(Phone.Home, "13.mp3"));
            // Next and before step through the two saved chants with wrap: 13 to 11, 11 to 13,
            // then back to 11.
            Phone.Tap(Resource.Id.btnplaysoundnext);
            Assert.Equal(Path.Combine(Phone.Home, "11.mp3"), Playing);
            Phone.Tap(Resource.Id.btnplaysoundnext);
            Assert.Equal(Path.Combine(Phone.Home, "13.mp3"), Playing);
            Phone.Tap(Resource.Id.btnplaysoundbefore);
            Assert.Equal(Path.Combine(Phone.Home, "11.mp3"), Playing);
            Phone.Item(0);
            Assert.Equal(1, Host.InterstitialsShown);
            // Back goes home and stops playback, and the saved chants screen finishes and leaves
            // the stack.
            Host.Back();
            Phone.Shows<MainActivity>();
            Assert.Null(Playing);
            Phone.WaitFor(() => !Host.Stack.OfType<ActivityListChant>().Any());
        }

        [Fact]
        public void NoSavedChantAsksToDownloadYesOpensTheListNoGoesHome()
        {
            // Singer 2 has no saved chant, so the screen asks to download: yes opens the list for
            // singer 2, and no goes home.
            Phone.Start<ActivityListChant>(SavedOf(2));
            Phone.Answer(true);
            Assert.Equal(2, Phone.Shows<Activitylist>().Intent.GetIntExtra("numsinger", 0));
            Phone.Start<ActivityListChant>(SavedOf(2));
            Phone.Answer(false);
            Phone.Shows<MainActivity>();
        }
    }
}
