using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session channel to the application server: servidor is its host, puerto its TCP
    /// port, and the service is published under the contract's name.
    /// </summary>
    public class ServiceWrapper<T>
    {
        #region Propiedades

        public T Channel { get; private set; }

        #endregion

        #region Constructor - Destructor

        public ServiceWrapper(string servidor, string puerto)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name));

            Channel = factory.CreateChannel();
        }

        #endregion
    }
}
