using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        // valueA: host del servidor de aplicaciones (host o host:puerto); valueB: nombre del servicio.
        public ServiceWrapper(string valueA, string valueB)
        {
            var lc_Factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), "net.tcp://" + valueA + "/" + valueB);
            Channel = lc_Factory.CreateChannel();
        }
    }
}
