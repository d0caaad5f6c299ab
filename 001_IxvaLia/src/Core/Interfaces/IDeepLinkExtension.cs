/*
 * Platform hook that asynchronously builds a shareable dynamic link from a host, a link server,
 * per-platform bundle identifiers, a page type with parameters, and social-preview metadata.
 */
using System;
using System.Threading.Tasks;

namespace IxvaLia.Core.Interfaces {
    public interface IDeepLinkExtension
    {
        Task<Uri> FormDynamicLink(
            string host, 
            string dynamicLinkServer, 
            string iosBundle, 
            string androidBundle, 
            string pageType, 
            string parameters, 
            string socialTitle, 
            string socialDescription,
            string socialIcon);
    }
}
