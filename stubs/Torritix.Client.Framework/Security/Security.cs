/*
 * Stand-in for the maker's agent framework (Torritix.Client.Framework.Security and .Security.Client):
 * the client-authentication markers and the client side of the agent's WCF capabilities.
 *
 * Not done here: the maker's framework lets only clients signed by the maker call a contract marked
 * [AuthenticationRequired] (Authenticode signer of the calling program). These builds are unsigned
 * and Mono has no Authenticode, so there is nothing to check: every caller is accepted. The
 * exception types exist for the callers that catch them; ClientAgentFactory throws
 * AppAuthenticationTimoutException when it cannot set up the connection.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace Torritix.Client.Framework.Security
{
    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class AuthenticationRequiredAttribute : Attribute
    {
    }

    public class AppAuthenticationException : Exception
    {
        public AppAuthenticationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

namespace Torritix.Client.Framework.Security.Client
{
    public class AppAuthenticationTimoutException : AppAuthenticationException
    {
        public AppAuthenticationTimoutException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Connects to an agent capability at its net.pipe address (carried as PipeLoopback describes).
    /// CreateChannel opens the channel, so an agent that does not answer surfaces there, as the callers expect.
    /// </summary>
    public class ClientAgentFactory<T>
    {
        private readonly Func<ChannelFactory<T>> newFactory;
        private ChannelFactory<T> factory;
        private readonly string endpointUri;

        public ClientAgentFactory(string endpointUri)
            : this(endpointUri, null, null)
        {
        }

        /// <param name="callback">The callback object of a duplex contract, or null.</param>
        /// <param name="binding">A binding for the address as written, or null for the agent's transport.</param>
        public ClientAgentFactory(string endpointUri, InstanceContext callback, Binding binding)
        {
            this.endpointUri = endpointUri;
            try
            {
                var address = new EndpointAddress(binding == null ? PipeLoopback.ToLoopback(endpointUri) : new Uri(endpointUri));
                binding = binding ?? PipeLoopback.CreateBinding();
                newFactory = () =>
                {
                    ChannelFactory<T> factory = callback == null
                        ? new ChannelFactory<T>(binding, address)
                        : new DuplexChannelFactory<T>(callback, binding, address);
                    PipeLoopback.PrepareContract(factory.Endpoint.Contract);
                    return factory;
                };
                factory = newFactory();
            }
            catch (Exception ex)
            {
                throw new AppAuthenticationTimoutException($"Cannot connect to {endpointUri}: {ex.Message}", ex);
            }
        }

        /// <remarks>
        /// Mono's net.tcp listener now and then loses a connection it has accepted (its accept queue is shared by threads
        /// without a lock), and that client waits for the answer to its preamble with no time limit. So an open is given
        /// 5 seconds and then tried again on a new connection (Mono's abort of the first closes its factory too), up to
        /// the minute that an open has by default.
        /// </remarks>
        public T CreateChannel()
        {
            for (int attempt = 1; ; attempt++)
            {
                T channel = default(T);
                try
                {
                    channel = factory.CreateChannel(); // Mono connects a duplex channel here
                    if (Task.Run(() => ((ICommunicationObject)channel).Open()).Wait(TimeSpan.FromSeconds(5)))
                        return channel;
                }
                catch (Exception ex)
                {
                    Exception cause = (ex as AggregateException)?.InnerException ?? ex;
                    throw new AppAuthenticationTimoutException($"Cannot connect to {endpointUri}: {cause.Message}", cause);
                }
                ((ICommunicationObject)channel).Abort();
                if (attempt == 12)
                    throw new AppAuthenticationTimoutException($"Cannot connect to {endpointUri}: no answer", new TimeoutException());
                factory = newFactory();
            }
        }
    }
}
