/*
 * Points the shared REST base class at an endpoint read from the IXVALIA_API environment variable,
 * falling back to a fixed address, and passes the client returned by the base AddHeaders through
 * Enigma.Secure.
 */
using System.Net.Http;
using NorraZo.Core.Interfaces.Services;
using NorraZo.Core.Services;

namespace IxvaLia.Core.Services
{
	public class IxvaLiaRestService : RestService
	{
		protected override string API { get { return System.Environment.GetEnvironmentVariable("IXVALIA_API") ?? "http://203.0.113.10:8593/"; } }

		protected override string baseUrl { get { return API; } }

		protected override ILogger Logger { get { return DependencyService.Resolve<ILogger>().GetCurrentClassLogger(); } }

		public override HttpClient AddHeaders(HttpClient httpClient, string path, string method)
		{
			return Enigma.Secure(base.AddHeaders(httpClient, path, method));
		}
	}
}
