namespace PrideZa.Core
{
    /// <summary>
    /// Discards every message, for places that need a provider but want no output.
    /// </summary>
    public class NullLogger : ILogProvider
    {
        public void Log(string message)
        {
            //do nothing.  by design
        }

        public void Log(string message, bool isError)
        {
            //do nothing.  by design
        }

        public void Log(string message, StatusMessage.StatusMessageType messageType)
        {
            //do nothing.  by design
        }

        public void Log(StatusMessage message)
        {
            //do nothing.  by design
        }
    }
}
