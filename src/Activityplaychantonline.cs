/*
 * Streams one singer's chants from remote URLs with play/pause, seek, next and previous controls.
 * OnCreate starts the chant passed in the intent on a background thread, while a web service call
 * fills chantforsinger with the singer's chants that are not saved locally. Next, previous and
 * Player_Completion find the current chant by comparing thismusicplay with column 0 and take its
 * stream URL from column 4. They then load it on a worker thread behind a progress dialog and post
 * the view updates back with RunOnUiThread. A 500 ms timer mirrors the player position into the
 * seek bar and the elapsed label.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Timers;
using System.Net.NetworkInformation;
using System.Json;
using Android.Content.PM;
using Android.Graphics;

namespace soundapp
{
    [Activity(Label = "Activityplaychantonline", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Activityplaychantonline : Activity
    {
        private System.Timers.Timer timing;
        private int numsinger;
        private int imagesinger;
        private int numchant;
        private SeekBar seekBar1;
        private TextView txtchantname;
        private TextView txtdown;
        private TextView txtelapsedtime;
        private TextView txtfulltime;
        /// <summary>
        /// Count of rows kept by the service handler; it stays 0 until that handler has run, so
        /// next and previous find no match before then.
        /// </summary>
        private int countrowmusic;
        private int currentmusicplay;
        private LinearLayout linplaybutton;
        private LinearLayout linseekbar;
        string namesinger = "";
        private static bool adrequestonline = false;
        string chanturl = "";
        string namechant = "";
        ListView list;
        /// <summary>
        /// Column 0 text of the chant playing; it is set to the intent's chant number only after
        /// the first stream starts.
        /// </summary>
        string thismusicplay = "";
        /// <summary>
        /// Holds 500 rows: column 0 is the chant number, 1 the name, 2 and 3 are empty, 4 the full
        /// stream URL and 5 the singer number. The service handler fills it from row 0 upward.
        /// </summary>
        private string[,] chantforsinger = new string[500, 6];
        /// <summary>
        /// Label text for the new chant: the buttons and Player_Completion write it on the UI
        /// thread, and the worker's later UI callback reads it.
        /// </summary>
        string songname = "";

        /// <summary>
        /// Static, so all instances of this activity share one player; every track change releases
        /// it and assigns a new one.
        /// </summary>
        protected static MediaPlayer player;

        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
            // Create your application here


            SetContentView(Resource.Layout.activity_playchantonline);

            AdView adView = FindViewById<AdView>(Resource.Id.Adsearchly2);
            AdRequest adRequest = new AdRequest.Builder().Build();
            adView.LoadAd(adRequest);

            numsinger = Intent.GetIntExtra("singernum", 0);
            namesinger = Intent.GetStringExtra("singername");
            // The value is used below as a drawable resource id for the singer image.
            imagesinger = Intent.GetIntExtra("singerimage", 0);
            numchant = Intent.GetIntExtra("chantnum", 0);
            chanturl = Intent.GetStringExtra("chanturl");
            namechant = Intent.GetStringExtra("chantname");


            ImageView singerimageview = (ImageView)FindViewById(Resource.Id.singerimage2);
            seekBar1 = FindViewById<SeekBar>(Resource.Id.seekBar1);


            txtchantname = (TextView)FindViewById(Resource.Id.txtchantname);
            txtelapsedtime = (TextView)FindViewById(Resource.Id.textView4);
            txtfulltime = (TextView)FindViewById(Resource.Id.textView5);
            Button btnplaypuss = FindViewById<Button>(Resource.Id.btnplaypuss);

            soundapp.nzawamel.ZawamelService nzawamelservice = new nzawamel.ZawamelService();
            // Starts the asynchronous chant list request; Nzaw_getchantforsingerlistCompleted
            // fills chantforsinger when the request returns.
            nzawamelservice.getchantforsingerlistAsync("thismyapp",numsinger);
            nzawamelservice.getchantforsingerlistCompleted += Nzaw_getchantforsingerlistCompleted;
            singerimageview.SetImageResource(imagesinger);


            Title = namesinger;


            timing = new System.Timers.Timer();
            timing.Interval = 500;
            timing.Elapsed += new ElapsedEventHandler(t_Elapsed);
            // Indeterminate dialog shown while the first stream prepares; the worker hides it on
            // success and on failure.
            Android.App.ProgressDialog progressDialog1 = Android.App.ProgressDialog.Show(this, "يرجى الانتظار...", "جاري التحضير...",true);


            // Preparing a remote stream blocks, so it runs on its own thread, and views are
            // touched only inside RunOnUiThread.
            new System.Threading.Thread(new System.Threading.ThreadStart(delegate
            {
                try
                {
                    // PreparePlayer sets the seek bar maximum from this prepared instance, which
                    // is then released and replaced by a MediaPlayer.Create player that actually
                    // plays.
                    PreparePlayer(chanturl);
                    if (player != null)
                    {
                        player.Release();
                    }
                    player = MediaPlayer.Create(this, Android.Net.Uri.Parse(chanturl));
                    player.Start();
                    this.timing.Start();
                    RunOnUiThread(() => {
                        progressDialog1.Hide();
                        TimeSpan t = TimeSpan.FromMilliseconds(player.Duration);
                        string countDown = t.ToString(@"mm\:ss");
                        txtfulltime.Text = countDown;
                        txtchantname.Text = namechant;
                        // Because thismusicplay is set only here, next and previous cannot find
                        // the current chant until this first stream has started.
                        thismusicplay = numchant.ToString();
                    });
                }
                catch
                {
                    // the chant could not be streamed: the dialog closes and the app goes on
                    RunOnUiThread(() => progressDialog1.Hide());
                }
            })).Start();
            btnplaypuss.Click += (e, t) =>
			{
				// txtelapsedtime.Enabled serves as the playing flag: while it is true a click
				// pauses and clears it, otherwise a click resumes.
				if (txtelapsedtime.Enabled == true)
				{
					btnplaypuss.SetBackgroundResource(Resource.Drawable.play);
					txtelapsedtime.Enabled = false;
					player.Pause();
					this.timing.Stop();

				}
				else
				{
					btnplaypuss.SetBackgroundResource(Resource.Drawable.pausen);
					txtelapsedtime.Enabled = true;
					player.Start();
					this.timing.Start();

				}

			};

			seekBar1.ProgressChanged += (sender, e) =>
			{
				// Only user drags seek; the timer's Progress updates raise this event with
				// FromUser false.
				if (e.FromUser)
				{
					player.SeekTo(seekBar1.Progress);
				}
			};

			Button btnnextonlinechant = FindViewById<Button>(Resource.Id.btnplaysoundnextonline);

			btnnextonlinechant.Click += (e, t) =>
			{
				Android.App.ProgressDialog progressDialog = Android.App.ProgressDialog.Show(this, "يرجى الانتظار...", "جاري التحضير...",true);

				btnplaypuss.SetBackgroundResource(Resource.Drawable.pausen);
				string nextplay = "";
				string nextchantitem = "";
				this.timing.Stop();
				// Forward search with wrap: a match at the last row (j = countrowmusic - 1) picks
				// row 0.
				for (int j = 0; j < countrowmusic; j++)
				{
					if (thismusicplay == chantforsinger[j, 0])
					{
						if (j + 1 < countrowmusic)
						{


							nextchantitem = chantforsinger[j + 1, 0];
							nextplay = chantforsinger[j + 1, 4];
							namechant = chantforsinger[j + 1, 1];
							songname = namechant;

						}
						else
						{
							nextchantitem = chantforsinger[0, 0];
							nextplay = chantforsinger[0, 4];
							namechant = chantforsinger[0, 1];
							songname = namechant;
						}
					}
				}
				// With no match, for example before the list arrives or when the current chant was
				// left out as saved, the dialog closes, the timer resumes and the current track
				// keeps playing.
				if (nextplay == "")
				{
					progressDialog.Hide();
					this.timing.Start();
					return;
				}
				// The selection moves before the stream loads, so after a failed load
				// thismusicplay already points at the new chant.
				thismusicplay = nextchantitem;

				new System.Threading.Thread(new System.Threading.ThreadStart(delegate
				{
					try
					{
						PreparePlayer(nextplay);
						if (player != null)
						{
							player.Release();
						}
						player = MediaPlayer.Create(this, Android.Net.Uri.Parse(nextplay));
						player.Start();
						this.timing.Start();
						RunOnUiThread(() => {
							progressDialog.Hide();
							TimeSpan span = TimeSpan.FromMilliseconds(player.Duration);
							string countDown = span.ToString(@"mm\:ss");
							txtfulltime.Text = countDown;
							txtchantname.Text = songname;
							// Completion is attached to the new player on the UI thread so
							// playback advances when this track ends.
							player.Completion += Player_Completion;
						});
					}
					catch
					{
						RunOnUiThread(() => progressDialog.Hide());
					}
				})).Start();
			};

			Button btnsoundbeforeonline = FindViewById<Button>(Resource.Id.btnplaysoundbeforeonline);

			btnsoundbeforeonline.Click += (e, t) =>
			{
				Android.App.ProgressDialog progressDialog = Android.App.ProgressDialog.Show(this, "يرجى الانتظار...", "جاري التحضير...",true);
				btnplaypuss.SetBackgroundResource(Resource.Drawable.pausen);
				string chantbefore = "";
				string nextplay = "";
				string songname2 = "";
				this.timing.Stop();
				// Backward search: a match at row 0 wraps to the last kept row.
				for (int j = countrowmusic - 1; j >= 0; j--)
				{
					if (thismusicplay == chantforsinger[j, 0])
					{
						if (j > 0)
						{
							nextplay = chantforsinger[j - 1, 4];
							chantbefore = chantforsinger[j - 1, 0];
							songname2 = chantforsinger[j - 1, 1];
							songname = songname2;
						}
						else
						{
							nextplay = chantforsinger[countrowmusic - 1, 4];
							chantbefore = chantforsinger[countrowmusic - 1, 0];
							songname2 = chantforsinger[countrowmusic - 1, 1];
							songname = songname2;
						}
					}
				}
				if (nextplay == "")
				{
					progressDialog.Hide();
					this.timing.Start();
					return;
				}
				thismusicplay = chantbefore;

				new System.Threading.Thread(new System.Threading.ThreadStart(delegate
				{
					try
					{
						PreparePlayer(nextplay);
						if (player != null)
						{
							player.Release();
						}
						player = MediaPlayer.Create(this, Android.Net.Uri.Parse(nextplay));
						player.Start();
						this.timing.Start();
						RunOnUiThread(() => {
							progressDialog.Hide();
							TimeSpan span = TimeSpan.FromMilliseconds(player.Duration);
							string countDown = span.ToString(@"mm\:ss");
							txtfulltime.Text = countDown;
							txtchantname.Text = songname;
							player.Completion += Player_Completion;
						});
					}
					catch
					{
						RunOnUiThread(() => progressDialog.Hide());
					}
				})).Start();
			};
		}

		/// <summary>
		/// Web service callback that returns early on error, leaving the list empty. Each result's
		/// chanturl gets one of two base URLs depending on whether it contains a marker substring.
		/// Chants for which selectchant returns a non-empty value are skipped, so only unsaved
		/// chants are kept. i counts kept rows, so they fill rows 0..i-1 with no gaps, and more
		/// than 500 kept rows do not fit the array.
		/// </summary>
		private void Nzaw_getchantforsingerlistCompleted(object sender, nzawamel.getchantforsingerlistCompletedEventArgs e)
        {
            nzawamel.Chant[] resultlist;

            if (e.Error != null)
                return;
            resultlist = e.Result;
            AndroidSQLite.SqliteDB mysqlitedb = new AndroidSQLite.SqliteDB();
            int i = 0;
            foreach (var item in resultlist)
            {
                // chantnum must be numeric text within Int16 range for this lookup.
                string savedchant = mysqlitedb.selectchant(Convert.ToInt16(item.chantnum));
                string urlmusic = item.chanturl;
                if (urlmusic.Contains("shylt"))
                {
                    urlmusic = "http://sheelat.com/uploads/songs/" + item.chanturl;
                }
                else
                {
                    urlmusic = "http://chants-host.example/chants/" + item.chanturl;
                }
                if (savedchant == "")
                {
                    chantforsinger[i, 0] = item.chantnum;
                    chantforsinger[i, 1] = item.chantname;
                    chantforsinger[i, 2] = "";
                    chantforsinger[i, 3] = "";
                    chantforsinger[i, 4] = urlmusic;
                    chantforsinger[i, 5] = numsinger.ToString();
                    i++;
                }
                // Updated for each item, so after the loop it equals the number of kept rows: 10
                // results with 3 saved give 7.
                countrowmusic = i;

            }
        }

        /// <summary>
        /// Runs when a stream ends. It advances to the next row with wrap, loads that row behind a
        /// progress dialog on a worker thread and re-attaches itself to the new player.
        /// </summary>
        private void Player_Completion(object sender, EventArgs e)
        {
            Android.App.ProgressDialog progressDialog = Android.App.ProgressDialog.Show(this, "يرجى الانتظار...", "جاري التحضير...",true);
            string nextplay = "";
            string nextchantitem = "";
            this.timing.Stop();
            for (int j = 0; j < countrowmusic; j++)
            {
                if (thismusicplay == chantforsinger[j, 0])
                {
                    if (j + 1 < countrowmusic)
                    {
                        nextchantitem = chantforsinger[j + 1, 0];
                        nextplay = chantforsinger[j + 1, 4];
                        namechant = chantforsinger[j + 1, 1];
                        songname = namechant;

                    }
                    else
                    {
                        nextchantitem = chantforsinger[0, 0];
                        nextplay = chantforsinger[0, 4];
                        namechant = chantforsinger[0, 1];
                        songname = namechant;
                    }
                }
            }
            thismusicplay = nextchantitem;
            new System.Threading.Thread(new System.Threading.ThreadStart(delegate
            {
                try
                {
                    PreparePlayer(nextplay);
                    if (player != null)
                    {
                        player.Release();
                    }
                    player = MediaPlayer.Create(this, Android.Net.Uri.Parse(nextplay));
                    player.Start();

                    this.timing.Start();

                    RunOnUiThread(() => {
                        progressDialog.Hide();
                        TimeSpan t = TimeSpan.FromMilliseconds(player.Duration);
                        string countDown = t.ToString(@"mm\:ss");
                        txtfulltime.Text = countDown;
                        txtchantname.Text = songname;
                        player.Completion += Player_Completion;
                    });
                }
                catch
                {
                    RunOnUiThread(() => progressDialog.Hide());
                }
            })).Start();


        }

        /// <summary>
        /// Checks connectivity each time the activity comes to the front; when Testconnection
        /// reports none, the dialog's only button opens MainActivity.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            Testconnection checkconnect = new Testconnection();
            if (checkconnect.CheckInternetConnection() == false)
            {
                var alertDiag = new AlertDialog.Builder(this);
                alertDiag.SetTitle("الاتصال للانترنت");
                alertDiag.SetMessage("الاتصال للانترنت مطلوب ");
                alertDiag.SetPositiveButton("موافق", (e, t) =>
                {
                    var activity1 = new Android.Content.Intent(this, typeof(MainActivity));
                    StartActivity(activity1);
                });
                alertDiag.Show();

            }
        }

        /// <summary>
        /// Called from worker threads. Reset, SetDataSource and Prepare block until the stream is
        /// ready, and the duration is read on that thread; only the view changes are posted to the
        /// UI thread.
        /// </summary>
        public void PreparePlayer(string filePath)
        {
            if (player == null)
            {
                player = new MediaPlayer();
            }
            player.Reset();
            // AUDIO
            player.SetAudioStreamType(Stream.Music);
            player.SetDataSource(filePath);
            player.Prepare();
            int duration = player.Duration;
            RunOnUiThread(() =>
            {
                seekBar1.Max = duration;
                txtfulltime.Visibility = ViewStates.Visible;
                txtelapsedtime.Visibility = ViewStates.Visible;
            });
        }

        /// <summary>
        /// Timer callback on a pool thread; the seek bar and label updates are posted to the UI
        /// thread.
        /// </summary>
        protected void t_Elapsed(object sender, ElapsedEventArgs e)
        {
            RunOnUiThread(() =>
            {
                seekBar1.Progress = player.CurrentPosition;
                TimeSpan t = TimeSpan.FromMilliseconds(player.CurrentPosition);
                string countDown = t.ToString(@"mm\:ss");
                txtelapsedtime.Text = countDown;
            });


        }

        /// <summary>
        /// On Back, stops playback if a chant has started and stops the timer, then passes the key
        /// to the base class as usual.
        /// </summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {


            switch (keyCode)
            {
                case (Keycode.Back):

                    if (thismusicplay != "")
                    {
                        player.Stop();
                    }
                    this.timing.Stop();

                    break;

            }
            return base.OnKeyDown(keyCode, e);
        }
    }
}
