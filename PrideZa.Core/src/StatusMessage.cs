/*
 * Handler type for events that pass a StatusMessage when a status changes.
 */
namespace PrideZa.Core
{
    public delegate void StatusChangedEventHandler(StatusMessage message);
}
