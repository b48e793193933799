using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Crea el canal WCF con sesion hacia net.tcp://servidor:puerto/{nombre del contrato}, sin
    /// archivo de configuracion: el proceso del cliente COM no tiene uno.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string server, string port)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + server + ":" + port + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }

        /// <summary>
        /// Canal WCF real (implementa IClientChannel), abierto con su propia sesion.
        /// </summary>
        public T Channel { get; private set; }
    }
}
