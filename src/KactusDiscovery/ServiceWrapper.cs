using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of the contract T to the application server at the address pair given
    /// (host and port): net.tcp, which carries the session the contract requires, with no
    /// security, at net.tcp://host:port/ with the contract's name as the path.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            NetTcpBinding varBinding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress varAddress = new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(varBinding, varAddress).CreateChannel();
        }
    }
}
