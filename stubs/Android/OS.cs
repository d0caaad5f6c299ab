// Stand-in for Mono.Android's Android.Runtime, Android.OS, Android.Provider, Android.Net, Android.Util and Android.Resource types that 002 uses.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android
{
    public sealed class Resource
    {
        public sealed class Attribute { public const int WindowBackground = 16842836; }
        public sealed class Color { public const int HoloGreenLight = 17170452; }
        public sealed class Id { public const int Message = 16908299; }
    }
}

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable { IntPtr Handle { get; } }
    public enum JniHandleOwnership { DoNotTransfer = 0 }
    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
            => instance == null ? null : instance as TResult ?? throw new InvalidCastException($"{instance.GetType()} is not {typeof(TResult)}");
    }
    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception e) { Exception = e; }
        public Exception Exception { get; }
    }
    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;
        internal static void Raise(Exception e) => UnhandledExceptionRaiser?.Invoke(null, new RaiseThrowableEventArgs(e));
    }
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Android.OS
{
    public class Build : Java.Lang.Object
    {
        public static string Serial => "unknown";
    }
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> map = new Dictionary<string, object>();
        T Get<T>(string key, T def) => map.TryGetValue(key, out var v) && v is T t ? t : def;
        public bool ContainsKey(string key) => map.ContainsKey(key);
        public void Remove(string key) => map.Remove(key);
        public bool GetBoolean(string key) => Get(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);
        public int GetInt(string key) => Get(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public int[] GetIntArray(string key) => Get<int[]>(key, null);
        public IParcelable GetParcelable(string key) => Get<IParcelable>(key, null);
        public string GetString(string key) => Get<string>(key, null);
        public string GetString(string key, string defaultValue) => map.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public void PutBoolean(string key, bool value) => map[key] = value;
        public void PutInt(string key, int value) => map[key] = value;
        public void PutIntArray(string key, int[] value) => map[key] = value;
        public void PutParcelable(string key, IParcelable value) => map[key] = value;
        public void PutString(string key, string value) => map[key] = value;
        internal void Put(string key, object value) => map[key] = value;
        internal object Get(string key) => map.TryGetValue(key, out var v) ? v : null;
        internal IEnumerable<KeyValuePair<string, object>> All => map;
    }
    public interface IBinder : Android.Runtime.IJavaObject { }
    public interface IParcelable : Android.Runtime.IJavaObject
    {
        int DescribeContents();
        void WriteToParcel(Parcel dest, ParcelableWriteFlags flags);
    }
    public interface IParcelableCreator : Android.Runtime.IJavaObject
    {
        Java.Lang.Object CreateFromParcel(Parcel source);
        Java.Lang.Object[] NewArray(int size);
    }
    public sealed class Parcel : Java.Lang.Object
    {
        internal readonly Queue<object> Items = new Queue<object>();
    }
    public enum ParcelableWriteFlags { }
}

namespace Android.Provider
{
    public sealed class Settings : Java.Lang.Object
    {
        public sealed class Secure : Java.Lang.Object
        {
            public const string AndroidId = "android_id";
            public static string GetString(ContentResolver resolver, string name)
            {
                if (name != AndroidId) return null;
                // Only android_id gets an answer here, and any other name gives null, where
                // Android reads the named secure setting. The value is the first 8 bytes of a
                // SHA-256 over machine name and package name, as 16 lowercase hex digits, so it
                // stays fixed for one machine and package.
                var hash = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + App.Application.Context?.PackageName));
                return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
            }
        }
    }
}

namespace Android.Net
{
    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>
        /// Connection state follows App.AppHost.Online, not any real network.
        /// </summary>
        public NetworkInfo ActiveNetworkInfo => App.AppHost.Online ? new NetworkInfo() : null;
    }
    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnectedOrConnecting => App.AppHost.Online;
    }
    public abstract class Uri : Java.Lang.Object
    {
        sealed class StringUri : Uri { public StringUri(string s) { text = s; } }
        string text;
        public static Uri Parse(string uriString) => new StringUri(uriString ?? throw new ArgumentNullException(nameof(uriString)));
        public override string ToString() => text;
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Dip = 1, Sp = 2 }
    public enum DataType { FirstColorInt = 28 }
    public enum LogPriority { Debug = 3 }
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// These are fixed defaults, not measured from a screen.
        /// </summary>
        public float Density { get; set; } = 2f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }
    public interface IAttributeSet : Android.Runtime.IJavaObject { }
    public sealed class Log : Java.Lang.Object
    {
        public static int Info(string tag, string msg) => WriteLine(LogPriority.Debug + 1, tag, msg);
        public static int WriteLine(LogPriority priority, string tag, string msg)
        {
            // Writes to the debug output, not logcat; Info passes priority 4, which has no name in
            // this enum, so the line starts with "4". The return is the character count of msg (0
            // for null), not bytes written.
            System.Diagnostics.Debug.WriteLine($"{priority} {tag}: {msg}");
            return msg?.Length ?? 0;
        }
    }
    public sealed class Size : Java.Lang.Object { }
    public class TypedValue : Java.Lang.Object
    {
        public int ResourceId { get; set; }
        public DataType Type { get; set; }
        /// <summary>
        /// Sp is scaled by Density here, where Android uses scaledDensity, which includes the
        /// user's font scale.
        /// </summary>
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
            => unit == ComplexUnitType.Dip || unit == ComplexUnitType.Sp ? value * metrics.Density : value;
    }
}
