using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// This builds a session channel to the application server at net.tcp://host:port/ followed
    /// by the contract's name.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string host, string port)
        {
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name)).CreateChannel();
        }

        public T Channel { get; }
    }
}
