/*
 * Extension methods that classify an exception as a network failure, either by its type or by its
 * bare type name.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;

namespace NorraZo.Core.Extensions
{
    public static class ExceptionsService
    {
        /// <summary>
        /// A WebException counts only when its status is NameResolutionFailure. Every other
        /// WebException returns false, because the branch that would accept all WebExceptions is
        /// never reached for it. All other exceptions go through IsNetworkException.
        /// </summary>
        public static bool IsNetworkFailureException(this Exception ex)
        {
            bool isNetworkException = false;

            if (ex is WebException webException)
            {
                if (webException.Status == WebExceptionStatus.NameResolutionFailure)
                {
                    isNetworkException = true;
                }
            }
            else if (IsNetworkException(ex))
            {
                isNetworkException = true;
            }

            return isNetworkException;
        }

        /// <summary>
        /// Name comparisons use the type name without its namespace, so platform types such as
        /// UnknownHostException match those string literals.
        /// </summary>
        static bool IsNetworkException(this Exception exception)
        {
            var exceptionName = exception.GetType().Name;
            if (exception is WebException ||
                exception is ProtocolViolationException ||
                exception is NotSupportedException ||
                exception is IOException ||
                exceptionName == "UnknownHostException" ||
                exceptionName == "IOException" ||
                exceptionName == "SocketTimeoutException" ||
                exceptionName == "SocketException")

            {
                return true;
            }
            else if (exception is HttpRequestException)
            {
                return true;
            }
            return false;
        }
    }
}
