/*
 * Checks the JSON screen, the clearing screen, the copy of the bundled database, and SqliteDB on
 * its own. The database tests call SqliteDB methods without starting a screen and read back what
 * they stored. This pins down the data layer's ordering, counting and empty-result rules that the
 * screens rely on.
 */
using System.IO;
using Android.App;
using Android.Widget;
using AndroidSQLite;
using Xunit;

namespace soundapp.tests
{
    // The JSON screen, clearing the saved chants, the bundled database, and the rules of the data layer.
    public class OtherTests
    {
        /// <summary>
        /// Reset deletes every .db3 in the files folder, so each test works on a new database.
        /// </summary>
        public OtherTests() => Phone.Reset();

        [Fact]
        public void JsonButtonShowsTheSecondRowsNum2AndIsDisabledWhileFetching()
        {
            Phone.Start<Activityjson>();
            // Tapping and reading the button in one UI-thread call shows it is disabled the moment
            // the fetch begins, before any reply.
            Assert.False(Host.Run(() =>
            {
                Phone.Tap(Resource.Id.button1);
                return Phone.Find<Button>(Resource.Id.button1).Enabled;
            }));
            Phone.WaitFor(() => Phone.Find<Button>(Resource.Id.button1).Enabled);
            Assert.Contains("second", Phone.Find<TextView>(Resource.Id.textView3).Text);
            // a reply with one row, then no reply: the button comes back and the text stays
            Phone.StartServer("../tests/faulty_data.json");
            Phone.Tap(Resource.Id.button1);
            Phone.WaitFor(() => Phone.Find<Button>(Resource.Id.button1).Enabled);
            Phone.StopServer();
            Phone.Tap(Resource.Id.button1);
            Phone.WaitFor(() => Phone.Find<Button>(Resource.Id.button1).Enabled);
            Assert.Contains("second", Phone.Find<TextView>(Resource.Id.textView3).Text);
        }

        [Fact]
        public void ClearingDeletesTheSavedChants()
        {
            // A hundred extra chants for singer 3 check that clearing is not limited to a few
            // rows.
            for (int i = 0; i < 100; i++)
                new SqliteDB().InsertToChant(100 + i, "", "", "", "", "1", 3);
            Phone.SaveChant(11, "بالله عليك", 1, "1", "11.mp3");
            Phone.SaveChant(21, "سرحت", 2, "1", "21.mp3");
            Phone.Start<Activity1delete>();
            // The concatenation is empty only if each lookup returns the empty string,
            // selectchant's not-found result.
            Assert.Equal("", new SqliteDB().selectchant(11) + new SqliteDB().selectchant(21) + new SqliteDB().selectchant(100));
        }

        [Fact]
        public void BundledDatabaseIsCopiedIntoTheFilesFolder()
        {
            // The first call copies the bundled asset into the files folder and returns that path.
            string path = signals.FileAccessHelper.GetLocalFilePath("bundled.db3");
            Assert.Equal(Path.Combine(Phone.Home, "bundled.db3"), path);
            Assert.Equal(File.ReadAllBytes(Host.AppFile("Assets/zawamel.db3")), File.ReadAllBytes(path));
            File.WriteAllText(path, "saved");
            // A second call leaves the existing file alone, so changes made to it survive.
            signals.FileAccessHelper.GetLocalFilePath("bundled.db3");
            Assert.Equal("saved", File.ReadAllText(path));
        }

        [Fact]
        public void SavedChantsAreTheSingersOwnInChantOrderDescending()
        {
            // Orders 9 and 10: chant 12 coming first shows a numeric sort, since as text 9 would
            // sort above 10.
            Phone.SaveChant(11, "a", 1, "9", "11.mp3");
            Phone.SaveChant(12, "b", 1, "10", "12.mp3");
            Phone.SaveChant(21, "c", 2, "11", "21.mp3");
            var chants = new SqliteDB().getallchantforsinger(1);
            // The result is a fixed-size array, so the slot after the singer's two chants is null;
            // singer 2's chant is left out.
            Assert.Equal(new[] { "12", "11", null }, new[] { chants[0, 0], chants[1, 0], chants[2, 0] });
        }

        [Fact]
        public void DownloadCounterPositionsAndNotificationTableKeepTheirRows()
        {
            var db = new SqliteDB();
            db.update(3);
            Assert.Equal(3, db.getcountdownload());
            db.Insertposition(0);
            db.Insertposition(2);
            // Positions come back with 2 before 0.
            Assert.Equal(new[] { 2, 0 }, db.getallposition());
            for (int i = 0; i < 100; i++)
                db.Insertposition(1);
            // Duplicates are kept and there is no cap: 2 + 100 = 102.
            Assert.Equal(102, db.getallposition().Length);
            db.deleteallposition();
            Assert.Equal(0, db.countposition());
            // Before the insert the lookup returns the empty string; after it, the chant number as
            // text.
            Assert.Equal("", db.selectchantthatsendnotification(12));
            db.Inserttonotificationtable(12);
            Assert.Equal("12", db.selectchantthatsendnotification(12));
        }
    }
}
