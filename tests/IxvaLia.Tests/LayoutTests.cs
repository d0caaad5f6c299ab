using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Views;
using Xunit;
using R = IxvaLia.Droid.Resource;

namespace IxvaLia.Tests
{
    public class LayoutTests
    {
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

        // Each layout of the app inflates, and each view a layout gives an id is found by it
        // and is of the class its tag names (custom views such as IxvaLia.Droid.PageIndicator included).
        [Fact]
        public void EveryLayoutInflatesWithEachIdAsTheClassItsTagNames()
        {
            var app = typeof(R).Assembly;
            var android = typeof(View).Assembly;
            foreach (var layout in typeof(R.Layout).GetFields())
            {
                var root = LayoutInflater.From(new ContextWrapper()).Inflate((int)layout.GetValue(null), null);
                var xml = XDocument.Load(app.GetManifestResourceStream($"Resources/layout/{layout.Name}.xml"));
                foreach (var e in xml.Descendants().Where(e => e.Attribute(A + "id") != null))
                {
                    var id = ((string)e.Attribute(A + "id")).Split('/')[1];
                    var view = root.FindViewById((int)typeof(R.Id).GetField(id).GetValue(null));
                    var tag = e.Name.LocalName;
                    var type = tag.Contains('.') ? app.GetType(tag) ?? android.GetType(tag, true, true)
                        : android.GetType("Android.Widget." + tag) ?? android.GetType("Android.Views." + tag, true);
                    Assert.True(type.IsInstanceOfType(view), $"{layout.Name}: {id} is {view?.GetType().FullName ?? "missing"}, not {tag}");
                }
            }
        }
    }
}
