// Stand-in for the rest of Xamarin's Mono.Android that the app uses (Android.OS, .Net, .Runtime),
// and the namespaces it imports without using them, declared empty.
using System;

namespace Android.OS
{
    /// <summary>
    /// This is empty here, while Android's Bundle holds keyed values.
    /// </summary>
    public class Bundle { }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => text;
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Android.Database { class Unused { } }
namespace Android.Graphics { class Unused { } }
namespace Android.Preferences { class Unused { } }
namespace Android.Telephony { class Unused { } }
namespace Android.Util { class Unused { } }
namespace Android.Webkit { class Unused { } }
namespace Java.Net { class Unused { } }
namespace Java.Util { class Unused { } }
