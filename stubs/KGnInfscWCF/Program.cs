// Stand-in for the Kactus application server: the WCF service IKGnInfscWCF that KGnInfsc calls,
// hosted under Mono on net.tcp, with each answer made from its input and the providers' rows kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using KGnInfscBD.ServiceReference;

namespace KGnInfscWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class ServidorKGnInfsc : IKGnInfscWCF
    {
        private static readonly Dictionary<string, List<string>> proveedores = new Dictionary<string, List<string>>();

        private string usuario;
        private string empresa = "";

        private void ValidarSesion()
        {
            if (usuario == null)
            {
                throw new FaultException("Sesión no iniciada");
            }
        }

        private static string Primero(object[] pDataIN)
        {
            return pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
        }

        private static List<string> Filas(string ProviderName)
        {
            List<string> filas;
            if (!proveedores.TryGetValue(ProviderName, out filas))
            {
                throw new FaultException("Proveedor no encontrado: " + ProviderName);
            }
            return filas;
        }

        private int Agregar(string ProviderName, string fila)
        {
            ValidarSesion();
            lock (proveedores)
            {
                if (!proveedores.ContainsKey(ProviderName))
                {
                    proveedores[ProviderName] = new List<string>();
                }
                proveedores[ProviderName].Add(fila);
                return proveedores[ProviderName].Count;
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Agregar(ProviderName, Convert.ToString(Delta));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidarSesion();
            lock (proveedores)
            {
                List<string> filas = Filas(ProviderName);
                string[] registros = (Count > 0 ? filas.Take(Count) : filas).ToArray();
                RecsOut = registros.Length;
                return string.Join("\n", registros);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidarSesion();
            lock (proveedores)
            {
                Filas(ProviderName);
            }
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            ValidarSesion();
            lock (proveedores)
            {
                return string.Join(",", proveedores.Keys.OrderBy(nombre => nombre, StringComparer.Ordinal));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidarSesion();
            lock (proveedores)
            {
                return Filas(ProviderName).Count;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidarSesion();
            lock (proveedores)
            {
                List<string> filas = Filas(ProviderName);
                int fila = Convert.ToInt32(Row);
                if (fila < 0 || fila >= filas.Count)
                {
                    throw new FaultException("Fila no encontrada: " + fila);
                }
                return filas[fila];
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Agregar(ProviderName, CommandText);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuarioLogin = Primero(pDataIN);
            if (usuarioLogin == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario no válido";
                return 1;
            }
            usuario = usuarioLogin;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataOUT.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidarSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidarSesion();
            if (string.IsNullOrEmpty(pStCodProg))
            {
                throw new FaultException("Programa no válido");
            }
            Console.WriteLine("Salida " + usuario + " " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidarSesion();
            if (pDataIN == null || pDataIN.Length == 0)
            {
                throw new FaultException("Sin datos");
            }
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidarSesion();
            string empresaAsignada = Primero(pDataIN);
            if (empresaAsignada == "")
            {
                throw new FaultException("Empresa no válida");
            }
            empresa = empresaAsignada;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidarSesion();
            string sentencia = Primero(pDataIN);
            if (sentencia == "")
            {
                pDataOUT = new object[0];
                pStError = "Sentencia vacía";
                return 1;
            }
            pDataOUT = new object[] { empresa, sentencia };
            pStError = "";
            return 0;
        }
    }

    // Mono's own faults carry no RelatesTo header and the .NET client never matches them to its request:
    // this builds each fault from the exception's message, answering the request that caused it.
    public class ManejadorErrores : IErrorHandler, IServiceBehavior
    {
        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            fault = Message.CreateMessage(version, MessageFault.CreateFault(new FaultCode("Sender"), error.Message), "http://www.w3.org/2005/08/addressing/soap/fault");
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(this);
            }
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            string direccion = "net.tcp://127.0.0.1:" + args[0] + "/KGnInfscWCF";
            ServiceHost host = new ServiceHost(typeof(ServidorKGnInfsc));
            host.AddServiceEndpoint(typeof(IKGnInfscWCF), new NetTcpBinding(SecurityMode.None), direccion);
            host.Description.Behaviors.Add(new ManejadorErrores());
            host.Open();
            Console.WriteLine("Servidor KGnInfscWCF escuchando en " + direccion);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
