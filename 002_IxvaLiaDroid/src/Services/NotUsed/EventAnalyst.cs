/*
 * Static analytics helpers. One forwards exceptions to App Center Crashes without extra
 * properties. Another maps the current search mode setting to a label that depends on whether the
 * free version is running. A generic extension copies entries from one dictionary into another.
 * TrackEvent accepts an event and optional parameters.
 */
using System;
using System.Collections.Generic;
using IxvaLia.Core.Services;
using NorraZo.Core.Extensions;
using Xamarin.Essentials;
using Browser = Xamarin.Essentials.Browser;
using Microsoft.AppCenter.Crashes;

namespace IxvaLia.Droid.Services.NotUsed
{
    public static class EventAnalyst
    {
        public static void TrackEvent(SanEvents ev, Dictionary<string, string> parameters = null)
        {
        }


        private static string GetSearchMode()
        {
            var mode = "";
            // The free version and the others share the BaseForms label but name Strict and
            // NonStrict differently. A mode that matches no case leaves the empty string.
            if (VersionManager.VersionType == SanVersionType.FreeVersion)
            {
                switch (IxvaLia.Core.Settings.SearchMode)
                {
                    case SearchMode.Strict:
                        mode = "Words Search";
                        break;
                    case SearchMode.NonStrict:
                        mode = "??";
                        break;
                    case SearchMode.BaseForms:
                        mode = "Origin Forms";
                        break;
                }
                return mode;
            }
            switch (IxvaLia.Core.Settings.SearchMode)
            {
                case SearchMode.Strict:
                    mode = "Whole Word";
                    break;
                case SearchMode.NonStrict:
                    mode = "Part Of Word";
                    break;
                case SearchMode.BaseForms:
                    mode = "Origin Forms";
                    break;
            }
            return mode;
        }

        public static void TrackError(Exception ex)
        {
            Crashes.TrackError(ex);
        }

        /// <summary>
        /// Later values overwrite existing keys, and a null source leaves the target unchanged. The
        /// same target instance is returned so calls can be chained.
        /// </summary>
        private static Dictionary<TKey, TValue> AddValues<TKey, TValue>(
            this Dictionary<TKey, TValue> toDictionary,
            Dictionary<TKey, TValue> fromDictionary)
        {
            if (fromDictionary != null)
            {
                foreach (var item in fromDictionary)
                {
                    toDictionary[item.Key] = item.Value;
                }
            }
            return toDictionary;
        }            
    }
}
