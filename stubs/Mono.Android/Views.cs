// Stand-in for Xamarin's Android.Views: views that keep their state, and the inflater that builds them from the app's layouts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum Keycode { Back = 4 }
    public class KeyEvent { }

    public class View
    {
        readonly Dictionary<int, object> tags = new Dictionary<int, object>();
        ViewStates visibility;
        internal bool Attached;
        public int Id { get; set; }
        public ViewStates Visibility { get => visibility; set => Change(ref visibility, value); }
        public bool Enabled { get; set; } = true;
        public int BackgroundResource { get; private set; }
        public readonly List<View> Children = new List<View>();
        public event EventHandler Click;

        // As on Android, a change to a view on the screen from another thread than the UI thread throws.
        protected void Change<T>(ref T field, T value)
        {
            if (Attached && !Host.OnLooper && !Equals(field, value))
                throw new InvalidOperationException("Only the original thread that created a view hierarchy can touch its views.");
            field = value;
        }

        public void SetTag(int key, object tag) => tags[key] = tag;
        public object GetTag(int key) => tags.TryGetValue(key, out var tag) ? tag : null;
        public void SetBackgroundResource(int resid) => BackgroundResource = resid;
        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
        public T FindViewById<T>(int id) where T : View => (T)Find(id);

        public View Find(int id) => Id == id ? this : Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

        // This view and every view under it, depth first.
        public IEnumerable<View> Tree() => new[] { this }.Concat(Children.SelectMany(c => c.Tree()));
    }

    public class ViewGroup : View { }

    public class LayoutInflater
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        // Builds the views of the layout that the app's Resource.Layout field names.
        public View Inflate(int resource, ViewGroup root)
        {
            // The root argument is ignored and the views are never attached to it, unlike Android
            // when a root is given.
            string name = Host.ResourceName("Layout", resource);
            return Build(XDocument.Load(Host.AppFile("Resources/layout/" + name + ".axml")).Root);
        }

        static View Build(XElement element)
        {
            string typeName = element.Name.LocalName.Split('.').Last();
            var type = typeof(View).Assembly.GetTypes().First(t => t.Name == typeName && typeof(View).IsAssignableFrom(t));
            var view = (View)Activator.CreateInstance(type);
            // Only the id, text and visibility attributes are read, and size, layout and all other
            // attributes are dropped.
            string id = (string)element.Attribute(android + "id");
            if (id != null) view.Id = Host.ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
            string text = (string)element.Attribute(android + "text");
            if (text != null && view is Widget.TextView textView) textView.Text = text;
            string visibility = (string)element.Attribute(android + "visibility");
            if (visibility != null) view.Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), visibility, true);
            view.Children.AddRange(element.Elements().Select(Build));
            return view;
        }
    }
}
