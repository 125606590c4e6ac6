// Stand-in for Xamarin's Android.App: activities, services, dialogs and notifications, run by Host.
using System;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Activity : Context
    {
        View content;
        public Intent Intent { get; set; }
        public string Title { get; set; }
        public LayoutInflater LayoutInflater { get; } = new LayoutInflater();
        public View Content => content;

        internal void Create() => OnCreate(null);
        internal void Resume() => OnResume();
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }

        public void SetContentView(int layoutResId)
        {
            content = LayoutInflater.Inflate(layoutResId, null);
            foreach (var view in content.Tree()) view.Attached = true;
        }
        public View FindViewById(int id) => content?.Find(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        /// <summary>
        /// Always queues the action on the looper, even when called from the looper itself, whereas
        /// Android runs it at once when called on the UI thread.
        /// </summary>
        public void RunOnUiThread(Action action) => Host.Post(action);
        /// <summary>
        /// Ignores nonRoot and always succeeds, whereas Android moves the task back from an
        /// activity that is not the task's root only when nonRoot is true.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot) { Host.InBackground = true; return true; }
        public virtual void Finish() => Host.Finish(this);
        public virtual void OnBackPressed() => Finish();

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back) OnBackPressed();
            return keyCode == Keycode.Back;
        }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public enum StartCommandResult { NotSticky = 2, Sticky = 1 }
    [Flags] public enum StartCommandFlags { None = 0, Redelivery = 1, Retry = 2 }

    public abstract class Service : Context
    {
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
    }

    public abstract class IntentService : Service
    {
        protected abstract void OnHandleIntent(Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    public class Dialog
    {
        public Context Owner;
        public string Title, Message;
        public bool Showing;
        internal void Open() { Showing = true; Host.Dialogs.Add(this); }
        public void Hide() => Showing = false;
    }

    public class AlertDialog : Dialog
    {
        public string PositiveText, NegativeText;
        EventHandler<DialogClickEventArgs> positive, negative;

        // yes presses the positive button, no the negative one.
        public void Press(bool yes)
        {
            Showing = false;
            (yes ? positive : negative)?.Invoke(this, new DialogClickEventArgs(yes ? -1 : -2));
        }

        public class Builder
        {
            readonly AlertDialog dialog = new AlertDialog();
            public Builder(Context context) { dialog.Owner = context; }
            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.PositiveText = text; dialog.positive = handler; return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.NegativeText = text; dialog.negative = handler; return this; }
            public AlertDialog Show() { dialog.Open(); return dialog; }
        }
    }

    public class ProgressDialog : Dialog
    {
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            var dialog = new ProgressDialog { Owner = context, Title = title, Message = message };
            dialog.Open();
            return dialog;
        }
    }

    [Flags] public enum PendingIntentFlags { UpdateCurrent = 134217728 }

    public class PendingIntent
    {
        public Intent Intent { get; private set; }
        /// <summary>
        /// The context, requestCode and flags are ignored, whereas Android uses the request code
        /// and flags to match and update an existing pending intent.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent { Intent = intent };
    }

    public class Notification
    {
        public int Id, SmallIcon;
        public string Title, Text;
        public PendingIntent ContentIntent;

        public class Builder
        {
            readonly Notification notification = new Notification();
            public Builder(Context context) { }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            /// <summary>
            /// The sound is dropped, whereas Android's builder stores it on the notification.
            /// </summary>
            public Builder SetSound(Net.Uri sound) => this;
            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }
            public Notification Build() => notification;
        }
    }

    public class NotificationManager
    {
        public void Notify(int id, Notification notification) => Host.Notify(id, notification);
    }
}
