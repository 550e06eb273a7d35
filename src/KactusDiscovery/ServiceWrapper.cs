using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Creates a channel of contract T to the service named serviceName on server (host:port),
    /// over net.tcp without security: net.tcp://{server}/{serviceName}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string server, string serviceName)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + server + "/" + serviceName));
            Channel = factory.CreateChannel();
        }
    }
}
