/*
 * Platform actions for the About page: composing an email with a fallback error text, opening a
 * link and setting the app version.
 */
namespace IxvaLia.Core.Interfaces.PageExtensions
{
    public interface IAboutPageExtension
    {
        void SendEmail(object sender, string[] addresses, string subject, string noMailAppError);
        
        void OpenFBLink(string link);

        void SetAppVersion();
    }
}
