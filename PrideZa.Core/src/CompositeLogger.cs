/*
 * Forwards each log call to every provider in an internal list, so one logger can feed several
 * sinks at once. Providers can be passed to the constructor or added later. They can be removed by
 * instance or by exact runtime type, and queried by type. The list is neither copied nor locked,
 * so adding or removing a provider from inside a provider's Log call during the loop makes the
 * enumerator throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrideZa.Core
{
    public class CompositeLogger : ILogProvider
    {
        private List<ILogProvider> loggers;
        
        public CompositeLogger()
        {
            loggers = new List<ILogProvider>();
        }

        public CompositeLogger(params ILogProvider[] loggers) : this()
        {
            this.loggers.AddRange(loggers);
        }

        public void AddProvider(ILogProvider provider)
        {
            loggers.Add(provider);
        }

        public void RemoveProvider(ILogProvider provider)
        {
            loggers.Remove(provider);
        }

        public void RemoveAllProviders(Type providerType)
        {
            // Matches the exact runtime type only, so instances of subclasses of providerType stay
            // in the list.
            loggers.RemoveAll(p => p.GetType() == providerType);
        }

        public IEnumerable<TResult> GetProviders<TResult>()
        {
            return loggers.OfType<TResult>();
        }

        public void Log(string message)
        {
            foreach (var provider in loggers)
                provider.Log(message);
        }

        public void Log(string message, bool isError)
        {
            foreach (var provider in loggers)
                provider.Log(message, isError);
        }

        /// <summary>
        /// Wraps the text and type in a StatusMessage and forwards it, so each provider receives
        /// its StatusMessage overload rather than its own string-and-type overload.
        /// </summary>
        public void Log(string message, StatusMessage.StatusMessageType messageType)
        {
            Log(new StatusMessage(message, messageType));
        }

        public void Log(StatusMessage message)
        {
			foreach (var provider in loggers)
				provider.Log(message);
        }
    }
}
