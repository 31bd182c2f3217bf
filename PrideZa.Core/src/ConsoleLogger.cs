/*
 * Writes each log message to standard output; neither the error flag nor the message type changes
 * what is printed.
 */
using System;

namespace PrideZa.Core
{
    public class ConsoleLogger : ILogProvider
    {
        public void Log(string message)
        {
            Console.WriteLine(message);
        }

        public void Log(string message, bool isError)
        {
            Console.WriteLine(message);
        }

        public void Log(string message, StatusMessage.StatusMessageType messageType)
        {
            Log(new StatusMessage(message, messageType));
        }

        public void Log(StatusMessage message)
        {
            // Adds a newline only when the message is not multipart and does not already end in
            // one, so multipart pieces continue on the same line.
            Console.Write(message.Message + (message.Multipart || message.Message.EndsWith("\n") ? "" : "\n"));
        }
    }
}
