/*
 * Exercises the screen that lists a singer's chants not yet saved, through the Phone helper, which
 * drives the app on its UI thread and serves the sample data file. Each test starts from
 * Phone.Reset, opens the list with ListOf and waits for the rows the service returns. It then
 * checks the rows, the adapter's URLs, the database through SqliteDB and the files in the files
 * folder. Row counts rely on the default data holding three chants for singer 1, numbered 11 to
 * 13.
 */
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidSQLite;
using Xunit;

namespace soundapp.tests
{
    // The chant download list and downloading a chant.
    public class ChantListTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets an empty files folder, no
        /// screen and the default data served.
        /// </summary>
        public ChantListTests() => Phone.Reset();

        /// <summary>
        /// Shared with the home and player tests; the list reads the singer from numsinger, so
        /// ListOf(4) and ListOf(5) pick chants from the faulty data file.
        /// </summary>
        public static Intent ListOf(int singer) => new Intent(Application.Context, typeof(Activitylist))
            .PutExtra("numsinger", singer).PutExtra("namesinger", "ايوب طارش").PutExtra("imagesinger", 0);

        /// <summary>
        /// Read inside Host.Run because the adapter belongs to the UI thread; the URLs come back in
        /// row order, matching RowTexts.
        /// </summary>
        static string[] Urls => Host.Run(() =>
        {
            var adapter = (Activitylist.HomeScreenAdapter)Phone.List.Adapter;
            return Enumerable.Range(0, adapter.Count).Select(i => adapter[i].Chanurl).ToArray();
        });

        [Fact]
        public void ListShowsTheSingersUnsavedChantsWithTheirUrlsAndRefreshesTheSingers()
        {
            Phone.SaveSinger(1, "ايوب طارش");
            // Chant 12 is saved with its mp3, so the list leaves it out: three chants on the
            // service, two rows shown.
            Phone.SaveChant(12, "يا قمر", 1, "2", "12.mp3");
            Phone.Start<Activitylist>(ListOf(1));
            Phone.WaitFor(() => Phone.Rows == 2);
            Assert.Equal(new[] { "بالله عليك", "شيلة الوطن" }, Phone.RowTexts(Resource.Id.heding));
            Assert.Equal(new[] { "http://media-host.example/chants/11.mp3", "http://sheelat.com/uploads/songs/shylt13.mp3" }, Urls);
            // The list also stores the singers it fetches; a third singer row and no fourth means
            // the three served singers were stored and the one saved above was not duplicated.
            Phone.WaitFor(() => new SqliteDB().getallsinger()[2, 0] != null);
            Assert.Null(new SqliteDB().getallsinger()[3, 0]);
            Phone.Tap(Resource.Id.mylist);
            Assert.Equal(1, Phone.Shows<ActivityListChant>().Intent.GetIntExtra("numsinger", 0));
            // Back from the list goes to the singers screen, not to the saved chants screen it was
            // started over.
            Phone.Start<Activitylist>(ListOf(1));
            Host.Back();
            Phone.Shows<Activitysingeritems>();
        }

        [Fact]
        public void DownloadSavesTheChantAndItsRowLeaves()
        {
            Phone.Start<Activitylist>(ListOf(1));
            Phone.WaitFor(() => Phone.Rows == 3);
            // Row 0 is chant 11; its progress text ending in % shows the download reports progress
            // before the save toast.
            Phone.TapRow(0, Resource.Id.imgdown);
            Phone.WaitFor(() => Phone.RowView<TextView>(0, Resource.Id.txtVolume).Text.EndsWith("%"));
            Phone.WaitFor(() => Host.Toasts.Contains("  تم حفظ-بالله عليك"));
            // The saved file is named after the chant number and is byte-equal to the served
            // media.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Phone.Stubs, "media", "11.mp3")), File.ReadAllBytes(Path.Combine(Phone.Home, "11.mp3")));
            Assert.Equal("11", new SqliteDB().selectchant(11));
            // Once the download ends its row leaves, so chant 12 moves up to row 0.
            Phone.WaitFor(() => Phone.Rows == 2);
            Assert.Equal(new[] { "يا قمر", "شيلة الوطن" }, Phone.RowTexts(Resource.Id.heding));
            // Row 1 is now chant 13, served from another host; it still lands as 13.mp3 and its
            // row leaves too.
            Phone.TapRow(1, Resource.Id.imgdown);
            Phone.WaitFor(() => File.Exists(Path.Combine(Phone.Home, "13.mp3")) && Phone.Rows == 1);
        }

        [Fact]
        public void RowsLeaveOnlyWhenEveryDownloadHasEndedAndASavedChantIsNotDownloadedAgain()
        {
            Phone.Start<Activitylist>(ListOf(1));
            Phone.WaitFor(() => Phone.Rows == 3);
            // update sets the running-download counter; starting it at 1 acts as another download
            // still running, which holds back row removal.
            new SqliteDB().update(1);
            Phone.TapRow(1, Resource.Id.imgdown);
            Assert.NotEqual(ViewStates.Visible, Phone.RowView<Button>(1, Resource.Id.imgdown).Visibility);
            Assert.Equal(ViewStates.Visible, Phone.RowView<ProgressBar>(1, Resource.Id.progressBar1).Visibility);
            // One toast means the download of chant 12 ended, yet all three rows stay and the
            // counter is back at 1, since it never reached zero.
            Phone.WaitFor(() => Host.Toasts.Count == 1);
            Assert.Equal(3, Phone.Rows);
            Assert.Equal(1, new SqliteDB().getcountdownload());
            // With the counter at 0, the next finished download removes both finished rows at
            // once, leaving chant 13, and empties the stored row positions.
            new SqliteDB().update(0);
            Phone.TapRow(0, Resource.Id.imgdown);
            Phone.WaitFor(() => Phone.Rows == 1);
            Assert.Equal("شيلة الوطن", Phone.RowTexts(Resource.Id.heding)[0]);
            Assert.Equal(0, new SqliteDB().countposition());
            // Chant 13 is saved behind the list's back: tapping its download keeps the button,
            // starts nothing and leaves the counter at 0.
            Phone.SaveChant(13, "شيلة الوطن", 1, "3", "12.mp3");
            Phone.TapRow(0, Resource.Id.imgdown);
            Assert.Equal(ViewStates.Visible, Phone.RowView<Button>(0, Resource.Id.imgdown).Visibility);
            Assert.Equal(0, new SqliteDB().getcountdownload());
        }

        [Fact]
        public void AFailedDownloadShowsItsButtonAgainAndSavesNothing()
        {
            // The faulty data file has one chant for singer 4 that the service fails to deliver.
            Phone.StartServer("../tests/faulty_data.json");
            Phone.Start<Activitylist>(ListOf(4));
            Phone.WaitFor(() => Phone.Rows == 1);
            Phone.TapRow(0, Resource.Id.imgdown);
            // On failure the button comes back; the checks below find no counter left over, no
            // database row, no toast and no file, while the row stays.
            Phone.WaitFor(() => Phone.RowView<Button>(0, Resource.Id.imgdown).Visibility == ViewStates.Visible);
            Assert.Equal(0, new SqliteDB().getcountdownload());
            Assert.Equal("", new SqliteDB().selectchant(41));
            Assert.Empty(Host.Toasts);
            Assert.False(File.Exists(Path.Combine(Phone.Home, "41.mp3")));
            Phone.WaitFor(() => Phone.Rows == 1);
        }
    }
}
