/*
 * Platform sharing hook for plain text or a URI that reports completion and cancellation through
 * separate callbacks.
 */
using System;

namespace IxvaLia.Core.Interfaces {
    public interface IShareServiceExtension {
        void ShareText(string text, Action completeAction, Action cancelled);
        
        void ShareUrl(Uri uri, Action completeAction, Action cancelled);
    }
}
