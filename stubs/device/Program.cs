// Stand-in for the phone: launches the activity marked MainLauncher = true, then reads one command a line
// (tap ID, tap ROW ID, item ROW, seek MS, yes, no, back, wait SECONDS, start ACTIVITY, broadcast ACTION,
// notification N, quit) and after each prints the screen.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.Media;
using Android.Views;
using Android.Widget;

namespace soundapp.device
{
    static class Program
    {
        static int toastsShown, interstitialsShown;

        static int Main()
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            var app = Assembly.Load("soundapp");
            var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Host.StartActivity(new Intent(Application.Context, launcher));
            Print();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (words[0] == "quit") break;
                Console.WriteLine("> " + line.Trim());
                try { Do(app, words); }
                catch (Exception e) { Console.WriteLine("! " + (e.InnerException ?? e).Message); }
                Print();
            }
            return 0;
        }

        static View Screen => Host.Current?.Content;
        static AdapterView List => Screen?.Tree().OfType<AdapterView>().FirstOrDefault();
        static View ById(View root, string name) => root.Find(Host.ResourceId("Id", name)) ?? throw new ArgumentException("no view " + name);

        static void Do(Assembly app, string[] words)
        {
            string arg = words.Length > 1 ? words[1] : null;
            switch (words[0])
            {
                case "tap" when words.Length == 3:
                    Host.Run(() => ById(List.Rows()[int.Parse(arg)], words[2]).PerformClick()); break;
                case "tap": Host.Run(() => ById(Screen, arg).PerformClick()); break;
                case "item": Host.Run(() => List.PerformItemClick(int.Parse(arg))); break;
                case "seek": Host.Run(() => Screen.Tree().OfType<SeekBar>().First().Seek(int.Parse(arg))); break;
                case "yes":
                case "no": Host.Run(() => Host.OpenDialogs.OfType<AlertDialog>().Last().Press(words[0] == "yes")); break;
                case "back": Host.Back(); break;
                case "wait": Thread.Sleep((int)(double.Parse(arg) * 1000)); break;
                case "start": Host.StartActivity(new Intent(Application.Context, app.GetType("soundapp." + arg, true))); break;
                case "broadcast": Host.Broadcast(arg); break;
                case "notification": Host.TapNotification(int.Parse(arg)); break;
                default: throw new ArgumentException("unknown command " + words[0]);
            }
        }

        static void Print()
        {
            Thread.Sleep(300);
            Host.Settle();
            Host.Run(() =>
            {
                var activity = Host.Current;
                if (activity == null) { Console.WriteLine("(no screen)"); return; }
                Console.WriteLine($"== {activity.Title ?? activity.GetType().GetCustomAttribute<ActivityAttribute>().Label} ({activity.GetType().Name}){(Host.InBackground ? " in background" : "")}");
                foreach (var view in Screen?.Tree().Where(v => v.Id != 0) ?? Enumerable.Empty<View>())
                {
                    Console.WriteLine("  " + Describe(view));
                    if (view is AdapterView list)
                        foreach (var (row, i) in list.Rows().Select((r, i) => (r, i)))
                            Console.WriteLine($"    [{i}] " + string.Join(" | ", row.Tree().Where(v => v.Id != 0).Select(Describe)));
                }
                foreach (var dialog in Host.OpenDialogs)
                    Console.WriteLine($"  dialog: {dialog.Title} / {dialog.Message}" + (dialog is AlertDialog a
                        ? (a.PositiveText != null ? $" [yes: {a.PositiveText}]" : "") + (a.NegativeText != null ? $" [no: {a.NegativeText}]" : "") : ""));
                lock (Host.Toasts)
                    foreach (var toast in Host.Toasts.Skip(toastsShown)) Console.WriteLine("  toast: " + toast);
                toastsShown = Host.Toasts.Count;
                if (Host.InterstitialsShown > interstitialsShown) Console.WriteLine("  interstitial ad shown");
                interstitialsShown = Host.InterstitialsShown;
                lock (Host.Notifications)
                    foreach (var (n, i) in Host.Notifications.Select((n, i) => (n, i)))
                        Console.WriteLine($"  notification {i}: {n.Title} / {n.Text}");
                if (Host.Chooser != null)
                {
                    var target = (Intent)Host.Chooser.Extras[Intent.ExtraIntent];
                    Console.WriteLine($"  chooser: {Host.Chooser.Extras[Intent.ExtraTitle]} {target.Type} {target.GetStringExtra(Intent.ExtraText)}");
                    Host.Chooser = null;
                }
                var player = MediaPlayer.Current;
                if (player != null)
                    Console.WriteLine($"  player: {(player.IsPlaying ? "playing" : "stopped")} {player.Source} {player.CurrentPosition / 1000.0:0.0}s of {player.Duration / 1000.0:0.0}s");
            });
        }

        static string Describe(View view)
        {
            var text = new StringBuilder(Host.ResourceName("Id", view.Id) + " " + view.GetType().Name);
            if (view is TextView t && t.Text != null) text.Append($" \"{t.Text}\"");
            if (view is SeekBar || view is ProgressBar && view.Visibility == ViewStates.Visible) text.Append($" {((ProgressBar)view).Progress}/{((ProgressBar)view).Max}");
            if (view is AdView ad && ad.Loaded) text.Append(" ad loaded");
            if (view.Visibility != ViewStates.Visible) text.Append(" " + view.Visibility.ToString().ToLower());
            if (!view.Enabled) text.Append(" disabled");
            if (view.BackgroundResource != 0) text.Append(" background=" + Host.ResourceName("Drawable", view.BackgroundResource));
            return text.ToString();
        }
    }
}
