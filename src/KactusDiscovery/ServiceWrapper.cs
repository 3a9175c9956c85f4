using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// This builds a session channel to the application server at net.tcp://valueA:valueB/ followed
    /// by the contract's name, valueA being the host and valueB the port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name)).CreateChannel();
        }

        public T Channel { get; }
    }
}
