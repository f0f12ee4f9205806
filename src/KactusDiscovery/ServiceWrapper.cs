using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of contract T to the app server's KWfNprocWCF service over net.tcp, at the
    /// given host and port. The contract requires a session, which net.tcp gives.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/KWfNprocWCF"));
            KnownTypesOperationBehavior.ApplyTo(factory.Endpoint);
            Channel = factory.CreateChannel();
        }
    }
}
