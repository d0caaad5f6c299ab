/*
 * Declares checking whether an app can be opened by package id, launching it by id or Uri, and two
 * async builders of a dynamic link Uri from a page type, parameters and social preview text. One
 * builder also takes host, server and bundle ids.
 */
using System;
using System.Threading.Tasks;

namespace NorraZo.Core.Interfaces.Services
{
	public interface IDeepLinkService
	{
		bool CanOpenApp(string packageId);

		void LaunchApp(string packageId, String deepLink = null);

        void LaunchApp(Uri deeplink);

		Task<Uri> FormDynamicLink(string pageType, string parameters, string socialTitle, string socialDescription,
                                  string socialIcon = null);

		Task<Uri> FormDynamicLink(string host, string dynamicLinkServer, string iosBundle, string androidBundle,
								  string pageType, string parameters, string socialTitle, string socialDescription,
                                  string socialIcon);
	}
}
