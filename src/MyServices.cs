/*
 * Background service that, once started, runs a single task which checks the connection every 50
 * seconds and asks the remote service for chants to announce. Each reply goes to
 * Nzs_getchantfornofictionlistCompleted. That handler records each new chant number in SQLite and
 * posts one notification per chant, which opens Activitylist for the chant's singer.
 * OnHandleIntent is empty; all work is driven from OnStartCommand.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using soundapp.nzawamel;
using System;
using System.Threading;
using System.Threading.Tasks;
using AndroidSQLite;

namespace soundapp
{
    [Service]
    class MyServices : IntentService
    {
        /// <summary>
        /// A non-null value means polling has already begun in this service instance.
        /// </summary>
        Task task;

        protected override void OnHandleIntent(Intent intent)
        {
        }

        /// <summary>
        /// Sticky asks the system to restart the service if it is killed.
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        
        {
            


            // the service polls in one loop, however often the app starts it
            if (task != null)
                return StartCommandResult.Sticky;
            // The loop never ends. Each pass sleeps 50000 ms first, so the first request goes out
            // about 50 seconds after start. It then builds a fresh client and subscribes the
            // handler to that client only.
            task = new Task(() =>
            {
                while (true)
                {


                    Thread.Sleep(50000);

                    ZawamelService nws = new ZawamelService();

                    Testconnection Con = new Testconnection();
                    if (Con.CheckInternetConnection())
                    {
                        nws.getchantfornofictionlistAsync("thismyapp");
                        nws.getchantfornofictionlistCompleted += Nzs_getchantfornofictionlistCompleted;
                    }
                }
            });
            task.Start();
           

            return StartCommandResult.Sticky;
        }

        /// <summary>
        /// The empty catch swallows any exception, silently ending the rest of that batch. Chants
        /// recorded before the failure stay recorded and are not announced again.
        /// </summary>
        private void Nzs_getchantfornofictionlistCompleted(object sender, getchantfornofictionlistCompletedEventArgs e)
        {
            try
            {
               

                ChantNofi[] nofilist = e.Result;
                SqliteDB sc = new SqliteDB();
                Intent openIntent;
                foreach (ChantNofi cn in nofilist)
                {
                    // An empty chant number falls back to 0; other text goes through
                    // Convert.ToInt16, e.g. "305" gives 305.
                    string s = cn.chantnum;
                    int chantnum = 0;
                    if (s != "")
                        chantnum = Convert.ToInt16(s);


                    // An empty string from selectchantthatsendnotification means the chant was
                    // never announced. The number is stored before the notification is built, so a
                    // failure after the insert still marks the chant as sent.
                    if (sc.selectchantthatsendnotification(chantnum) == "")
                    {
                        sc.Inserttonotificationtable(chantnum);


                        openIntent = new Intent(this, typeof(Activitylist));
                        openIntent.PutExtra("namesinger", cn.singername);
                        openIntent.PutExtra("numsinger", cn.singernum);
                        openIntent.PutExtra("imagesinger", Resources.GetIdentifier(cn.singerimage, "drawable", PackageName));
                        // chantnum is both the PendingIntent request code and the notification id.
                        // Each chant gets its own tap target, and a repeated number replaces the
                        // earlier notification; UpdateCurrent refreshes the extras of a matching
                        // intent.
                        PendingIntent intent = PendingIntent.GetActivity(this, chantnum,
                                openIntent, PendingIntentFlags.UpdateCurrent);

                        // Instantiate the builder and set notification elements:
                        Android.App.Notification notification = new Android.App.Notification.Builder(this)
                            .SetContentIntent(intent)
                            .SetContentTitle(cn.chantname)
                            .SetContentText("تمتع بالاغنية المضافة لـ" + cn.singername)
                            .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                            .SetSmallIcon(Resource.Drawable.notification_image)
                            .Build();

                        // Get the notification manager:
                        NotificationManager notificationManager =
                            GetSystemService(Context.NotificationService) as NotificationManager;

                        // Publish the notification:
                        notificationManager.Notify(chantnum, notification);




                    }



                }
            }
            catch
            {
            }

        }
    }
}
