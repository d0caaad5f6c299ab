// Stand-in for the Android runtime itself: the UI thread and its queue, the activity stack, intent resolution and the app's packaged resources, plus the small API a device host drives it with.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace Android.App
{
    public static class AppHost
    {
        public static Action<string> Report;
        public static bool Online = true;
        static readonly List<Activity> stack = new List<Activity>();
        internal static readonly List<Dialog> dialogs = new List<Dialog>();
        static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        static readonly SemaphoreSlim signal = new SemaphoreSlim(0);
        static Thread ui;
        static int asyncOps, http;

        public static IReadOnlyList<Activity> Activities => stack;
        public static Activity Top => stack.Count > 0 ? stack[stack.Count - 1] : null;
        public static Dialog TopDialog => dialogs.LastOrDefault(d => d.IsShowing && (d.owner == null || d.owner == Top));
        public static View ContentOf(Activity activity) => activity.content;
        public static View ContentOf(Dialog dialog) => dialog.content;

        public static Application Start(Assembly app)
        {
            ui = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
            Res.app = app;
            var types = Res.Types.ToList();
            var appType = types.First(t => t.IsSubclassOf(typeof(Application)) && t.IsDefined(typeof(ApplicationAttribute)));
            var application = (Application)Activator.CreateInstance(appType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            var main = types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            application.StartActivity(main);
            RunPending();
            return application;
        }

        public static bool IsUiThread => ui == null || Thread.CurrentThread == ui;
        public static void Post(Action action) { queue.Enqueue(action); signal.Release(); }
        internal static void RunOnUi(Action action) { if (IsUiThread) action(); else Post(action); }
        public static void RunPending() { while (queue.TryDequeue(out var a)) Run(a); }
        static void Run(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                AndroidEnvironment.Raise(e);
                Report?.Invoke("crash: " + e);
            }
        }
        // Runs UI work until the queue is empty, no async handler, worker thread or HTTP request is busy, and nothing new arrives for 400 ms (longer than the app's 200 ms search delay).
        public static bool WaitIdle(int timeoutMs = 30000)
        {
            var clock = Stopwatch.StartNew();
            int quiet = 0;
            while (clock.ElapsedMilliseconds < timeoutMs)
            {
                if (queue.TryDequeue(out var a)) { Run(a); quiet = 0; continue; }
                ThreadPool.GetAvailableThreads(out var free, out _);
                ThreadPool.GetMaxThreads(out var max, out _);
                bool busy = asyncOps > 0 || http > 0 || max - free > 0 || ThreadPool.PendingWorkItemCount > 0;
                if (signal.Wait(busy ? 10 : 50) || busy) { quiet = 0; continue; }
                if (++quiet >= 8) return true;
            }
            return false;
        }

        internal static void Start(Context from, Intent intent, int requestCode)
        {
            var type = intent.Component ?? Resolve(intent);
            if (type != null) { var sent = new Intent(intent); Post(() => Launch(type, sent)); return; } // the activity gets a copy, as Android parcels it
            Report?.Invoke(Describe(intent));
            if (requestCode >= 0 && from is Activity a) Post(() => a.OnActivityResult(requestCode, 0, null));
        }
        static Type Resolve(Intent intent)
        {
            if (intent.Data == null || !System.Uri.TryCreate(intent.Data.ToString(), UriKind.Absolute, out var u)) return null;
            bool Any(string one, string[] many, Func<string, bool> test) => one == null && many == null || (many ?? new string[0]).Append(one).Any(x => x != null && test(x));
            return Res.Types.FirstOrDefault(t => t.IsSubclassOf(typeof(Activity)) && t.GetCustomAttributes<IntentFilterAttribute>().Any(f =>
                f.Actions.Contains(intent.Action) && Any(f.DataScheme, f.DataSchemes, s => s == u.Scheme)
                && Any(f.DataHost, f.DataHosts, h => h == u.Host) && Any(null, f.DataPathPrefixes, p => u.AbsolutePath.StartsWith(p))));
        }
        static string Describe(Intent i)
        {
            if (i.Extras.Get(Intent.ExtraIntent) is Intent target) return $"chooser \"{i.Extras.GetString(Intent.ExtraTitle)}\": {Describe(target)}";
            var s = "intent " + i.Action + (i.Data != null ? " " + i.Data : "") + (i.MimeType != null ? " type=" + i.MimeType : "");
            foreach (var kv in i.Extras.All) s += $" {kv.Key}={(kv.Value is string[] a ? string.Join(",", a) : kv.Value)}";
            return s;
        }
        static void Launch(Type type, Intent intent)
        {
            var prev = Top;
            if (type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode == Content.PM.LaunchMode.SingleTask && stack.FirstOrDefault(x => x.GetType() == type) is Activity single)
            {
                while (Top != single) Destroy(Top);
                Pause(single);
                single.OnNewIntent(intent);
                Resume(single);
                return;
            }
            if (prev != null) Pause(prev);
            var a = (Activity)Activator.CreateInstance(type, true);
            a.Intent = intent;
            stack.Add(a);
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = a;
            a.OnCreate(null);
            if (a.finishing) { Destroy(a); if (Top != null) Resume(Top); return; }
            Resume(a);
            if (prev != null && stack.Contains(prev)) Stop(prev);
        }
        internal static void DoFinish(Activity a)
        {
            if (!stack.Contains(a)) return;
            bool top = a == Top;
            Destroy(a);
            if (top && Top != null) Resume(Top);
        }
        internal static void DoRecreate(Activity a)
        {
            int i = stack.IndexOf(a);
            if (i < 0) return;
            var saved = new Bundle();
            Pause(a);
            a.OnSaveInstanceState(saved);
            Destroy(a);
            var n = (Activity)Activator.CreateInstance(a.GetType(), true);
            n.Intent = a.Intent;
            stack.Insert(i, n);
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = n;
            n.OnCreate(saved);
            n.state = 1;
            n.OnStart();
            n.OnRestoreInstanceState(saved);
            if (n == Top) Resume(n);
        }
        static void Pause(Activity a) { if (a.state == 2) { a.state = 1; a.OnPause(); } }
        static void Stop(Activity a)
        {
            Pause(a);
            if (a.state != 1) return;
            a.OnSaveInstanceState(new Bundle());
            a.state = 0;
            a.OnStop();
        }
        static void Destroy(Activity a)
        {
            Pause(a);
            if (a.state == 1) { a.state = 0; a.OnStop(); }
            stack.Remove(a);
            a.state = -1;
            a.OnDestroy();
            var current = Plugin.CurrentActivity.CrossCurrentActivity.Current;
            if (current.Activity == a) current.Activity = Top;
        }
        static void Resume(Activity a)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = a;
            if (a.state == 0) { a.state = 1; a.OnStart(); }
            if (a.state == 1) { a.state = 2; a.OnResume(); }
        }

        public static void Back()
        {
            var d = TopDialog;
            if (d != null) { if (d.cancelable) d.Cancel(); }
            else Top?.OnBackPressed();
        }
        // An explicit intent from the top activity to the app's activity of that class name.
        public static bool StartActivity(string name)
        {
            var type = Res.Types.FirstOrDefault(t => t.IsSubclassOf(typeof(Activity)) && t.Name == name);
            if (type != null) Start(Top, new Intent(Top, type), -1);
            return type != null;
        }
        public static void Open(string uri) => Start(Application.Context, new Intent(Intent.ActionView, Net.Uri.Parse(uri)), -1);
        public static bool Tap(View view) => view.Tap();
        public static void Type(TextView view, string text)
        {
            if (view is EditText) view.Assign(new SpannableString(text), text.Length);
            else view.Text = text;
        }
        public static void Seek(SeekBar bar, int progress) => bar.Seek(progress);
        public static void Scroll(View view)
        {
            if (view is RecyclerView rv) rv.ScrollToEnd();
            else if (view is HorizontalScrollView) view.Swipe(-view.Width / 2f); // a finger swipe to the left
            else if (view is ScrollView) view.ScrollTo(view.ScrollX, view.Height * 100);
        }
        public static bool Drag(RecyclerView view, int from, int to) => view.Drag(from, to);
        public static string IdName(int id) => Res.NameOf("Id", id) ?? Res.synthetic.FirstOrDefault(kv => kv.Value == id).Key;
        public static int IdOf(string name) => Res.IdOf(name);
        public static string ResourceName(int id) => Res.NameOfAny(id);
        public static IList<string> Spans(TextView view) => view.ClickableSpans().Select(s => view.Text.Substring(s.start, s.end - s.start)).ToList();
        // Runs of text a span draws in a colour of its own (the colour its UpdateDrawState sets), as "text" #aarrggbb (line breaks as \n).
        public static IList<string> Colours(TextView view) => view.TextFormatted is Text.ISpanned s
            ? s.GetSpans(0, s.Length(), null).OfType<Text.Style.CharacterStyle>().Select(o => { var p = new Text.TextPaint(); o.UpdateDrawState(p); return (o, p.Color); })
                .Where(x => x.Color != default(Graphics.Color)).OrderBy(x => s.GetSpanStart(x.o)).Select(x => $"\"{view.Text.Substring(s.GetSpanStart(x.o), s.GetSpanEnd(x.o) - s.GetSpanStart(x.o)).Replace("\n", "\\n")}\" {x.Color}").ToList()
            : new List<string>();
        public static bool ClickSpan(TextView view, int n)
        {
            var spans = view.ClickableSpans();
            if (!(view.MovementMethod is Text.Method.LinkMovementMethod) || n < 0 || n >= spans.Count) return false;
            view.Select(spans[n].start, spans[n].end); // LinkMovementMethod selects the link on touch down, then clicks it
            spans[n].span.OnClick(view);
            return true;
        }
        public static string Describe(View v) => v.Describe();

        sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => AppHost.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsUiThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                AppHost.Post(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
            public override void OperationStarted() => Interlocked.Increment(ref asyncOps);
            public override void OperationCompleted() => Interlocked.Decrement(ref asyncOps);
            public override SynchronizationContext CreateCopy() => this;
        }
        sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener l) { if (l.Name == "HttpHandlerDiagnosticListener") l.Subscribe(this); }
            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref http);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref http);
            }
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }

    // The app's packaged resources: Resource.designer.cs constants by reflection, XML files as embedded resources.
    internal static class Res
    {
        internal static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        internal static Assembly app;
        internal static readonly Dictionary<string, int> synthetic = new Dictionary<string, int>();
        static readonly Dictionary<string, Dictionary<int, string>> names = new Dictionary<string, Dictionary<int, string>>();
        static readonly Dictionary<string, XElement> files = new Dictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);
        static Dictionary<string, string> values;
        static Type r;

        internal static Assembly App => app ??= AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetCustomAttribute<ResourceDesignerAttribute>()?.IsApplication == true)
            ?? throw new InvalidOperationException("No loaded assembly has [assembly: Android.Runtime.ResourceDesigner(..., IsApplication = true)]");
        internal static IEnumerable<Type> Types
        {
            get { try { return App.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } }
        }
        static Type R => r ??= App.GetType(App.GetCustomAttribute<ResourceDesignerAttribute>().FullName, true);

        static Dictionary<int, string> Names(string kind)
        {
            lock (names)
            {
                if (names.TryGetValue(kind, out var map)) return map;
                map = new Dictionary<int, string>();
                foreach (var f in R.GetNestedType(kind)?.GetFields(BindingFlags.Public | BindingFlags.Static) ?? new FieldInfo[0])
                    if (f.FieldType == typeof(int)) map.TryAdd((int)f.GetValue(null), f.Name);
                return names[kind] = map;
            }
        }
        internal static string NameOf(string kind, int id) => Names(kind).TryGetValue(id, out var n) ? n : null;
        internal static string NameOfAny(int id)
        {
            foreach (var k in new[] { "Drawable", "Mipmap", "Color", "String", "Layout", "Id", "Style" })
                if (NameOf(k, id) is string n) return k.ToLowerInvariant() + "/" + n;
            return null;
        }
        internal static int Id(string kind, string name) => Names(kind).FirstOrDefault(kv => kv.Value == name).Key;
        internal static int IdOf(string name)
        {
            int id = Id("Id", name);
            if (id != 0) return id;
            lock (synthetic) return synthetic.TryGetValue(name, out id) ? id : synthetic[name] = 0x7f7f0000 + synthetic.Count;
        }
        // "@+id/x", "@drawable/x", "@android:id/x" ... to the app's constant.
        internal static int IdOfReference(string reference)
        {
            var parts = reference.TrimStart('@', '+').Split('/');
            if (parts.Length != 2) throw new FormatException("Not a resource reference: " + reference);
            if (parts[0] == "id" || parts[0] == "android:id") return IdOf(parts[1]);
            return Id(char.ToUpperInvariant(parts[0][0]) + parts[0].Substring(1), parts[1]);
        }

        internal static XElement File(string path)
        {
            lock (files)
            {
                if (files.TryGetValue(path, out var x)) return x;
                var name = App.GetManifestResourceNames().FirstOrDefault(n => string.Equals(n, path, StringComparison.OrdinalIgnoreCase))
                    ?? throw new FileNotFoundException($"{path} is not embedded in {App.GetName().Name} (EmbeddedResource with LogicalName \"{path}\")", path);
                using var s = App.GetManifestResourceStream(name);
                return files[path] = XDocument.Load(s).Root;
            }
        }
        internal static XElement Manifest => File("Properties/AndroidManifest.xml");
        internal static XElement Layout(string name)
        {
            var axml = $"Resources/layout/{name}.axml";
            return App.GetManifestResourceNames().Any(n => string.Equals(n, axml, StringComparison.OrdinalIgnoreCase)) ? File(axml) : File($"Resources/layout/{name}.xml");
        }
        static Dictionary<string, string> Values()
        {
            lock (files)
            {
                if (values != null) return values;
                var paths = App.GetManifestResourceNames().Where(n => n.StartsWith("Resources/values/", StringComparison.OrdinalIgnoreCase) && n.EndsWith(".xml")).ToList();
                if (paths.Count == 0) File("Resources/values/strings.xml");
                var v = new Dictionary<string, string>();
                foreach (var p in paths)
                    using (var s = App.GetManifestResourceStream(p))
                        foreach (var e in XDocument.Load(s).Root.Elements())
                            if ((string)e.Attribute("name") is string n) v[e.Name.LocalName + "/" + n] = e.Value;
                return values = v;
            }
        }
        static string Value(string kind, string name, string file) => Values().TryGetValue(kind + "/" + name, out var v) ? v
            : throw new KeyNotFoundException($"<{kind} name=\"{name}\"> is not in Resources/values/{file}");
        internal static string String(int id) => Unescape(Value("string", NameOf("String", id) ?? throw Missing("string", id), "strings.xml"));
        internal static Graphics.Color Color(int id)
        {
            if (id == Android.Resource.Color.HoloGreenLight) return Graphics.Color.ParseColor("#ff99cc00");
            return ColorValue(Value("color", NameOf("Color", id) ?? throw Missing("color", id), "colors.xml"));
        }
        static Graphics.Color ColorValue(string v) => v.StartsWith("@color/") ? ColorValue(Value("color", v.Substring(7), "colors.xml")) : Graphics.Color.ParseColor(v.Trim());
        internal static float Dimension(int id) => ParseDimension(Value("dimen", NameOf("Dimension", id) ?? throw Missing("dimen", id), "dimens.xml"));
        static Exception Missing(string kind, int id) => new KeyNotFoundException($"No {kind} resource with id {id} (0x{id:x}) in {R.FullName}");
        internal static float ParseDimension(string v)
        {
            v = v.Trim();
            if (v.StartsWith("@dimen/")) v = Value("dimen", v.Substring(7), "dimens.xml");
            var unit = new string(v.SkipWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            float n = float.Parse(v.Substring(0, v.Length - unit.Length), System.Globalization.CultureInfo.InvariantCulture);
            return unit == "dp" || unit == "dip" || unit == "sp" ? n * Content.Res.Resources.System.DisplayMetrics.Density : n;
        }
        internal static string Unescape(string s)
        {
            s = s.Trim();
            if (s.Length > 1 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
            return s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@");
        }
        // Attribute text as written ("@string/x" resolved).
        internal static string Text(string v) => v.StartsWith("@string/") ? Unescape(Value("string", v.Substring(8), "strings.xml")) : Unescape(v);
        internal static Graphics.Drawables.Drawable Drawable(int id) => NameOf("Color", id) != null
            ? new Graphics.Drawables.ColorDrawable { Color = Color(id) } : new Graphics.Drawables.BitmapDrawable(id);
    }

    internal sealed class XmlAttrs : Java.Lang.Object, Util.IAttributeSet
    {
        internal readonly XElement E;
        internal XmlAttrs(XElement e) { E = e; }
        internal string Get(string name) => name == null ? null : E.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;
    }
}
