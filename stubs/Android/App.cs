// Stand-in for Mono.Android's Android.App, Android.Content, Android.Content.PM and Android.Content.Res types that 002 uses.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Activity : ContextThemeWrapper
    {
        internal int state;
        internal bool finishing;
        internal View content;
        public Intent Intent { get; set; }
        public bool IsFinishing => finishing;
        public Application Application => (Application)Application.Context;
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public IWindowManager WindowManager { get; } = new Wm();
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public View FindViewById(int id) => content?.FindViewById(id);
        public void SetContentView(int layoutResID)
        {
            var root = new FrameLayout(this);
            LayoutInflater.Inflate(layoutResID, root, true);
            content = root;
        }
        public void Finish()
        {
            if (finishing) return;
            finishing = true;
            AppHost.Post(() => AppHost.DoFinish(this));
        }
        public void RunOnUiThread(Action action) => AppHost.RunOnUi(action);
        public void StartActivityForResult(Intent intent, int requestCode) => AppHost.Start(this, intent, requestCode);
        public virtual void OnBackPressed() => Finish();
        public virtual void Recreate() => AppHost.Post(() => AppHost.DoRecreate(this));
        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }
        protected internal virtual void OnNewIntent(Intent intent) { }
        protected internal virtual void OnSaveInstanceState(Bundle outState) { }
        protected internal virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected internal virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        sealed class Wm : Java.Lang.Object, IWindowManager { public Display DefaultDisplay { get; } = new Display(); }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Label { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public bool AutoVerify { get; set; }
        public string[] Categories { get; set; }
        public string DataHost { get; set; }
        public string[] DataHosts { get; set; }
        public string[] DataPathPrefixes { get; set; }
        public string DataScheme { get; set; }
        public string[] DataSchemes { get; set; }
    }
    /// <summary>
    /// Result has no named members here; Mono.Android's Result has Ok, Canceled and FirstUser.
    /// </summary>
    public enum Result { }

    public class ActivityManager : Java.Lang.Object
    {
        public IList<AppTask> AppTasks => AppHost.Top == null ? new List<AppTask>() : new List<AppTask> { new AppTask() };
        public class AppTask : Java.Lang.Object
        {
            public RecentTaskInfo TaskInfo { get; } = new RecentTaskInfo();
        }
        public class RecentTaskInfo : Java.Lang.Object
        {
            public ComponentName TopActivity { get; } = new ComponentName(AppHost.Top?.GetType());
        }
    }

    public class Application : ContextWrapper
    {
        static Application app;
        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { app = this; }
        public static Context Context => app;
        public virtual void OnCreate() { }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal View content;
        internal bool cancelable = true;
        internal readonly Activity owner; // a dialog shows in its activity's window, under any activity started later
        public Dialog(Context context) { owner = context as Activity; }
        public bool IsShowing { get; private set; }
        public event EventHandler CancelEvent;
        public bool RequestWindowFeature(int featureId) => true;
        public void SetContentView(View view) => content = view;
        public void Show()
        {
            IsShowing = true;
            AppHost.dialogs.Remove(this);
            AppHost.dialogs.Add(this);
        }
        public void Hide() => IsShowing = false;
        public void Dismiss()
        {
            IsShowing = false;
            AppHost.dialogs.Remove(this);
        }
        public void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        internal AlertDialog(Context context) : base(context) { }

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            readonly LinearLayout layout;
            bool cancelable = true;
            public Builder(Context context) { this.context = context; layout = new LinearLayout(context) { Orientation = Orientation.Vertical }; }
            public Builder SetTitle(string title)
            {
                layout.AddView(new TextView(context) { Text = title }, 0);
                return this;
            }
            public Builder SetCancelable(bool cancelable) { this.cancelable = cancelable; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => AddButton(text, handler, -1);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => AddButton(text, handler, -2);
            AlertDialog dialog;
            Builder AddButton(string text, EventHandler<DialogClickEventArgs> handler, int which)
            {
                var b = new Button(context) { Text = text };
                b.Click += (s, e) => { handler?.Invoke(dialog, new DialogClickEventArgs(which)); dialog?.Dismiss(); };
                layout.AddView(b);
                return this;
            }
            public AlertDialog Create()
            {
                dialog = new AlertDialog(context) { cancelable = cancelable };
                dialog.SetContentView(layout);
                return dialog;
            }
        }
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        protected Context() { }
        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        internal int themeId;
        public Context ApplicationContext => App.Application.Context ?? this;
        public ContentResolver ContentResolver { get; } = new ContentResolver.Resolver();
        public PackageManager PackageManager { get; } = new PackageManager.Manager();
        public string PackageName => (string)App.Res.Manifest.Attribute("package");
        public Resources Resources => Resources.System;
        public Resources.Theme Theme => new Resources.Theme();
        public Drawable GetDrawable(int id) => App.Res.Drawable(id);
        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            LayoutInflaterService => LayoutInflater.From(this),
            InputMethodService => new Views.InputMethods.InputMethodManager(),
            ConnectivityService => new Net.ConnectivityManager(),
            ActivityService => new App.ActivityManager(),
            _ => null
        };
        /// <summary>
        /// defStyleAttr, defStyleRes and the theme are ignored here, so only values written in the
        /// XML attributes are found. Android falls back to the style and then the theme.
        /// </summary>
        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(set as App.XmlAttrs, attrs);
        /// <summary>
        /// With no attribute set, every lookup gives its default here; Android reads these values
        /// from the current theme.
        /// </summary>
        public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(null, attrs);
        public void SetTheme(int resid) => themeId = resid;
        public void StartActivity(Intent intent) => App.AppHost.Start(this, intent, -1);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
    }
    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
    public abstract class ContentResolver : Java.Lang.Object
    {
        internal sealed class Resolver : ContentResolver { }
    }
    public sealed class ComponentName : Java.Lang.Object
    {
        readonly Type type;
        internal ComponentName(Type type) { this.type = type; }
        public string ShortClassName => "." + type?.FullName;
    }
    public class ActivityNotFoundException : Java.Lang.RuntimeException { }
    public class DialogClickEventArgs : EventArgs
    {
        internal readonly int Which;
        internal DialogClickEventArgs(int which) { Which = which; }
    }
    public interface IDialogInterface : IJavaObject
    {
        void Cancel();
        void Dismiss();
    }
    public interface IDialogInterfaceOnCancelListener : IJavaObject
    {
        void OnCancel(IDialogInterface dialog);
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        internal const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        internal const string ExtraIntent = "android.intent.extra.INTENT", ExtraTitle = "android.intent.extra.TITLE";
        internal readonly Bundle Extras = new Bundle();
        internal string Action;
        internal string MimeType;
        internal Type Component;
        public Intent(string action) { Action = action; }
        public Intent(string action, Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(Intent o) : this(o.Action, o.Data) { MimeType = o.MimeType; Component = o.Component; Package = o.Package; foreach (var kv in o.Extras.All) Extras.Put(kv.Key, kv.Value); }
        public Net.Uri Data { get; private set; }
        public string Package { get; set; }
        public static Intent CreateChooser(Intent target, string title)
        {
            var i = new Intent(ActionChooser);
            i.Extras.Put(ExtraIntent, target);
            i.Extras.Put(ExtraTitle, title);
            return i;
        }
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.GetBoolean(name, defaultValue);
        public string GetStringExtra(string name) => Extras.GetString(name);
        public Intent PutExtra(string name, string value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { Extras.Put(name, value); return this; }
        public void RemoveExtra(string name) => Extras.Remove(name);
        public Intent SetType(string type) { MimeType = type; return this; }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { SingleTask = 2 }
    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
    }
    public abstract class PackageManager : Java.Lang.Object
    {
        internal sealed class Manager : PackageManager { }
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            var m = App.Res.Manifest;
            if (packageName != (string)m.Attribute("package"))
                throw new Java.Lang.Exception("android.content.pm.PackageManager$NameNotFoundException: " + packageName);
            return new PackageInfo { VersionName = (string)m.Attribute(App.Res.A + "versionName") };
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public static Resources System { get; } = new Resources();
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
        public Color GetColor(int id) => App.Res.Color(id);
        public float GetDimension(int id) => App.Res.Dimension(id);
        public string GetString(int id) => App.Res.String(id);
        public sealed class Theme : Java.Lang.Object
        {
            /// <summary>
            /// resid is ignored and every lookup gives its default here; Android reads the
            /// attributes from that style resource.
            /// </summary>
            public TypedArray ObtainStyledAttributes(int resid, int[] attrs) => new TypedArray(null, attrs);
            /// <summary>
            /// Always false here, leaving outValue untouched. Android returns true and fills
            /// outValue when the theme defines the attribute.
            /// </summary>
            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs) => false;
        }
    }
    public class TypedArray : Java.Lang.Object
    {
        readonly App.XmlAttrs set;
        readonly int[] attrs;
        internal TypedArray(App.XmlAttrs set, int[] attrs) { this.set = set; this.attrs = attrs; }
        string Value(int index) => set == null || attrs == null || index < 0 || index >= attrs.Length ? null
            : set.Get(App.Res.NameOf("Attribute", attrs[index]));
        public int GetDimensionPixelOffset(int index, int defValue) => Value(index) is string v ? (int)App.Res.ParseDimension(v) : defValue;
        public int GetInteger(int index, int defValue) => Value(index) is string v ? int.Parse(v) : defValue;
        public int GetResourceId(int index, int defValue) => Value(index) is string v ? App.Res.IdOfReference(v) : defValue;
        /// <summary>
        /// Does nothing here, so the array stays usable. Android returns it to a pool, and later
        /// calls on it fail.
        /// </summary>
        public void Recycle() { }
    }
}
