/*
 * Lists a singer's chants that are not yet saved on the device and lets each one be played online
 * or downloaded. OnCreate reads the singer extras, resets the stored download counter and asks the
 * web service for the chants. The completion handler binds rows for chants missing from the local
 * table through HomeScreenAdapter. Each download raises the stored counter and records its row
 * position. When the counter returns to 0, rows with started downloads are removed, highest
 * position first, and the counter and positions are cleared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Media;
using System.Timers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using AndroidSQLite;
using Android.Content.PM;
namespace soundapp
{
 [Activity(Label = "Activitylist", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Activitylist : Activity
    {
        /// <summary>
        /// Shared by reference with the adapter, which removes rows from it; the completion handler
        /// clears and refills it.
        /// </summary>
        List<TableItem> tableItems = new List<TableItem>();
        System.Timers.Timer t;
        SeekBar seekBar1;
        TextView txtdown;
        ListView list;
        SqliteDB sqlitedb;
        LinearLayout progressLayout;
        int numsinger;
        int imagesinger;
        static bool adrequest;
        /// <summary>
        /// Static, so one player is shared by every instance of this activity; in this file it is
        /// only created, lazily, in PreparePlayer.
        /// </summary>
        protected static MediaPlayer player;
        string thismusicplay = "";
        string namesinger = "";
        string chatnurl = "";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            
            base.OnCreate(savedInstanceState);


            SetContentView(Resource.Layout.list);
            // Missing extras give 0 for the two numbers and null for the name.
            numsinger = Intent.GetIntExtra("numsinger", 0);
            namesinger = Intent.GetStringExtra("namesinger");
            imagesinger = Intent.GetIntExtra("imagesinger", 0);
            // The title is an Arabic prefix followed by the singer name.
            this.Title = " تحميل اغاني-" + namesinger;
            ImageView imgmylist = FindViewById<ImageView>(Resource.Id.mylist);
            ImageView imgshare = FindViewById<ImageView>(Resource.Id.share);
            imgshare.Click += new EventHandler(Imgshare_Click);
            imgmylist.Click += new EventHandler(Imgsave_Click);
           


            Testconnection ts = new Testconnection();
            if (ts.CheckInternetConnection())
            {
                SqliteDB sqlite_db3 = new SqliteDB();
                // Sets the stored counter to 0, because row removal waits for that counter to come
                // back to 0.
                sqlite_db3.update( 0);
                progressLayout = FindViewById<LinearLayout>(Resource.Id.progressLayout);
                list = FindViewById<ListView>(Resource.Id.list);
                soundapp.nzawamel.ZawamelService nzservice = new soundapp.nzawamel.ZawamelService();
                // The call returns at once, and the results arrive through the Completed event
                // subscribed on the next line.
                nzservice.getchantforsingerlistAsync("thismyapp", numsinger);
                nzservice.getchantforsingerlistCompleted += Nzservice_getchantforsingerlistCompleted;
                // Also fills the local singer table with any singers it lacks.
                insertsingers();

            }
            else
            {
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                alert.SetTitle("الاتصال للانترنت");
                alert.SetMessage("الاتصال للانترنت مطلوب ");
                // Confirming opens MainActivity; this activity is not finished here.
                alert.SetPositiveButton("موافق", (sender, args) =>
                {
                    Intent intent = new Intent(this, typeof(MainActivity));

                    this.StartActivity(intent);
                });
                alert.Show();
            }



        }

     

        private void Imgshare_Click(object sender, EventArgs e)
        {
            // Sends a fixed plain-text link through the system chooser.
            Intent sharingIntent = new Intent(Intent.ActionSend);
            sharingIntent.PutExtra(Intent.ExtraText, "https://play.google.com/store/apps/details?id=com.qualevo.shalatdagkshom");
            sharingIntent.SetType("text/plain");
            this.StartActivity(Intent.CreateChooser(sharingIntent, "Share With..."));
        }

        private void Imgsave_Click(object sender, EventArgs e)
        {
            try
            {
                // Any exception from Stop is ignored, including the one raised when no player has
                // been created.
                player.Stop();
            }
            catch { }
            // Forwards the same three singer extras that this activity received.
            Intent intent = new Intent(this, typeof(ActivityListChant));
            intent.PutExtra("numsinger", numsinger);
            intent.PutExtra("namesinger", namesinger);
            intent.PutExtra("imagesinger", imagesinger);
            this.StartActivity(intent);

        }

        protected override void OnResume()
        {
            base.OnResume();

            

        }

       
        private void Nzservice_getchantforsingerlistCompleted(object sender, soundapp.nzawamel.getchantforsingerlistCompletedEventArgs e)
        {
             // The list is cleared before the error check, so a failed call leaves it empty.
             tableItems.Clear();
            if (e.Error != null)
            {
                progressLayout.Visibility = ViewStates.Gone;
                return;
            }
            soundapp.nzawamel.Chant[] chantlist = e.Result;
           
            SqliteDB sqlite_db = new SqliteDB();
            foreach (soundapp.nzawamel.Chant item in chantlist)
            {
                // Convert.ToInt16 throws for chant numbers outside the Int16 range. An empty
                // string back means the chant is not stored locally.
                string n = sqlite_db.selectchant(Convert.ToInt16(item.chantnum));
                string urlchant = item.chanturl;
                // The server sends relative names, and the base URL is chosen by whether the name
                // contains "shylt".
                if (urlchant.Contains("shylt"))
                {
                     urlchant = "http://sheelat.com/uploads/songs/"+item.chanturl;
                }
                else {
                    urlchant = "http://media-host.example/chants/" + item.chanturl;
                }
                // Only chants not yet saved become rows, each with an empty Heading.
                if (n == "")
                {
                    tableItems.Add(new TableItem(Heading: "", Channum: Convert.ToInt16(item.chantnum), Channame: item.chantname,
                        Chanurl: urlchant, Chantime: item.chanttime, Singernum: numsinger, Singername: namesinger, SingerImage: imagesinger, ChantOrder: item.chantorder));
                   
                  // A new adapter is set for each added row and the last one stays. If no row is
                  // added, the earlier adapter remains.
                  list.Adapter = new HomeScreenAdapter(this, tableItems);

                }
            }
            // The spinner is hidden after the loop whether or not any row was added.
            progressLayout.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Binds TableItem rows to the item layout and runs their downloads. It reads and removes
        /// entries in the list it was given, which is the activity's tableItems.
        /// </summary>
        public class HomeScreenAdapter : BaseAdapter<TableItem>
        {
            List<TableItem> items;
            Activity context;
            public HomeScreenAdapter(Activity context, List<TableItem> items)
                : base()
            {
                this.context = context;
                this.items = items;
            }
            public override long GetItemId(int position)
            {
                // Ids are positions, so they change when rows are removed.
                return position;
            }
            public override TableItem this[int position]
            {
                get { return items[position]; }
            }
            public override int Count
            {
                get { return items.Count; }
            }
      
        
        
            public override View GetView(int position, View convertView, ViewGroup parent)

            {
                
                TableItem item = items[position];
                View view = convertView;
                 Button img, play;
                
                 ProgressBar progressbar;
                 TextView txtprogress;
                  // A new WebClient is made on every call. The click handler below uses only the
                  // client from the call that inflated the view, and progress and completion
                  // handlers are attached to each call's client.
                  WebClient client = new WebClient();

                  // Passed to DownloadDataAsync only as its user token; the file path is built
                  // again in the completion handler.
                  string storagePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                 
                // Handlers are attached only on inflation, so a recycled view keeps the controls,
                // client and item captured at that time.
                if (view == null)
                {
                    view = context.LayoutInflater.Inflate(Resource.Layout.item, null);
                    img = view.FindViewById<Button>(Resource.Id.imgdown);
                
                    play = view.FindViewById<Button>(Resource.Id.imgplay);
                    
                    progressbar = view.FindViewById<ProgressBar>(Resource.Id.progressBar1);
                    txtprogress = view.FindViewById<TextView>(Resource.Id.txtVolume);
                    img.Click += delegate (object sender, EventArgs args)
                    {
                        // The row comes from the tag rather than the captured position, because a
                        // recycled view may show another row; the tag is refreshed on every bind.
                        int row = (int)((Button)sender).GetTag(Resource.Id.imgdown);

                        // Reassigning the captured item also sets which item the completion
                        // handler of the same call saves and names.
                        item = items[row];

                        SqliteDB sqlite_db = new SqliteDB();
                        var p = sqlite_db.selectchant(item.Channum);
                        // A chant already in the local table is not downloaded again.
                        if (p == "")
                        { 
                        position = row;
                        // Marks the row as pending: it shows a progress bar instead of the button,
                        // and it can be removed once all downloads end.
                        items[row].visible = false;
                            // Each started download raises the stored counter by one and records
                            // its row position; the completion handler lowers the counter again.
                            int countdownload = sqlite_db.getcountdownload();
                            countdownload++;
                            sqlite_db.Insertposition(position);
                            sqlite_db.update(countdownload);
                        img.Visibility = ViewStates.Gone;
                        progressbar.Visibility = ViewStates.Visible;
                        txtprogress.Visibility = ViewStates.Visible;
                        // The second argument is the user token; the bytes arrive in
                        // DownloadDataCompleted.
                        client.DownloadDataAsync(new Uri(item.Chanurl), storagePath);
                        }
                    };
                    play.Click += delegate (object sender, EventArgs args)
                    {

                        // Reads the row from this button's own tag for the same recycling reason
                        // as the download button.
                        int row = (int)((Button)sender).GetTag(Resource.Id.imgplay);

                        item = items[row];
                        // Streams the chant in Activityplaychantonline, passing its URL, name,
                        // singer image, singer name, singer number and chant number.
                        Intent intent = new Intent(context, typeof(Activityplaychantonline));
                        intent.PutExtra("chanturl", item.Chanurl);
                        intent.PutExtra("chantname", item.Channame);
                        intent.PutExtra("singerimage", item.SingerImage);
                        intent.PutExtra("singername", item.Singername);
                        intent.PutExtra("singernum", item.Singernum);
                        intent.PutExtra("chantnum", item.Channum);

                        context.StartActivity(intent);
                    };
             
                } else {
                    img = view.FindViewById<Button>(Resource.Id.imgdown);
                    play = view.FindViewById<Button>(Resource.Id.imgplay);
                   

                    progressbar = view.FindViewById<ProgressBar>(Resource.Id.progressBar1);
                    txtprogress = view.FindViewById<TextView>(Resource.Id.txtVolume);
                }


                // txtVolume is the same view as txtprogress, so binding writes Heading over any
                // progress text shown there.
                view.FindViewById<TextView>(Resource.Id.txtVolume).Text = item.Heading;
                view.FindViewById<TextView>(Resource.Id.heding).Text = item.Channame;
                view.FindViewById<TextView>(Resource.Id.Singer).Text = item.Singername;
                // Stores the current position on both buttons so their handlers find the right row
                // after recycling.
                img.SetTag(Resource.Id.imgdown, position);
                play.SetTag(Resource.Id.imgplay, position);

                #region DownloadOnlyOnce
                client.DownloadProgressChanged += delegate (object sender, DownloadProgressChangedEventArgs e)
                {
                    /// RecivedBytes
                    double bytesIn = e.BytesReceived;
                    /// TotalBytes
                    double totalBytes = e.TotalBytesToReceive;
                    /// Percentage 
                    double percentage = bytesIn / totalBytes * 100;
                    // Example: 512 of 2048 bytes gives 25, shown as "25%" and set as the bar's
                    // progress.
                    txtprogress.Text = Math.Truncate(percentage) + "%";
                    progressbar.Progress = Convert.ToInt16(Math.Truncate(percentage));

                };
                // Handles both success and failure of one download, then updates the shared
                // counter.
                client.DownloadDataCompleted += delegate (object sender1, DownloadDataCompletedEventArgs e)
                    {

                        // The file is named after the chant number: for example, chant 12 becomes
                        // 12.mp3 in the personal folder, and an existing file of that name is
                        // overwritten.
                        string filename = item.Channum + ".mp3";
                        string path = Path.Combine(storagePath, filename);
                        SqliteDB sqlite_db = new SqliteDB();
                        if (e.Error == null)
                        {
                            byte[] filebytes = e.Result;
                            progressbar.Progress = 0;
                            txtprogress.Text ="تم";
                            File.WriteAllBytes(path, filebytes);
                            //update and insert to database
                            var n = sqlite_db.selectchant(item.Channum);
                            // Inserts only if the chant is still absent, so the chant table gets
                            // no second row for it.
                            if (n == "")
                            {
                                sqlite_db.InsertToChant( item.Channum, item.Channame, "",item.Chanurl, item.Chantime,item.ChantOrder, item.Singernum);

                            }

                            Toast _toast = Toast.MakeText(this.context, "  تم حفظ-" + item.Channame, ToastLength.Short);
                            _toast.Show();
                        }
                        else
                        {
                            // a failed download shows its button again, and its row stays in the list
                            item.visible = true;
                            this.NotifyDataSetChanged();
                        }
                        // Runs after both success and failure, so every finished download lowers
                        // the counter exactly once.
                        int countdownload = 0;
                        countdownload = sqlite_db.getcountdownload();
                        countdownload--;
                        sqlite_db.update(countdownload);
                        // Rows are removed only when no download is running, so the positions
                        // recorded earlier still match the list.
                        if (sqlite_db.getcountdownload() == 0)
                        {
                           
                            // Positions arrive highest first, so a removal never shifts a row
                            // still to be removed. For example, with 5 and 2, removing 5 first
                            // leaves row 2 in place, while removing 2 first would move row 5 to 4.
                            int[] positions = sqlite_db.getallposition();
                            int countposition = sqlite_db.countposition();
                            for (int i = 0; i < countposition; i++)
                            {
                               // Rows made visible again by a failure are kept, and positions past
                               // the end of the list are skipped.
                               if (positions[i] < items.Count && !items[positions[i]].visible)
                                   items.RemoveAt(positions[i]);
                                this.NotifyDataSetChanged();

                            }
                            // Clears the counter and the stored positions for the next batch of
                            // downloads.
                            sqlite_db.update( 0);
                            sqlite_db.deleteallposition();


                        }

                    };
                #endregion
                // A visible row shows its download button; a pending row shows the progress bar
                // and text instead.
                if (item.visible == true)
                {
                    progressbar.Visibility = ViewStates.Invisible;
                    txtprogress.Visibility = ViewStates.Invisible;
                    img.Visibility = ViewStates.Visible;
                }
                else {
                    img.Visibility = ViewStates.Invisible;

                    progressbar.Visibility = ViewStates.Visible;
                    txtprogress.Visibility = ViewStates.Visible;
                }
              

                return view;
            }
        }
        /// <summary>
        /// Row data for the list. visible is true while the download button shows and false once a
        /// download of the row has started.
        /// </summary>
        public class TableItem
        {
            public string Heading;
            public int Channum;
            public string Channame;
            public string Chanurl;
            public string Chantime;
            public int Singernum ;
            public string Singername;
            public int SingerImage;
            public string ChantOrder;
            public bool visible = true;
            public TableItem(string Heading,int Channum,string Channame, string Chanurl,string Chantime,int Singernum,
                string Singername, int SingerImage, string ChantOrder)
            {
                this.Heading = Heading;
                this.Channum = Channum;
                this.Channame = Channame;
                this.Chanurl = Chanurl;
                this.Chantime = Chantime;
                this.Singernum = Singernum;
                this.Singername = Singername;
                this.SingerImage = SingerImage;
                this.ChantOrder = ChantOrder;
            }

        }
        /// <summary>
        /// Asks the service for every singer; the completion handler stores those missing locally.
        /// </summary>
        public void insertsingers()
        {
            soundapp.nzawamel.ZawamelService ws = new soundapp.nzawamel.ZawamelService();

            ws.getallsingerlistAsync("thismyapp");
            ws.getallsingerlistCompleted += Nws_getallsingerlistCompleted;
        }

        private void Nws_getallsingerlistCompleted(object sender, soundapp.nzawamel.getallsingerlistCompletedEventArgs e)
        {
            if (e.Error != null)
                return;
            soundapp.nzawamel.singer[] singerlist = e.Result;
          
            SqliteDB sqlite_db = new SqliteDB();
            foreach (soundapp.nzawamel.singer item in singerlist)
            {
                // Only singers whose number is absent are inserted, so repeated runs add no
                // duplicates.
                string n = sqlite_db.selectsinger(Convert.ToInt16(item.singernum));
                if (n == "")
                {
                    sqlite_db.InsertToSinger(Convert.ToInt16(item.singernum), item.singername, item.singerimage, item.singeremail, item.singermobile, item.singerorder);

                }
            }
        }
        /// <summary>
        /// Reuses one player. Reset clears the previous source so SetDataSource can be called
        /// again, and Prepare blocks until the file is ready. Duration, in milliseconds, then sets
        /// the seek bar range.
        /// </summary>
        public void PreparePlayer(string filePath)
        {
            if (player == null)
                player = new MediaPlayer();

            player.Reset();
            player.SetDataSource(filePath);
            player.Prepare();

            seekBar1.Max = player.Duration;
        }
        /// <summary>
        /// Stops playback, ignoring any exception, then opens Activitysingeritems instead of
        /// running the default back behavior, so this method does not finish the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                player.Stop();
            }
            catch
            {
            }
            Intent intent = new Intent(this, typeof(Activitysingeritems));
            this.StartActivity(intent);
        }



    }
}
