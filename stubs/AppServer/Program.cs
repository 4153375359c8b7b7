// Stand-in for the application server behind IKWfNtdocWCF, a host program that is not rebuilt here.
// It keeps per-session login, company and last program, answers from what each call brings, and
// runs no SQL: the server's database is not rebuilt.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using Kactus.WorkflowBridge.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            ServiceHost host = Iniciar(int.Parse(args[0]), int.Parse(args[1]), args.Skip(2).ToArray());
            Console.WriteLine("Escuchando en el puerto " + args[0] + "; Enter para terminar");
            Console.ReadLine();
            host.Close();
        }

        /// <summary>
        /// Hosts the contract at net.tcp://localhost:puerto/IKWfNtdocWCF, a service instance per session.
        /// </summary>
        public static ServiceHost Iniciar(int puerto, int segundosInactividad, string[] proveedores)
        {
            ServiceHost host = new ServiceHost(typeof(Servicio));
            host.AddServiceEndpoint(typeof(IKWfNtdocWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + puerto + "/IKWfNtdocWCF");
            host.Description.Behaviors.Add(new Configuracion { Inactividad = TimeSpan.FromSeconds(segundosInactividad), Proveedores = proveedores });
            // One session at a time: Mono's net.tcp listener loses a connection accepted while another is closing.
            host.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentSessions = 1 });
            host.Open();
            return host;
        }
    }

    /// <summary>
    /// The host's settings, and the error handler that turns an expired session into the
    /// WS-Addressing fault DestinationUnreachable.
    /// </summary>
    public class Configuracion : IServiceBehavior, IErrorHandler
    {
        public TimeSpan Inactividad;
        public string[] Proveedores;

        public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
        {
            foreach (ChannelDispatcher dispatcher in host.ChannelDispatchers)
                dispatcher.ErrorHandlers.Add(this);
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            if (error is EndpointNotFoundException)
                fault = Message.CreateMessage(version, FaultCode.CreateSenderFaultCode("DestinationUnreachable", "http://www.w3.org/2005/08/addressing"),
                    error.Message, "http://www.w3.org/2005/08/addressing/fault");
        }

        public bool HandleError(Exception error) { return false; }
        public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters) { }
        public void Validate(ServiceDescription description, ServiceHostBase host) { }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servicio : IKWfNtdocWCF
    {
        private string usuario;
        private string empresa;
        private string ultimoPrograma;
        private DateTime ultimaLlamada = DateTime.Now;

        /// <summary>
        /// Prints the call, then checks the session's idle time, its login and the provider named.
        /// </summary>
        private Configuracion Recibir(string llamada, string proveedor = null)
        {
            Configuracion conf = OperationContext.Current.Host.Description.Behaviors.Find<Configuracion>();
            Console.WriteLine(OperationContext.Current.SessionId + " " + llamada + " " + proveedor);

            if (usuario != null && DateTime.Now - ultimaLlamada > conf.Inactividad)
            {
                usuario = null;
                throw new EndpointNotFoundException("La sesión expiró por inactividad");
            }
            ultimaLlamada = DateTime.Now;
            if (usuario == null)
                throw new FaultException("Se requiere iniciar sesión (ProgramLogin)");
            if (proveedor != null && !conf.Proveedores.Contains(proveedor))
                throw new FaultException("Proveedor desconocido: " + proveedor);
            return conf;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine(OperationContext.Current.SessionId + " ProgramLogin " + pDataIN[0]);
            pDataOUT = null;
            pStError = string.IsNullOrEmpty(pDataIN[0] as string) ? "Falta el usuario"
                : string.IsNullOrEmpty(pDataIN[1] as string) ? "Falta la contraseña" : "";
            if (pStError != "")
                return 1;

            usuario = (string)pDataIN[0];
            ultimaLlamada = DateTime.Now;
            pDataOUT = new object[] { usuario, OperationContext.Current.SessionId };
            return 0;
        }

        public object AS_GetProviderNames()
        {
            return string.Join(";", Recibir("AS_GetProviderNames").Proveedores);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Recibir("AS_GetRecords", ProviderName);
            RecsOut = Params.Length;
            return Encoding.UTF8.GetBytes(CommandText + "|" + string.Join("|", Params));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Recibir("AS_DataRequest", ProviderName);
            return string.Join(",", Data.Select(d => "'" + d + "'"));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Recibir("AS_GetParams", ProviderName);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Recibir("AS_RowRequest", ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Recibir("AS_Execute", ProviderName);
            Params = CommandText;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Recibir("AS_ApplyUpdates", ProviderName);
            ErrorCount = 0;
            OwnerData = ((byte[])Delta).Length;
            return null;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Recibir("Generic");
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Recibir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Recibir("AsignaEmpresa");
            empresa = Convert.ToString(pDataIN[0]);
            Console.WriteLine("  empresa " + empresa);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Recibir("ActualizarSalidas");
            ultimoPrograma = pStCodProg;
            Console.WriteLine("  último programa " + ultimoPrograma);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibir("BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma.Select(p => (object)(empresa + "\\" + pStTipUsua + "\\" + p)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibir("GenerarRMT");
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("EjecutarSQL");
            pDataOUT = pDataIN;
            pStError = pDataIN.Any(s => string.IsNullOrWhiteSpace(s as string)) ? "Sentencia SQL vacía" : "";
            return pStError == "" ? 0 : 1;
        }
    }
}
