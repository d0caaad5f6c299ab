using Java.Lang;
using Android.Widget;
using Android.Content;
using Plugin.CurrentActivity;

namespace IxvaLia.Droid.Services
{
    /// <summary>
    /// Both methods cast context to Activity. A context that is not an Activity makes the call
    /// fail.
    /// </summary>
    public static class Messager
    {
        public static string NoConnectionMessage => "Network is unreachable\nPlease, verify your connection";

        public static Toast GetMessage(Context context, string message)
        {
            // Toast is created inside RunOnUiThread. When called off the UI thread the action is
            // only posted, so the call waits until it has run. The caller still has to call Show.
            Toast toast = null;
            var created = new System.Threading.ManualResetEventSlim();
            (context as Android.App.Activity).RunOnUiThread(()=>
            {
                toast = Toast.MakeText(context, message, ToastLength.Long);
                created.Set();
            });
            created.Wait();
            return toast;
        }

        public static Toast GetNoConnection(Context context)
        {
            Toast toast = null;
            var created = new System.Threading.ManualResetEventSlim();
            (context as Android.App.Activity).RunOnUiThread(() =>
            {
                toast = Toast.MakeText(context, NoConnectionMessage, ToastLength.Long);
                created.Set();
            });
            created.Wait();
            return toast;
        }
    }
}
