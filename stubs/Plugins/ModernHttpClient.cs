// Stands in for modernhttpclient (ModernHttpClient): the platform's own handler is the plain HttpClientHandler.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
    }
}
