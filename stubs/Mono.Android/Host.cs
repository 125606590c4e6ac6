// Stand-in for the Android host: the UI thread's looper, the activity stack, and what the
// phone shows (dialogs, toasts, notifications, the share chooser). Not part of Xamarin's API:
// the device (stubs/device) and the tests drive the app through it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.Content;

namespace Android.App
{
    public static class Host
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly Thread looper;
        public static readonly List<Activity> Stack = new List<Activity>();
        public static readonly List<Dialog> Dialogs = new List<Dialog>();
        public static readonly List<string> Toasts = new List<string>();
        public static readonly List<Notification> Notifications = new List<Notification>();
        public static readonly Dictionary<Type, Service> Services = new Dictionary<Type, Service>();
        public static int NotifyCount, InterstitialsShown, Crashes;
        public static Intent Chooser;
        public static bool InBackground;
        static Assembly app;

        static Host()
        {
            // The app's service holds a pool thread for good (in the tests, one for each fresh phone); keep threads for the rest.
            ThreadPool.SetMinThreads(64, 64);
            looper = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new LooperContext());
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    // An exception from a queued action is counted and logged and the looper goes
                    // on, whereas on Android an uncaught exception on the main thread ends the
                    // app.
                    try { action(); }
                    catch (Exception e) { Crashes++; Console.Error.WriteLine("app crashed: " + e); }
                }
            }) { IsBackground = true, Name = "main" };
            looper.Start();
        }

        class LooperContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Host.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
        }

        public static void Post(Action action) => queue.Add(action);

        internal static bool OnLooper => Thread.CurrentThread == looper;

        public static void Run(Action action)
        {
            if (Thread.CurrentThread == looper) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) throw new TargetInvocationException(error);
        }

        public static T Run<T>(Func<T> func)
        {
            T result = default(T);
            Run(() => { result = func(); });
            return result;
        }

        public static Activity Current => Stack.LastOrDefault();

        public static Assembly App => app ?? (app = AppDomain.CurrentDomain.GetAssemblies().First(a =>
            a.GetCustomAttributes(typeof(Runtime.ResourceDesignerAttribute), false).Length > 0));

        public static string AppFile(string path) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);

        static readonly Lazy<string> packageName = new Lazy<string>(() =>
            (string)XDocument.Load(AppFile("Properties/AndroidManifest.xml")).Root.Attribute("package"));
        public static string PackageName => packageName.Value;

        // The app's Resource.<kind> class, named by its ResourceDesigner attribute.
        static Type Designer(string kind) => App.GetType(
            App.GetCustomAttribute<Runtime.ResourceDesignerAttribute>().FullName + "+" + kind);

        // The value of the app's Resource.<kind>.<name> field, or 0.
        public static int ResourceId(string kind, string name)
        {
            var field = name == null ? null : Designer(kind)?.GetField(name);
            return field == null ? 0 : (int)field.GetValue(null);
        }

        public static string ResourceName(string kind, int id) =>
            Designer(kind).GetFields().First(f => (int)f.GetValue(null) == id).Name;

        // An explicit intent opens its activity on the next turn of the looper; an implicit one is a chooser.
        public static void StartActivity(Intent intent)
        {
            if (intent.Component == null) { Chooser = intent; return; }
            Post(() =>
            {
                var activity = (Activity)Activator.CreateInstance(intent.Component, true);
                activity.Intent = intent;
                InBackground = false;
                Stack.Add(activity);
                // Only OnCreate and OnResume run, and the activity below gets no pause, unlike
                // Android's lifecycle with its start and pause callbacks.
                activity.Create();
                activity.Resume();
            });
        }

        public static void Finish(Activity activity)
        {
            Post(() =>
            {
                bool top = activity == Current;
                Stack.Remove(activity);
                if (top) Current?.Resume();
            });
        }

        public static void StartService(Intent intent)
        {
            Service service;
            lock (Services)
                if (!Services.TryGetValue(intent.Component, out service))
                    Services[intent.Component] = service = (Service)Activator.CreateInstance(intent.Component, true);
            // OnStartCommand runs on the caller's thread with start id 1 every time, whereas
            // Android calls it on the main thread with a new id for each start.
            service.OnStartCommand(intent, StartCommandFlags.None, 1);
        }

        // A broadcast reaches each receiver whose [IntentFilter] lists its action.
        public static void Broadcast(string action)
        {
            foreach (var type in App.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t)))
                if (type.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)))
                    Run(() => ((BroadcastReceiver)Activator.CreateInstance(type, true)).OnReceive(Application.Context, new Intent(action)));
        }

        public static void Back() => Run(() => Current?.OnKeyDown(Views.Keycode.Back, new Views.KeyEvent()));

        public static IEnumerable<Dialog> OpenDialogs => Dialogs.Where(d => d.Showing && d.Owner == Current).ToList();

        public static void TapNotification(int index) => StartActivity(Notifications[index].ContentIntent.Intent);

        public static void Notify(int id, Notification notification)
        {
            lock (Notifications)
            {
                notification.Id = id;
                Notifications.RemoveAll(n => n.Id == id);
                Notifications.Add(notification);
                NotifyCount++;
            }
        }

        // Lets the looper finish what is already queued.
        public static void Settle() => Run(() => { });

        public static void Reset()
        {
            Run(() =>
            {
                Stack.Clear(); Services.Clear(); Dialogs.Clear(); Toasts.Clear();
                lock (Notifications) { Notifications.Clear(); NotifyCount = 0; }
                Chooser = null; InBackground = false; InterstitialsShown = Crashes = 0;
            });
        }
    }
}
