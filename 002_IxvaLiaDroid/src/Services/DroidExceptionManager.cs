/*
 * Routes application errors to logging and App Center crash reporting on Android. Init hooks
 * unhandled Android exceptions once and logs them as fatal. Both HandleException overloads log an
 * error and send it to App Center with a VersionType property merged with caller parameters. A
 * private helper finds the newest or second-newest file in the "logs" folder under the personal
 * folder, ranking files by name.
 */
using IxvaLia.Core.Services;
using System;
using System.Linq;
using Android.Runtime;
using NorraZo.Core.Interfaces.Services;
using NorraZo.Core.Services;
using NorraZo.Core.Extensions;
using System.Collections.Generic;
using System.IO;
using Microsoft.AppCenter.Crashes;


namespace IxvaLia.Droid.Services
{
    public class DroidExceptionManager : IExceptionService
    {
        /// <summary>
        /// Resolved when the instance is constructed, so DependencyService must already have an
        /// ILogger registered by then.
        /// </summary>
        private readonly ILogger Logger = DependencyService.
            Resolve<ILogger>().GetCurrentClassLogger();

        private bool isInitialised;
        public void Init()
        {
            // The flag keeps repeated calls from attaching the handler again, which would log each
            // unhandled exception more than once.
            if (isInitialised)
            {
                return;
            }
            AndroidEnvironment.UnhandledExceptionRaiser += (s, e) =>
            {
                Logger.FatalError(e.Exception.ToExtendedString());
            };

            isInitialised = true;
        }
        public void HandleException(string errorMessage,
             Dictionary<string, string> parameters = null)
        {
            HandleException(new Exception(errorMessage), parameters);
        }

        public void HandleException(Exception exception,
            Dictionary<string, string> parameters = null)
        {
            Logger.Error(exception.ToExtendedString());

            // Caller parameters are copied in afterwards, so a caller key named VersionType
            // replaces this default value.
            var properties = new Dictionary<string, string>()
            {
                { "VersionType",VersionManager.VersionType.ToString() }
            };
            if (parameters?.Count > 0)
            {
                foreach (var item in parameters)
                {
                    properties[item.Key] = item.Value;
                }
            }
            Crashes.TrackError(exception, properties);
        }
        /// <summary>
        /// Returns the path of the latest log, or of the one before it when requested.
        /// </summary>
        /// <returns>Returns path to the log or null.</returns>
        private string GetCurrentLogPath(bool getPreviousAttachment)
        {
            string logsPath = Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),
                "logs");

            if (Directory.Exists(logsPath))
            {
                var logs = Directory.EnumerateFiles(logsPath);
                // Files are ranked by full path using the default string order, so "latest" means
                // last by name. With three files a, b and c, a request for the previous one
                // returns b. With a single file, that request falls back to the only file.
                if (logs != null && logs.Count() > 0)
                {
                    var orederedLogs = logs.OrderBy(i => i);
                    string certainLog = null;
                    if (getPreviousAttachment && orederedLogs != null && orederedLogs.Count() > 1)
                    {
                        certainLog = orederedLogs.ToList()[logs.Count() - 2];
                    }
                    else
                    {
                        certainLog = orederedLogs.LastOrDefault();
                    }
                    return certainLog;
                }
            }
            return null;
        }
    }
}
