/*
 * Starts the Android app: it wires the current-activity tracker, runs shared setup, registers
 * Android implementations of core interfaces, then starts logging and exception handling.
 */
using Android.App;
using Plugin.CurrentActivity;
using IxvaLia.Core;
using IxvaLia.Core.Interfaces;
using IxvaLia.Droid.Platform;
using IxvaLia.Droid.Services;
using NorraZo.Core.Interfaces.Services;
using NorraZo.Core.Services;
using static NorraZo.Core.Services.DependencyService;
using IMessageExtension = IxvaLia.Core.Interfaces.IMessageExtension;

namespace IxvaLia
{
    [Application]
    public class SanApp : Application
    {
        /// <summary>
        /// Xamarin.Android needs this constructor to wrap the Java-side application object.
        /// </summary>
        public SanApp(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            CrossCurrentActivity.Current.Init(this);
            AppSetup.Setup();
            RegisterType<IDeviceInfo, DeviceInfo>();
            RegisterType<IMessageExtension, MessageExtension>();
            RegisterType<IDeepLinkExtension, DeepLinkExtension>();
            RegisterType<IShareServiceExtension, ShareServiceExtension>();
            // Registered before the Resolve calls below, so the exception service started at the
            // end is this Android one.
            RegisterType<IExceptionService, DroidExceptionManager>().SingleInstance();
            Resolve<ILogger>().Initialize(GetType().Assembly);
            Resolve<IExceptionService>().Init();
        }
    }
}
