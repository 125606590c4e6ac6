/*
 * Runs the app a second time in a device process started by Device, beside the in-process phone,
 * and checks the service's notifications and the reaction to broadcasts. The device takes commands
 * on standard input and writes what it shows to standard output. Its own server logs requests to
 * standard error so the test can count polls. The notification test rests on long sleeps and takes
 * close to two minutes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Xunit;

namespace soundapp.tests
{
    // The new-chant notifications and the exit on a phone call.
    public class ServiceTests
    {
        public ServiceTests() => Phone.Reset();

        [Fact]
        public void NewChantsAreNotifiedOnceAndANotificationOpensItsSingersList()
        {
            // beside this phone, a second one whose home starts twice: its service still polls in one loop
            var server = Phone.Serve("zawamel_data.json", out int port, log: true);
            var device = Device(port);
            var clock = Stopwatch.StartNew();
            device.StandardInput.WriteLine("start MainActivity");
            Phone.Start<MainActivity>();
            // Allows up to 70 seconds for the phone's service to post the two notifications.
            Phone.WaitFor(() => Host.Notifications.Count == 2, 70);
            var notification = Host.Notifications.Single(n => n.Id == 22);
            Assert.Equal("امي اليمن", notification.Title);
            Assert.Equal("تمتع بالاغنية المضافة لـابوبكر سالم", notification.Text);
            // The notified chant 12 is recorded; after the wait below NotifyCount is still 2, so
            // later polls post nothing again.
            Assert.Equal("12", new AndroidSQLite.SqliteDB().selectchantthatsendnotification(12));
            // Tapping the notification opens the list of its singer.
            Host.TapNotification(Host.Notifications.IndexOf(notification));
            Assert.Equal(2, Phone.Shows<Activitylist>().Intent.GetIntExtra("numsinger", 0));
            Thread.Sleep(52000);
            Assert.Equal(2, Host.NotifyCount);
            Thread.Sleep(Math.Max(0, 106000 - (int)clock.ElapsedMilliseconds)); // its two rounds of polls are done
            device.StandardInput.WriteLine("quit");
            device.WaitForExit();
            server.Kill();
            // Exactly two requests for the new-chant list reached the device's server.
            Assert.Equal(2, Regex.Matches(server.StandardError.ReadToEnd(), "getchantfornofictionlist").Count);
        }

        // The device in a process of its own, with its own files folder, behind the server at port.
        static Process Device(int port)
        {
            var start = new ProcessStartInfo("mono", Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "device.exe"))
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            // A folder per port keeps the device's database and files apart from this phone's.
            start.EnvironmentVariables["HOME"] = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "device-" + port)).FullName;
            // All of the device's web requests go through the server at port.
            start.EnvironmentVariables["http_proxy"] = "http://127.0.0.1:" + port;
            return Process.Start(start);
        }

        [Fact]
        public void APhoneCallEndsTheAppAndTheOtherActionDoesNot()
        {
            // Here the device shares the phone's server.
            using (var device = Device(Phone.Port))
            {
                // The custom broadcast leaves the app running and prints a screen; the phone-state
                // broadcast ends the process, so the start command is never echoed.
                device.StandardInput.WriteLine("broadcast com.zawamel.text");
                device.StandardInput.WriteLine("broadcast android.intent.action.PHONE_STATE");
                device.StandardInput.WriteLine("start Activityjson");
                // Allows 60 seconds for the device to exit by itself.
                Assert.True(device.WaitForExit(60000));
                string screen = device.StandardOutput.ReadToEnd();
                Assert.Contains("> broadcast com.zawamel.text\n== ", screen);
                Assert.DoesNotContain("> start Activityjson", screen);
            }
        }
    }
}
