// Stands in for the Android device: starts the app as Android would, then reads one command a line from standard input.
using System;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Plugin.Connectivity;

namespace AndroidHost
{
    static class Program
    {
        static void Main()
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            AppHost.Report = line => Console.WriteLine(line);
            AppHost.Start(typeof(IxvaLia.SanApp).Assembly);
            AppHost.WaitIdle();
            Console.WriteLine("ready");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                if (words[0] == "quit")
                    break;
                try
                {
                    if (!Run(words, line.Trim()))
                        Console.WriteLine("? " + line.Trim());
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
                AppHost.RunPending();
            }
        }

        static View Root => AppHost.TopDialog is Dialog d ? AppHost.ContentOf(d) : AppHost.Top is Activity a ? AppHost.ContentOf(a) : null;

        static View Find(string id)
        {
            var view = Root?.FindViewById(AppHost.IdOf(id));
            return view ?? throw new ArgumentException("no view " + id + " on this screen");
        }

        // <id> [item] [child-id]: a view, item `item` of a list (or child of a layout), or the view child-id inside that item.
        static View Find(string[] words)
        {
            var view = Find(Arg(words, 1));
            if (words.Length > 2)
                view = ((ViewGroup)view).GetChildAt(int.Parse(words[2])) ?? throw new ArgumentException("no item " + words[2]);
            if (words.Length > 3)
                view = view.FindViewById(AppHost.IdOf(words[3])) ?? throw new ArgumentException("no view " + words[3] + " in item " + words[2]);
            return view;
        }

        static string Arg(string[] words, int i) => words.Length > i ? words[i] : throw new ArgumentException("missing argument");

        static bool Run(string[] words, string line)
        {
            switch (words[0])
            {
                case "screen":
                    Console.WriteLine("== " + (AppHost.TopDialog != null ? "dialog" : AppHost.Top?.GetType().Name));
                    if (Root != null)
                        Print(Root, "");
                    return true;
                case "tap":
                    var view = Find(words);
                    if (!AppHost.Tap(view))
                        Console.WriteLine("not tappable: " + words[1]);
                    return true;
                case "type":
                    var text = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                    AppHost.Type((TextView)Find(Arg(words, 1)), text.Length > 2 ? text[2] : "");
                    return true;
                case "check":
                    return AppHost.Tap(Find(Arg(words, 1)));
                case "seek":
                    AppHost.Seek((SeekBar)Find(Arg(words, 1)), int.Parse(Arg(words, 2)));
                    return true;
                case "span":
                    if (!AppHost.ClickSpan((TextView)Find(Arg(words, 1)), int.Parse(Arg(words, 2))))
                        Console.WriteLine("no span " + words[2]);
                    return true;
                case "scroll":
                    AppHost.Scroll(Find(words));
                    return true;
                case "drag":
                    return AppHost.Drag((RecyclerView)Find(Arg(words, 1)), int.Parse(Arg(words, 2)), int.Parse(Arg(words, 3)));
                case "back":
                    AppHost.Back();
                    return true;
                case "start":
                    if (!AppHost.StartActivity(Arg(words, 1)))
                        Console.WriteLine("no activity " + words[1]);
                    return true;
                case "open":
                    AppHost.Open(Arg(words, 1));
                    return true;
                case "offline":
                case "online":
                    AppHost.Online = words[0] == "online";
                    // Only the stub plugin lets IsConnected be set, which raises
                    // ConnectivityChanged; the real plugin's IsConnected is read-only.
                    CrossConnectivity.Current.IsConnected = AppHost.Online;
                    return true;
                case "wait":
                    if (!AppHost.WaitIdle())
                        Console.WriteLine("still busy");
                    return true;
            }
            return false;
        }

        // Each visible view on a line, indented by depth: its id name, then its type and state; clickable spans numbered, coloured runs listed, a text size other than 14sp shown.
        static void Print(View view, string indent)
        {
            // A view collapsed to height 0 takes no room on screen, as on Android.
            if (view.Visibility != ViewStates.Visible || view.LayoutParameters?.Height == 0)
                return;
            var id = view.Id != -1 ? AppHost.IdName(view.Id) : null;
            Console.WriteLine(indent + (id != null ? id + ": " : "") + AppHost.Describe(view));
            if (view is TextView tv)
            {
                var spans = AppHost.Spans(tv);
                for (int i = 0; i < spans.Count; i++)
                    Console.WriteLine(indent + "  [" + i + "] " + spans[i]);
                var colours = AppHost.Colours(tv);
                if (colours.Count > 0)
                    Console.WriteLine(indent + "  colours: " + string.Join(", ", colours));
                var sp = tv.Paint.TextSize / Android.Content.Res.Resources.System.DisplayMetrics.Density;
                if (sp != 14) // a text size other than the default
                    Console.WriteLine(indent + "  size: " + sp + "sp");
            }
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    Print(group.GetChildAt(i), indent + (view is RecyclerView || view is ListView ? "  " + i + ". " : "  "));
        }
    }
}
