using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Abre el canal de sesión al servidor de aplicaciones: valueA es el host y valueB el puerto TCP.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), "net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
            SerializadorArreglos.Aplicar(fabrica.Endpoint);
            Channel = fabrica.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
