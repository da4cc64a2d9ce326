using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace KGnInfscBD.Tests
{
    // Starts the stand-in server of stubs/KGnInfscWCF under mono on a free loopback port.
    public class ServidorPrueba : IDisposable
    {
        private Process proceso;

        public string Puerto { get; private set; }

        public ServidorPrueba()
        {
            Puerto = PuertoLibre();
            Iniciar();
        }

        public static string PuertoLibre()
        {
            // Port 0 makes the system pick an unused loopback port, which is read back and then
            // released so the server can bind it.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            string puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            return puerto;
        }

        public void Iniciar()
        {
            string raiz = AppContext.BaseDirectory;
            // Walks up from the test output folder to the one holding KGnInfscBD.slnx, from which
            // the server's path is built.
            while (!File.Exists(Path.Combine(raiz, "KGnInfscBD.slnx")))
            {
                raiz = Path.GetDirectoryName(raiz.TrimEnd(Path.DirectorySeparatorChar));
            }
            ProcessStartInfo inicio = new ProcessStartInfo("mono", Path.Combine(raiz, "stubs/KGnInfscWCF/bin/Debug/net48/KGnInfscWCF.exe") + " " + Puerto);
            inicio.RedirectStandardOutput = true;
            proceso = Process.Start(inicio);
            // The server prints its line only after host.Open, so reading one line waits until it
            // accepts connections. Null means the process ended first.
            if (proceso.StandardOutput.ReadLine() == null)
            {
                throw new InvalidOperationException("El servidor no inició");
            }
        }

        public void Dispose()
        {
            proceso.Kill();
            proceso.WaitForExit();
        }

        public KGnInfsc Conectar()
        {
            KGnInfsc servidor = new KGnInfsc();
            servidor.Set_Appserver("127.0.0.1", Puerto);
            object datos;
            string error;
            servidor.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error);
            return servidor;
        }
    }
}
