/*
 * Holds the fixed content the About screen shows: a club link, the feedback recipients, a years
 * label, a no-mail-client message, and a mail subject built from the running version's app name.
 * Creating the page records an analytics event.
 */
using IxvaLia.Core;
using IxvaLia.Core.Services;

namespace IxvaLia.Core.Pages
{
    public class AboutPage : BasePage
    {
        public readonly string SanClubLink = "https://www.facebook.com/example.club";
        public readonly string[] Addresants = new string[]
            { "feedback@mail.example", "support@mail.example" };

        /// <summary>
        /// Picks the app-name string that matches VersionManager.VersionType and appends "
        /// Feedback". A version type with no case here gives an empty subject.
        /// </summary>
        public string MailSubject
        {
            get
            {
                switch (VersionManager.VersionType)
                {
                    case SanVersionType.PRO:
                        return SanStrings.app_name_pro + " Feedback";
                    case SanVersionType.iOS:
                        return SanStrings.app_name_ios + " Feedback";
                    case SanVersionType.Standart:
                        return SanStrings.app_name + " Feedback";
                    default:
                        return "";
                }
            }
        }



        public readonly string Years = "2018-2024 Ukraine";

        public readonly string NoMailAppError = "There's no mail client on this device";

        /// <summary>
        /// The event fires once per instance, so each construction of the page counts as one view.
        /// </summary>
        public AboutPage()
        {
            EventAnalyst.TrackEvent(SanEvents.ShownAboutPage);
        }
    }
}
