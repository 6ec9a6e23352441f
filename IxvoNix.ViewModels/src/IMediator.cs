/*
 * Lets a sender report an event, identified by a string, to a mediator.
 */
using IxvoNix.Core;
using IxvoNix.ViewModels.Base;

namespace IxvoNix.ViewModels
{
    public interface IMediator
    {
        void Notify(object sender, string eventID);
    }
}
