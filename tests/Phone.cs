using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Views;
using Android.Widget;
using Xunit;

namespace soundapp.tests
{
    // Drives the app as the phone does, through the host stand-in, with the web service stand-in behind the proxy setting.
    static class Phone
    {
        public static readonly string Home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        public static readonly string Stubs = FindStubs(AppDomain.CurrentDomain.BaseDirectory);
        public static int Port;
        static Process server;
        static string served;

        /// <summary>
        /// Climbs parent folders from the build output until one holds stubs. TrimEnd stops a
        /// trailing slash from making GetDirectoryName return the same folder.
        /// </summary>
        static string FindStubs(string dir) =>
            Directory.Exists(Path.Combine(dir, "stubs")) ? Path.Combine(dir, "stubs") : FindStubs(Path.GetDirectoryName(dir.TrimEnd('/')));

        // A fresh phone: no screen, an empty files folder, the server up.
        public static void Reset()
        {
            // Stops what the last test played before the host forgets its screens.
            MediaPlayer.Current?.Stop();
            Host.Reset();
            // on the UI thread, so that what the last test left running there does not find its database half gone
            Host.Run(() =>
            {
                foreach (var file in Directory.GetFiles(Home).Where(f => f.EndsWith(".db3") || f.EndsWith(".mp3")))
                    File.Delete(file);
            });
            // The server is kept between tests and restarted only if it died or a test switched it
            // to another data file.
            if (server == null || server.HasExited || served != "zawamel_data.json") StartServer();
        }

        // The web service stand-in on a free port, serving the data file (relative to stubs/) and the sample media.
        public static Process Serve(string data, out int port, bool log = false)
        {
            // Port 0 lets the system choose a free port. The listener is stopped at once so the
            // server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The port is copied to a local because an out parameter cannot be used inside a
            // lambda.
            int free = port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var started = Process.Start(new ProcessStartInfo("python3", $"zawamel_server.py {port} {data} media")
                { WorkingDirectory = Stubs, UseShellExecute = false, RedirectStandardError = log });
            // Returns only once the server accepts connections, so no request races its start-up.
            WaitFor(() => { try { using (new TcpClient("127.0.0.1", free)) return true; } catch (SocketException) { return false; } });
            return started;
        }

        // The phone's server, restarted; the tests' faulty_data.json lacks the singers and has chants the service fails on.
        public static void StartServer(string data = "zawamel_data.json")
        {
            if (server != null && !server.HasExited) StopServer();
            server = Serve(served = data, out Port);
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", Port);
        }

        public static void StopServer() { server.Kill(); server.WaitForExit(); }

        public static void WaitFor(Func<bool> condition, int seconds = 15)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            // The condition runs on the UI thread. A crash fails the test at the next poll instead
            // of at the timeout.
            while (!Host.Run(condition))
            {
                Assert.True(Host.Crashes == 0, "the app crashed");
                Assert.True(DateTime.UtcNow < end, "timed out waiting");
                Thread.Sleep(50);
            }
            Assert.True(Host.Crashes == 0, "the app crashed");
        }

        public static T Start<T>(Intent intent = null) where T : Activity
        {
            // The screen shown before is remembered, so starting the same activity type again
            // waits for the new instance.
            var before = Host.Run(() => Host.Current);
            Host.StartActivity(intent ?? new Intent(Application.Context, typeof(T)));
            T started = null;
            WaitFor(() => (started = Host.Current as T) != null && started != before);
            return started;
        }

        public static T Shows<T>() where T : Activity
        {
            WaitFor(() => Host.Current is T);
            return (T)Host.Current;
        }

        public static T Find<T>(int id) where T : View => Host.Run(() => Host.Current.FindViewById<T>(id));
        public static void Tap(int id) => Host.Run(() => Host.Current.FindViewById(id).PerformClick());
        public static AdapterView List => Host.Run(() => Host.Current.Content.Tree().OfType<AdapterView>().First());
        public static int Rows => Host.Run(() => List.Rows().Count);
        public static T RowView<T>(int row, int id) where T : View => Host.Run(() => List.Rows()[row].FindViewById<T>(id));
        public static void TapRow(int row, int id) => Host.Run(() => List.Rows()[row].Find(id).PerformClick());
        public static void Item(int row) => Host.Run(() => List.PerformItemClick(row));
        public static AlertDialog Dialog => Host.Run(() => Host.OpenDialogs.OfType<AlertDialog>().LastOrDefault());
        public static void Answer(bool yes) => Host.Run(() => Dialog.Press(yes));

        public static string[] RowTexts(int id) =>
            Host.Run(() => List.Rows().Select(r => r.FindViewById<TextView>(id).Text).ToArray());

        public static void SaveSinger(int num, string name) => new AndroidSQLite.SqliteDB().InsertToSinger(num, name, "singer" + num, "", "", num.ToString());

        // A chant saved as the download saves it, with its mp3 in the files folder.
        public static void SaveChant(int num, string name, int singer, string order, string media)
        {
            new AndroidSQLite.SqliteDB().InsertToChant(num, name, "", "", "00:02", order, singer);
            // The file is named by the chant's number, not by the sample it copies, and an earlier
            // one is overwritten.
            File.Copy(Path.Combine(Stubs, "media", media), Path.Combine(Home, num + ".mp3"), true);
        }
    }
}
