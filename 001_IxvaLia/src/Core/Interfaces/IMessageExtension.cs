/*
 * Platform message display contract: a message can be shown with no page, on a given page, or on a
 * page for a MessageService duration, with an explicit Dispose.
 */
using IxvaLia.Core.Pages;
using IxvaLia.Core.Services;

namespace IxvaLia.Core.Interfaces
{
    public interface IMessageExtension
    {
        void ShowMessage(string message);
        
        void ShowMessage(BasePage context, string message);
        
        void ShowMessage(BasePage context, string message, MessageService.MessageDuration duration);
        
        void Dispose();
    }
}
