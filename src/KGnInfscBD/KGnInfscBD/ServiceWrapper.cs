/*
 * Wraps a WCF client channel of contract T, created once in the constructor over net.tcp with
 * security turned off.
 */
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        private T channel;

        public ServiceWrapper(string servidor, string puerto)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/KGnInfscWCF"));
            channel = factory.CreateChannel();
        }

        public T Channel
        {
            get { return channel; }
        }
    }
}
