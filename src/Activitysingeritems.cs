/*
 * Two portrait list screens show the singers stored in the local SQLite table. Activitysingeritems
 * rebuilds its list from SqliteDB.getallsinger() every time it resumes. When that yields no rows
 * and a connection check passes, it calls the remote service, stores singers whose number is not
 * yet in the table, rereads the table into the same list and refreshes the adapter.
 * Activitysingeritemsthatsaved reads the table once in OnCreate, shows names only, and opens
 * Activitysingeritems when nothing is stored. Each screen keeps its own TableItem list, and its
 * nested adapter reads that list by reference, so adding to the list and notifying the adapter is
 * what updates the view.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using soundapp.nzawamel;
using Android.Media;
using Android.Webkit;
using Android.Gms.Ads;
using Android.Graphics;
using Android.Content.PM;
using AndroidSQLite;

namespace soundapp
{
    [Activity(Label = "Activitysingeritems",ScreenOrientation =ScreenOrientation.Portrait)]
    public class Activitysingeritems : Activity
    {


        /// <summary>
        /// Raw rows from getallsinger(), read by the TableItem constructor calls as: column 0 the
        /// singer number, 1 the name, 2 a drawable name, then email, mobile and order.
        /// </summary>
        private string[,] singerslist = null;

        /// <summary>
        /// Binds TableItem rows to the subsingerscustomlist layout. The constructor keeps a
        /// reference to the activity's list rather than a copy, so rows added later appear once
        /// NotifyDataSetChanged is called.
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
            /// The position doubles as the id, so the row at position 3 reports id 3.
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
            /// A recycled convertView still shows another row's values, so the title and the image
            /// are both overwritten on every call.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var item = items[position];

                View view = convertView;
                if (view == null) 
                    view = context.LayoutInflater.Inflate(Resource.Layout.subsingerscustomlist, null);

                view.FindViewById<TextView>(Resource.Id.title).Text = item.singername;

                // singerimage is already a drawable resource id, resolved by GetIdentifier when
                // the row was built.
                view.FindViewById<ImageView>(Resource.Id.subimage).SetImageResource(item.singerimage);
                return view;
            }
        }
       
        /// <summary>
        /// One list row. singerimage holds a drawable resource id; the other fields keep the stored
        /// strings.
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
        /// Shared by OnResume, the download completion handler and the click handler. Click
        /// positions index straight into it, so it must stay in the order the adapter shows.
        /// </summary>
        private List<TableItem> tableItems = new List<TableItem>();

        ListView listv;
        LinearLayout progressLayout;
        /// <summary>
        /// Only lays out the screen and finds its views. Loading is left to OnResume, so the list
        /// is rebuilt each time the screen comes back to the front.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.items_subs);
            listv = FindViewById<ListView>(Resource.Id.lvsubs);
            progressLayout = FindViewById<LinearLayout>(Resource.Id.progressLayout);
            Title = "التحميل";
          
        

        }

        protected override void OnResume()
        {
            base.OnResume();
            int countsingers = 0;
            // Cleared first because OnResume runs on every return to the screen and would
            // otherwise append the same singers again.
            tableItems.Clear();
            
                SqliteDB sc = new SqliteDB();
                singerslist = sc.getallsinger();

                // Scans rows 0 to 999 and keeps only rows whose number column is non-null;
                // countsingers counts the kept rows, e.g. 7 stored singers give 7.
                for (int i=0;i<1000;i++)
                {
                    if (singerslist[i, 0] != null)
                    {
                        // Convert.ToInt16 turns the number text into the id, e.g. "12" becomes 12,
                        // and throws on text that is not a number between -32768 and 32767.
                        // GetIdentifier maps column 2 to a drawable id in this package and gives 0
                        // when no drawable has that name.
                        tableItems.Add(new TableItem(Convert.ToInt16(singerslist[i, 0]), singerslist[i, 1], Resources.GetIdentifier(singerslist[i, 2], "drawable",PackageName),singerslist[i,3],singerslist[i,4],singerslist[i,5]));
                        countsingers++;
                    }
                }
            
     
            // Only an empty table starts the first download. With a connection, the progress bar
            // is shown and insertsingers makes the remote call; without one, an alert asks for an
            // internet connection and the list stays empty.
            if (countsingers==0)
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
                        // OK only hides the progress bar; nothing is retried until the next
                        // OnResume.
                        progressLayout.Visibility = ViewStates.Gone;
                    });
                    alert.Show();

                }

            }
            else
                progressLayout.Visibility = ViewStates.Gone;

            // A new adapter is set on each resume, but it wraps the same tableItems list, so the
            // completion handler's additions reach whichever adapter is current.
            listv.Adapter = new Activitysingeritems.HomeScreenAdapter(this, tableItems);
            // Removing before adding keeps one handler attached across repeated resumes; otherwise
            // one tap would open Activitylist once per resume.
            listv.ItemClick -= OnListItemClick;
            listv.ItemClick += OnListItemClick;

        }

        /// <summary>
        /// Sends the tapped row's number, name and drawable id to Activitylist; the image goes as
        /// an int extra.
        /// </summary>
        void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var t = tableItems[e.Position];
            
            var intent = new Intent(this, typeof(Activitylist));
            intent.PutExtra("numsinger", t.singernum);
            intent.PutExtra("namesinger", t.singername);
            intent.PutExtra("imagesinger", t.singerimage);
            StartActivity(intent);
            
        }

        /// <summary>
        /// Starts the asynchronous fetch with a fixed string argument; the result arrives in
        /// Nws_getallsingerlistCompleted.
        /// </summary>
        public void insertsingers()
        {
  
                ZawamelService nws = new ZawamelService();
                nws.getallsingerlistAsync("thismyapp");
                nws.getallsingerlistCompleted += Nws_getallsingerlistCompleted;
         
        }

        /// <summary>
        /// On error, only the progress bar is hidden and the list stays empty. Otherwise each
        /// returned singer is inserted only when selectsinger returns an empty string for its
        /// number, so numbers already stored are not added twice.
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

                // The list is rebuilt from the table rather than from e.Result, so it holds the
                // same stored form that OnResume would build. tableItems was emptied by OnResume
                // before the download began.
                string[,] singerslist1 = sc.getallsinger();

                for (int i = 0; i < 1000; i++)
                {
                    if (singerslist1[i, 0] != null)
                    {
                        tableItems.Add(new TableItem(Convert.ToInt16(singerslist1[i, 0]), singerslist1[i, 1], Resources.GetIdentifier(singerslist1[i, 2], "drawable", PackageName), singerslist1[i, 3], singerslist1[i, 4], singerslist1[i, 5]));
                  
                    }
                }

                (listv.Adapter as BaseAdapter)?.NotifyDataSetChanged();
                progressLayout.Visibility = ViewStates.Gone;
            
        }

        /// <summary>
        /// Back opens MainActivity instead of calling the base method, so this screen is not
        /// finished here and stays below the new one.
        /// </summary>
        public override void OnBackPressed()
        {
            var intent = new Intent(this, typeof(MainActivity));
            StartActivity(intent);
        }

        

    }


    /// <summary>
    /// Offline variant of the singer list: it only reads rows already stored, never calls the
    /// remote service itself, and sends taps to ActivityListChant.
    /// </summary>
    [Activity(Label = "Activitysingeritemsthatsaved",ScreenOrientation=ScreenOrientation.Portrait)]
    public class Activitysingeritemsthatsaved : Activity
    {
        /// <summary>
        /// Same binding as the other adapter, except that only the title is set and no image is
        /// assigned to the row view.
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

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var item = items[position];

                View view = convertView;
                if (view == null) // no view to re-use, create new
                    view = context.LayoutInflater.Inflate(Resource.Layout.subsingerscustomlist, null);

                view.FindViewById<TextView>(Resource.Id.title).Text = item.singername;

                 
                return view;
            }
        }

        ListView listv;
        LinearLayout progressLayout;

        /// <summary>
        /// Unlike the other TableItem, singerimage keeps the stored drawable name as text and is
        /// never turned into a resource id.
        /// </summary>
        public class TableItem
        {
            public int singernum;

            public string singername;

            public string singerimage;
            public string singeremail;
            public string singermobile;
            public string singerorder;

            public TableItem(int singernum, string singername, string singerimage, string singeremail, string singermobile, string singerorder)
            {
                this.singernum = singernum;
                this.singername = singername;
                this.singerimage = singerimage;
                this.singeremail = singeremail;
                this.singermobile = singermobile;
                this.singerorder = singerorder;
            }
        }

        private List<TableItem> tableItems = new List<TableItem>();
        private string[,] singerslist = null;
        /// <summary>
        /// All loading happens once here, not in OnResume, so rows stored while this screen is in
        /// the background appear only after it is recreated.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            int countsingers = 0;
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.items_subs);
            listv = FindViewById<ListView>(Resource.Id.lvsubs);
            progressLayout = FindViewById<LinearLayout>(Resource.Id.progressLayout);
         
            SqliteDB sc1= new SqliteDB();
            singerslist = sc1.getallsinger();

            for (int i = 0; i < 1000; i++)
            {
                if (singerslist[i, 0] != null)
                {
                    tableItems.Add(new TableItem(Convert.ToInt16(singerslist[i, 0]), singerslist[i, 1], singerslist[i, 2],singerslist[i,3],singerslist[i,4],singerslist[i,5]));
                    countsingers++;
                }
            }
            // With nothing stored it opens the downloading screen. It does not finish itself and
            // still attaches an adapter over the empty list.
            if (countsingers == 0)
            {
                var intent = new Intent(this, typeof(Activitysingeritems));
                StartActivity(intent);
            }
            else
                progressLayout.Visibility = ViewStates.Gone;

            listv.Adapter = new Activitysingeritemsthatsaved.HomeScreenAdapter(this, tableItems);
            // Attached once, since OnCreate runs once per activity instance.
            listv.ItemClick += OnListItemClick;
        }

        void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var t = tableItems[e.Position];

            var intent = new Intent(this, typeof(ActivityListChant));
            intent.PutExtra("numsinger", t.singernum);
            intent.PutExtra("namesinger", t.singername);
            // imagesinger goes as a string extra here, while MainActivity sends an int under the
            // same key, so ActivityListChant must read the type that matches its caller.
            intent.PutExtra("imagesinger", t.singerimage);
            StartActivity(intent);

        }

        /// <summary>
        /// Back opens MainActivity without finishing this screen.
        /// </summary>
        public override void OnBackPressed()
        {
            var intent = new Intent(this, typeof(MainActivity));
            StartActivity(intent);
        }
    }
}
