/*
 * Reports the app's version name from the package manager, the device's build serial and the
 * secure-settings Android ID, each read afresh on every property access.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using IxvaLia.Core.Interfaces;

namespace IxvaLia.Droid.Platform
{
	public class DeviceInfo : IDeviceInfo
	{
		public string AppVersion =>
		 Android.App.Application.Context.ApplicationContext.PackageManager
			.GetPackageInfo(Android.App.Application.Context.PackageName, 0).VersionName;

		public string DeviceId => Build.Serial;

		public string AppId => Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);

	}
}
