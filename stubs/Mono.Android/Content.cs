// Stand-in for Xamarin's Android.Content, .Content.PM and .Content.Res: contexts, intents, receivers, resources and assets.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;

namespace Android.Content
{
    public class Context
    {
        public const string NotificationService = "notification";
        public Res.Resources Resources { get; } = new Res.Resources();
        public Res.AssetManager Assets { get; } = new Res.AssetManager();
        public string PackageName => Host.PackageName;
        public void StartActivity(Intent intent) => Host.StartActivity(intent);
        public void StartService(Intent intent) => Host.StartService(intent);
        /// <summary>
        /// Only the notification service is supplied here; any other name gives null, unlike
        /// Android, which returns a manager for each of its system services.
        /// </summary>
        public object GetSystemService(string name) => name == NotificationService ? new NotificationManager() : null;
    }

    public class Intent
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public readonly Dictionary<string, object> Extras = new Dictionary<string, object>();
        public Type Component { get; }
        public string Action { get; }
        public string Type { get; private set; }

        /// <summary>
        /// The context argument is ignored; only the target type is kept, whereas Android also
        /// takes the package from the context.
        /// </summary>
        public Intent(Context context, Type type) { Component = type; }
        public Intent(string action) { Action = action; }

        public Intent PutExtra(string name, string value) { Extras[name] = value; return this; }
        public Intent PutExtra(string name, int value) { Extras[name] = value; return this; }
        public Intent PutExtra(string name, Intent value) { Extras[name] = value; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public int GetIntExtra(string name, int defaultValue) => Extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;
        public string GetStringExtra(string name) => Extras.TryGetValue(name, out var v) ? v as string : null;

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BroadcastReceiverAttribute : Attribute
    {
        public string Label { get; set; }
        public bool Exported { get; set; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
}

namespace Android.Content.Res
{
    /// <summary>
    /// GetIdentifier ignores defPackage, unlike Android, which looks the name up in the package it
    /// is given.
    /// </summary>
    public class Resources
    {
        // The app's Resource.Drawable field of that name, else 0.
        public int GetIdentifier(string name, string defType, string defPackage) =>
            Host.ResourceId(char.ToUpper(defType[0]) + defType.Substring(1), name);
    }

    public class AssetManager
    {
        public Stream Open(string fileName) => File.OpenRead(Host.AppFile(Path.Combine("Assets", fileName)));
    }
}
