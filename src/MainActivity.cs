/*
 * Launcher screen that shows the stored singers in a grid and leads to the download and chant
 * screens. OnCreate starts MyServices and wires the download and share icons. OnResume rebuilds
 * the grid from the SQLite table each time. On an empty table with a connection, it fetches
 * singers remotely, stores the new ones, and appends the reread rows to the list the adapter
 * holds. Tapping a singer opens ActivityListChant with its number, name and drawable id.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Telephony;
using System.Collections.Generic;
using Android.Views;
using System;
using Android.Webkit;
using Android.Media;
using Android.Util;
using soundapp.nzawamel;
using AndroidSQLite;
using Android.Runtime;
using Android.Graphics;
using Android.Gms.Ads;
using Java.Util;
using Java.Net;
using Android.Preferences;
using Android.Database;
using Android.Content.PM;
using SQLite;

namespace soundapp
{
    [Activity(Label = "اغاني يمنية", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait, Icon = "@drawable/notification_image")]
    public class MainActivity : Activity
    {

        /// <summary>
        /// Raw rows of the last getallsinger() call, with columns number, name, drawable name,
        /// email, mobile and order.
        /// </summary>
        private string[,] singerslist = null;

        /// <summary>
        /// Binds rows to the customlist layout used by the grid. It holds the activity's list by
        /// reference, so later additions show after NotifyDataSetChanged.
        /// </summary>
        public class HomeScreenAdapter : BaseAdapter<TableItem>
        {
            private List<TableItem> items;
            private Activity context;

            public HomeScreenAdapter(Activity context, List<TableItem> items)
            {
                this.context = context;
                this.items = items;
            }

            /// <summary>
            /// The position serves as the id, e.g. the fifth cell reports 4.
            /// </summary>
            public override long GetItemId(int position)
            {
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

            /// <summary>
            /// A recycled cell still carries the previous row's values, so the text and the image
            /// are both set on every call.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var item = items[position];

                View v = convertView;
                if (v == null) // no view to re-use, create new
                    v = context.LayoutInflater.Inflate(Resource.Layout.customlist, null);

                v.FindViewById<TextView>(Resource.Id.Text1).Text = item.singername;
                v.FindViewById<ImageView>(Resource.Id.image).SetImageResource(item.singerimage);


                return v;
            }
        }

        /// <summary>
        /// Grid row. singerimage is a drawable resource id, looked up by name when the row is
        /// built.
        /// </summary>
        public class TableItem
        {
            public int singernum;

            public string singername;

            public int singerimage;
            public string singeremail;
            public string singermobile;
            public string singerorder;

            public TableItem(int singernum, string singername, int singerimage, string singeremail, string singermobile, string singerorder)
            {
                this.singernum = singernum;
                this.singername = singername;
                this.singerimage = singerimage;
                this.singeremail = singeremail;
                this.singermobile = singermobile;
                this.singerorder = singerorder;
            }
        }


        /// <summary>
        /// A single list for the activity's lifetime; the adapter, the download handler and the
        /// click handler all index into it.
        /// </summary>
        private List<TableItem> tableItems = new List<TableItem>();

        LinearLayout progressLayout;
        GridView list;
        /// <summary>
        /// Sets up the views and starts MyServices on each creation; the grid's contents are loaded
        /// later, in OnResume.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
        
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.mainactivity);
            StartService(new  Intent(this,typeof(MyServices)));

            ImageView imgdownload = FindViewById<ImageView>(Resource.Id.imgdownload);
            ImageView imgshare = FindViewById<ImageView>(Resource.Id.imgshare);
            ImageView imgrate = FindViewById<ImageView>(Resource.Id.imgrate);

            progressLayout = FindViewById<LinearLayout>(Resource.Id.progressLayout);
            

            imgdownload.Click += Imgdownload_Click;
            imgshare.Click += Imgshare_Click;

            list = FindViewById<GridView>(Resource.Id.grid);


            


        }


        protected override void OnResume()
        {
            base.OnResume();
            int countsingers = 0;
            // Clearing keeps repeated resumes from stacking duplicate singers in the grid.
            tableItems.Clear();

            SqliteDB sc = new SqliteDB();
            singerslist = sc.getallsinger();

            // Checks rows 0 to 999 and skips rows whose number column is null; e.g. with 7 stored
            // singers, 7 cells are added and countsingers ends at 7.
            for (int i = 0; i < 1000; i++)
            {
                if (singerslist[i, 0] != null)
                {
                    // Column 0 becomes a 16-bit number through Convert.ToInt16, and column 2 is
                    // resolved to a drawable id in this package, which is 0 if no drawable has
                    // that name.
                    tableItems.Add(new TableItem(Convert.ToInt16(singerslist[i, 0]), singerslist[i, 1], Resources.GetIdentifier(singerslist[i, 2], "drawable", PackageName), singerslist[i, 3], singerslist[i, 4], singerslist[i, 5]));
                    countsingers++;
                }
            }

            // Only an empty table leads to the network. A live connection shows the progress bar
            // and starts insertsingers; otherwise an alert asks for a connection, and OK hides the
            // bar.
            if (countsingers == 0)
            {
                Testconnection tc = new Testconnection();
                if (tc.CheckInternetConnection())
                {
                    progressLayout.Visibility = ViewStates.Visible;
                    insertsingers();
                }
                else
                {
                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                    alert.SetTitle("الاتصال للانترنت");
                    alert.SetMessage("الاتصال للانترنت مطلوب ");
                    alert.SetPositiveButton("موافق", (senderAlert, args) =>
                    {
                        progressLayout.Visibility = ViewStates.Gone;
                    });
                    alert.Show();

                }

            }
            else
                progressLayout.Visibility = ViewStates.Gone;

            // The adapter is replaced on each resume but wraps the same tableItems, which the
            // download handler fills later.
            list.Adapter = new HomeScreenAdapter(this, tableItems);
            // Detaching before attaching means one tap opens one screen, however often OnResume
            // has run.
            list.ItemClick -= OnListItemClick;
            list.ItemClick += OnListItemClick;

        }



        /// <summary>
        /// Back sends the whole task to the background instead of finishing the launcher, so the
        /// app later resumes on this screen.
        /// </summary>
        public override void OnBackPressed()
        {
            MoveTaskToBack(true);
        }


        /// <summary>
        /// Shares a fixed link as plain text through the system chooser.
        /// </summary>
        private void Imgshare_Click(object sender, EventArgs e)
        {
            Intent shareint = new Intent(Intent.ActionSend);
            shareint.PutExtra(Intent.ExtraText, "https://play.google.com/store/apps/details?id=com.qualevo.songyemen");
            shareint.SetType("text/plain");
            StartActivity(Intent.CreateChooser(shareint, "Share With..."));
        }


        /// <summary>
        /// Opens the downloading singer list.
        /// </summary>
        private void Imgdownload_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(Activitysingeritems));
            StartActivity(intent);
        }

        /// <summary>
        /// The tapped position indexes tableItems directly; this matches the grid because the
        /// adapter reads the same list.
        /// </summary>
        void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var t = tableItems[e.Position];

            var intent = new Intent(this, typeof(ActivityListChant));
            intent.PutExtra("numsinger", t.singernum);
            intent.PutExtra("namesinger", t.singername);
            intent.PutExtra("imagesinger", t.singerimage);
            StartActivity(intent);

        }


        /// <summary>
        /// Starts the remote singer fetch with a fixed string argument;
        /// Nws_getallsingerlistCompleted handles the result.
        /// </summary>
        public void insertsingers()
        {

            ZawamelService nws = new ZawamelService();
            nws.getallsingerlistAsync("thismyapp");
            nws.getallsingerlistCompleted += Nws_getallsingerlistCompleted;

        }

        /// <summary>
        /// On error, only the progress bar is hidden. Otherwise a singer is inserted only when
        /// selectsinger returns an empty string for its number. The whole table is then reread,
        /// appended to tableItems, and the grid is told to redraw.
        /// </summary>
        private void Nws_getallsingerlistCompleted(object sender, getallsingerlistCompletedEventArgs e)
        {
            SqliteDB sc = new SqliteDB();

            if (e.Error != null)
            {
                progressLayout.Visibility = ViewStates.Gone;
                return;
            }
                foreach (singer s in e.Result)
                {
                    if (sc.selectsinger(Convert.ToInt16(s.singernum)) == "")
                    {
                        sc.InsertToSinger(Convert.ToInt16(s.singernum), s.singername, s.singerimage, s.singeremail, s.singermobile, s.singerorder);
                    }
                }

                // Reading back from the table gives the grid the stored form, with drawable names
                // resolved the same way OnResume resolves them.
                string[,] singerslist1 = sc.getallsinger();

                for (int i = 0; i < 1000; i++)
                {
                    if (singerslist1[i, 0] != null)
                    {
                        tableItems.Add(new TableItem(Convert.ToInt16(singerslist1[i, 0]), singerslist1[i, 1], Resources.GetIdentifier(singerslist1[i, 2], "drawable", PackageName), singerslist1[i, 3], singerslist1[i, 4], singerslist1[i, 5]));

                    }
                }

                (list.Adapter as BaseAdapter)?.NotifyDataSetChanged();
                progressLayout.Visibility = ViewStates.Gone;
            
        }

        


    }
}
