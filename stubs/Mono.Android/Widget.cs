// Stand-in for Xamarin's Android.Widget: text, buttons, bars, lists and grids drawn through their adapter, toasts.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        string text;
        public string Text { get => text; set => Change(ref text, value); }
    }
    public class Button : TextView { }
    public class LinearLayout : ViewGroup { }

    public class ImageView : View
    {
        public int ImageResource { get; private set; }
        public void SetImageResource(int resId) => ImageResource = resId;
    }

    public class ProgressBar : View
    {
        /// <summary>
        /// Progress is stored as given, without Android's clamping to the range 0 to Max.
        /// </summary>
        public int Progress { get; set; }
        public int Max { get; set; } = 100;
    }

    public class SeekBar : ProgressBar
    {
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        // The user drags the bar to progress.
        public void Seek(int progress)
        {
            Progress = progress;
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs { Progress = progress, FromUser = true });
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public int Progress { get; set; }
            public bool FromUser { get; set; }
        }
    }

    public abstract class BaseAdapter
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        internal event Action Changed;
        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class AdapterView : ViewGroup
    {
        readonly List<View> rows = new List<View>();
        BaseAdapter adapter;
        bool changed;
        public event EventHandler<ItemClickEventArgs> ItemClick;

        public BaseAdapter Adapter
        {
            get => adapter;
            set { adapter = value; rows.Clear(); changed = true; if (value != null) value.Changed += () => changed = true; }
        }

        // The rows as the adapter last drew them; a new adapter or a change of its data draws them again,
        // each row keeping its view as a list recycles it.
        public IList<View> Rows()
        {
            if (!changed) return rows;
            changed = false;
            int count = Adapter?.Count ?? 0;
            if (rows.Count > count) rows.RemoveRange(count, rows.Count - count);
            for (int i = 0; i < count; i++)
            {
                var view = Adapter.GetView(i, i < rows.Count ? rows[i] : null, this);
                if (i < rows.Count) rows[i] = view; else rows.Add(view);
            }
            return rows;
        }

        public void PerformItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs { Position = position });

        public class ItemClickEventArgs : EventArgs { public int Position { get; set; } }
    }

    public class ListView : AdapterView { }
    public class GridView : AdapterView { }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast
    {
        string text;
        /// <summary>
        /// The context and duration are ignored, and Show only records the text in Host.Toasts
        /// instead of drawing anything.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
        public void Show() { lock (Host.Toasts) Host.Toasts.Add(text); }
    }
}
