/*
 * Collects only error messages in a public list, so callers can check afterwards which errors were
 * reported; messages without an error flag or the Error type are dropped.
 */
using System.Collections.Generic;

namespace PrideZa.Core
{
    public class ListLogger : ILogProvider
    {
        public List<string> MessageLog { get; set; }

        public ListLogger()
        {
            MessageLog = new List<string>();
        }

        public void Log(string message)
        {
            //do nothing.  by design
        }

        public void Log(string message, bool isError)
        {
            if (isError)
                MessageLog.Add(message);
        }

        public void Log(string message, StatusMessage.StatusMessageType messageType)
        {
            // Only the Error type is recorded; every other type is ignored.
            if (messageType == StatusMessage.StatusMessageType.Error)
                MessageLog.Add(message);
        }

        public void Log(StatusMessage message)
        {
            if (message.MessageType == StatusMessage.StatusMessageType.Error)
                MessageLog.Add(message.Message);
        }
    }
}
