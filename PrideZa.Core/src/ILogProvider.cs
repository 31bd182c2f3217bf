/*
 * Contract for log sinks that accept plain text, text with an error flag, text with a message
 * type, or a StatusMessage.
 */
namespace PrideZa.Core
{
    public interface ILogProvider
    {
        void Log(string message);
        void Log(string message, bool isError);
        void Log(string message, StatusMessage.StatusMessageType messageType);
        void Log(StatusMessage message);
    }
}
