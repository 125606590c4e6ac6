/*
 * Lists one singer's chants that are saved as local MP3 files and plays them with play/pause,
 * next, previous and seek controls. OnCreate reads the singer from the intent, loads
 * chantforsinger through the SQLite helper, builds TableItem rows for the list and wires every
 * button. A list click, the next and previous buttons and Player_Completion all find the current
 * chant by comparing thismusicplay with column 0 of chantforsinger, then call PreparePlayer and
 * replace the shared static player. A 500 ms timer, started once a track begins, copies the player
 * position into the seek bar and the elapsed label on the UI thread.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Media;
using Android.Gms.Ads;
using System.Timers;
using System.Threading;
using System.Net.NetworkInformation;
using System.Security.Policy;
using System.IO;
using Android.Net;
using System.Json;
using Android.Graphics;


namespace soundapp
{
	[Activity(Label = "ActivityListChant",ScreenOrientation =Android.Content.PM.ScreenOrientation.Portrait)]
	public class ActivityListChant : Activity
	{
		private System.Timers.Timer timing;
		private SeekBar seekBar1;
		private TextView txtdown;
		private TextView txtelapsedtime;
		private TextView txtfulltime;
		/// <summary>
		/// Rows from the database, one per chant: column 0 holds the chant number as text, which is
		/// also the MP3 file name; 1 holds the name; 3 and 4 become Chanurl and Chantime; 5 holds
		/// the singer number.
		/// </summary>
		private string[,] chantforsinger;
		/// <summary>
		/// Count of non-null rows found while loading; next and previous wrap around this count and
		/// read only rows 0 to countrowmusic - 1, so the filled rows must be the first ones in the
		/// array.
		/// </summary>
		private int countrowmusic = 0;
		private int currentmusicplay;
		private LinearLayout linplaybutton;
		private LinearLayout linseekbar;
		ListView list;
		List<TableItem> tableItems = new List<TableItem>();
		AdmobInterstitial admob = new AdmobInterstitial();
		/// <summary>
		/// Column 0 value of the chant now playing; it stays empty until the first list click, and
		/// OnBackPressed checks it before stopping the player.
		/// </summary>
		string thismusicplay = "";
		/// <summary>
		/// Static, so the interstitial is shown only on the first list click in the process, not
		/// once per activity instance.
		/// </summary>
		private static bool adrequestlocal=false;
		string namesinger = "";
		private int numsinger;
		private int imagesinger;

		/// <summary>
		/// Static, so all instances of this activity share one player; every track change releases
		/// it and assigns a new one.
		/// </summary>
		protected static MediaPlayer player;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			numsinger = Intent.GetIntExtra("numsinger", 0);
			namesinger = Intent.GetStringExtra("namesinger");
			imagesinger = Intent.GetIntExtra("imagesinger", 0);
			Title = namesinger;

			base.OnCreate(savedInstanceState);
			// Create your application here
			SetContentView(Resource.Layout.activity_chantlist);

			AdView adView = FindViewById<AdView>(Resource.Id.Adsearchly1);
			AdRequest adRequest = new AdRequest.Builder().Build();
			adView.LoadAd(adRequest);

			// Loads the interstitial early so OnListItemClick can show it later.
			admob.Request("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX");

			// Ticks every 500 ms on a pool thread; it starts only when a track plays and stops on
			// pause, on a track change and on leaving.
			timing = new System.Timers.Timer();
			timing.Interval = 500;
			timing.Elapsed += new ElapsedEventHandler(t_Elapsed);

			seekBar1 = FindViewById<SeekBar>(Resource.Id.seekBar1);
			txtelapsedtime = (TextView)FindViewById(Resource.Id.textView4);
			txtfulltime = (TextView)FindViewById(Resource.Id.textView5);
			Button btnplaypuss = FindViewById<Button>(Resource.Id.btnplaypuss);


			linplaybutton = (LinearLayout)FindViewById(Resource.Id.linplaybuton);
			linseekbar = (LinearLayout)FindViewById(Resource.Id.linseekbar);
			// The play controls and seek bar stay hidden until a chant is picked from the list.
			linplaybutton.Visibility = ViewStates.Gone;
			linseekbar.Visibility = ViewStates.Gone;

			btnplaypuss.Click += (e, t) =>
			{
				// txtelapsedtime.Enabled serves as the is-playing flag: true means playing, so a
				// click pauses and clears it; the icon shows the action the next click will take.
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

			Button btnnextchant = FindViewById<Button>(Resource.Id.btnplaysoundnext);

			btnnextchant.Click += (e, t) =>
			   {
				   // Next always ends in the playing state, so the flag and icon are set to
				   // playing before the switch.
				   btnplaypuss.SetBackgroundResource(Resource.Drawable.pausen);
				   txtelapsedtime.Enabled = true;

				string nextchantitem = "";
				timing.Stop();
				// Finds the row whose column 0 matches the current chant and takes the following
				// row, wrapping to row 0: with countrowmusic = 3 and a match at row 2, row 0 is
				// chosen. If nothing matches, nextchantitem stays empty.
				for (int j = 0; j < countrowmusic; j++)
				   {
					   if (thismusicplay == chantforsinger[j, 0])
					   {
						   if (j + 1 < countrowmusic)
						   {
							   nextchantitem = chantforsinger[j + 1, 0];
							   Toast.MakeText(this, chantforsinger[j + 1, 1], ToastLength.Short).Show();

						   }
						   else
						   {
							   nextchantitem = chantforsinger[0, 0];
							   Toast.MakeText(this, chantforsinger[0, 1], ToastLength.Short).Show();
						   }
					   }
				   }
				   thismusicplay = nextchantitem;
				   var path3 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				   // Chants are stored as <number>.mp3 in the app's personal folder; when that
				   // file is absent, no new track is loaded.
				   if (File.Exists(path3 + "/" + nextchantitem + ".mp3"))
				   {
					   // PreparePlayer reads the file's duration into the seek bar and total-time
					   // label; that prepared instance is then released and replaced by a fresh
					   // MediaPlayer.Create player, and only that new player plays.
					   PreparePlayer(path3 + "/" + nextchantitem + ".mp3");
					   if (player != null)
					   {
						   player.Release();
					   }
					   player = MediaPlayer.Create(this, Android.Net.Uri.Parse(path3 + "/" + nextchantitem + ".mp3"));
					   player.Start();
					   this.timing.Start();
				   }
				   player.Completion += Player_Completion;
			   };

			Button btnsoundbefore = FindViewById<Button>(Resource.Id.btnplaysoundbefore);

			btnsoundbefore.Click += (e, t) =>
			   {
				   btnplaypuss.SetBackgroundResource(Resource.Drawable.pausen);
				   txtelapsedtime.Enabled = true;
				   string chantbefore = "";
					timing.Stop();
				   // Mirror of the next search: it scans backwards and takes the previous row,
				   // wrapping from row 0 to row countrowmusic - 1.
				   for (int j = countrowmusic - 1; j >= 0; j--)
				   {
					   if (thismusicplay == chantforsinger[j, 0])
					   {
						   if (j > 0)
						   {
							   chantbefore = chantforsinger[j - 1, 0];
							   Toast.MakeText(this, chantforsinger[j - 1, 1], ToastLength.Short).Show();
						   }
						   else
						   {
							   chantbefore = chantforsinger[countrowmusic - 1, 0];
							   Toast.MakeText(this, chantforsinger[countrowmusic - 1, 1], ToastLength.Short).Show();
						   }
					   }
				   }
				   thismusicplay = chantbefore;
				   var path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				   if (File.Exists(path + "/" + chantbefore + ".mp3"))
				   {
				   	PreparePlayer(path + "/" + chantbefore + ".mp3");
				
				   	if (player != null)
				   	{
				   		player.Release();
				   	}
				   	player = MediaPlayer.Create(this, Android.Net.Uri.Parse(path + "/" + chantbefore + ".mp3"));
				   	player.Start();
				   	this.timing.Start();
				   }
				  
				   player.Completion += Player_Completion;
			   };
			// The time labels stay invisible until PreparePlayer reveals them.
			txtfulltime.Visibility = ViewStates.Invisible;
			txtelapsedtime.Visibility = ViewStates.Invisible;

			seekBar1.ProgressChanged += (sender, e) =>
			{
				// Only user drags seek. The timer's own Progress updates also raise this event,
				// with FromUser false, and must not seek the player back.
				if (e.FromUser)
				{
					player.SeekTo(seekBar1.Progress);
				}
				
			};



			AndroidSQLite.SqliteDB sqllitedb = new AndroidSQLite.SqliteDB();
			chantforsinger = sqllitedb.getallchantforsinger(numsinger);
			// Scans a fixed 1000 rows, so the returned array must have at least that many; rows
			// with a null column 0 are skipped. Columns 0 and 5 go through Convert.ToInt16, so
			// they must be numeric text within -32768..32767.
			for (int i = 0; i < 1000; i++)
			{
				if (chantforsinger[i, 0] != null)
				{ tableItems.Add(new TableItem("", Convert.ToInt16((chantforsinger[i, 0])), chantforsinger[i, 1], chantforsinger[i, 3], chantforsinger[i, 4], Convert.ToInt16(chantforsinger[i, 5]), namesinger, imagesinger.ToString())); countrowmusic = countrowmusic + 1; }
			
			}
			// With no saved chants, the positive button opens Activitylist with the same singer
			// extras and the negative button returns to MainActivity.
			if (countrowmusic == 0)
			{
				AlertDialog.Builder alertDiag = new AlertDialog.Builder(this);
				alertDiag.SetTitle("تنبيه");
				alertDiag.SetMessage("لا يوجد اغاني محفوظة هل ترغب بالانتقال لقسم التحميل لحفظ اغاني ؟ ");
				alertDiag.SetPositiveButton("نعم", (e, t) =>
				{
					var activity2 = new Intent(this, typeof(Activitylist));
					activity2.PutExtra("numsinger", numsinger);
					activity2.PutExtra("namesinger", namesinger);
					activity2.PutExtra("imagesinger", imagesinger);
					StartActivity(activity2);
				});
				alertDiag.SetNegativeButton("لا", (e, t) =>
				{
					var activity2 = new Intent(this, typeof(MainActivity));
					StartActivity(activity2);

				});
				alertDiag.Show();
			}
			list = FindViewById<ListView>(Resource.Id.listsoundplay);
			list.Adapter = new HomeScreenAdapter(this, tableItems);
			list.ItemClick += OnListItemClick;

		}
		/// <summary>
		/// Runs when a track ends. It uses the same forward search and wrap as the next button,
		/// loads and starts the following file, then subscribes itself on the new player so
		/// playback keeps advancing.
		/// </summary>
		private void Player_Completion(object sender, EventArgs e)
		{
			string nextchantitem = "";
			this.timing.Stop();
			for (int j = 0; j < countrowmusic; j++)
			{
				if (thismusicplay == chantforsinger[j, 0])
				{
					if (j + 1 < countrowmusic)
					{
						nextchantitem = chantforsinger[j + 1, 0];
						Toast.MakeText(this, chantforsinger[j + 1, 1], ToastLength.Short).Show();

					}
					else
					{
						nextchantitem = chantforsinger[0, 0];
						Toast.MakeText(this, chantforsinger[0, 1], ToastLength.Short).Show();
					}
				}
			}
			thismusicplay = nextchantitem;
			var path3 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			if (File.Exists(path3 + "/" + nextchantitem + ".mp3"))
			{
				PreparePlayer(path3 + "/" + nextchantitem + ".mp3");
				if (player != null)
				{
					player.Release();
				}
				player = MediaPlayer.Create(this, Android.Net.Uri.Parse(path3 + "/" + nextchantitem + ".mp3"));
				player.Start();
				this.timing.Start();
			}
			player.Completion += Player_Completion;
		}

		private void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			if (adrequestlocal == false)
			{
				admob.show();
				adrequestlocal = true;
			}
			var t = tableItems[e.Position];
			Toast.MakeText(this, t.Channame, ToastLength.Short).Show();
			// Channum was parsed with Convert.ToInt16, so a column 0 value such as "07" becomes
			// "7" here and no longer equals its row's text in the next and previous searches.
			thismusicplay = (t.Channum).ToString();
			var path3 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			if (File.Exists(path3 + "/" + t.Channum + ".mp3"))
			{
				PreparePlayer(path3 + "/" + t.Channum + ".mp3");
				if (player != null)
				{
					player.Release();
				}
				player = MediaPlayer.Create(this, Android.Net.Uri.Parse(path3 + "/" + t.Channum + ".mp3"));
				player.Start();
				this.timing.Start();
			}

			linplaybutton.Visibility = ViewStates.Visible;
			linseekbar.Visibility = ViewStates.Visible;
			player.Completion += Player_Completion;


		}

		/// <summary>
		/// Loads filePath into the shared player synchronously and derives UI values from it.
		/// Duration in ms becomes the seek bar maximum and an mm:ss label, e.g. 185000 ms gives
		/// 03:05. The mm specifier shows only the minutes part of the time, so a 62-minute track
		/// reads 02:00.
		/// </summary>
		public void PreparePlayer(string filePath)
		{
			if (player == null)
			{
				player = new MediaPlayer();
			}
			player.Reset();
			player.SetDataSource(filePath);
			player.Prepare();
			seekBar1.Max = player.Duration;
			txtfulltime.Visibility = ViewStates.Visible;
			txtelapsedtime.Visibility = ViewStates.Visible;
			TimeSpan t = TimeSpan.FromMilliseconds(player.Duration);
			string countDown = t.ToString(@"mm\:ss");
			txtfulltime.Text =  countDown;
		}

		/// <summary>
		/// Timer callback on a pool thread; the view updates are posted to the UI thread because
		/// views may only be touched there.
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
		/// Stops the player and the timer together so no further position updates are posted.
		/// </summary>
		public void stopmusic()
		{
			player.Stop();
			this.timing.Stop();
		}
		/// <summary>
		/// Stops playback only if a chant was chosen, then opens MainActivity and finishes this
		/// activity instead of doing the default back navigation.
		/// </summary>
		public override void OnBackPressed()
		{
			if (thismusicplay != "")
			{
				player.Stop();
			}
			this.timing.Stop();
			var activity2 = new Intent(this, typeof(MainActivity));
			StartActivity(activity2);
			Finish();
		}
		/// <summary>
		/// Adapter over the shared TableItem list; each item id is simply its position.
		/// </summary>
		public class HomeScreenAdapter : BaseAdapter<TableItem>
		{

			List<TableItem> items;
			Activity context;
			public HomeScreenAdapter(Activity context, List<TableItem> items) : base()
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
				TableItem item = items[position];
				View view = convertView;
				// Reuses a recycled row view when the list supplies one and inflates only when
				// convertView is null.
				if (view == null) // otherwise create a new one
					view = context.LayoutInflater.Inflate(Resource.Layout.activitylistviewitemchant2, null);
		
				view.FindViewById<TextView>(Resource.Id.txtsoundname).Text = item.Channame;
				view.FindViewById<TextView>(Resource.Id.txtsingername).Text = item.Singername;

				return view;
			}
		}
		/// <summary>
		/// Holder for one list row; the list displays Channame and Singername, and playback uses
		/// Channum.
		/// </summary>
		public class TableItem
		{
			public string Heading;
			public int Channum;
			public string Channame;
			public string Chanurl;
			public string Chantime;
			
			public int Singernum;
			public string Singername;
			public string SingerImage;
			public TableItem(string Heading, int Channum, string Channame, string Chanurl,  string Chantime, int Singernum, string Singername, string SingerImage)
			{
				this.Heading = Heading;
				this.Channum = Channum;
				this.Channame = Channame;
				this.Chanurl = Chanurl;
				this.Chantime = Chantime;
	
				this.Singernum = Singernum;
				this.Singername = Singername;
				this.SingerImage = SingerImage;
			}
		}
	}
}
