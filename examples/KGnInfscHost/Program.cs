using System;
using KGnInfscBD;

namespace KGnInfscHost
{
    // Plays the Delphi client's part: connects, logs in and calls each member of KGnInfsc once.
    public static class Program
    {
        /// <summary>
        /// Expects four arguments: server, port, then the two login values. With fewer, args
        /// indexing throws IndexOutOfRangeException.
        /// </summary>
        public static void Main(string[] args)
        {
            using (KGnInfsc servidor = new KGnInfsc())
            {
                object datos;
                string error;
                object ownerData = "";
                object parametros = "";
                int cuenta;
                servidor.Set_Appserver(args[0], args[1]);
                Console.WriteLine("ProgramLogin: " + servidor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) + " " + error);
                Console.WriteLine("AS_ApplyUpdates: " + servidor.AS_ApplyUpdates("Empleados", "Ana", 0, out cuenta, ref ownerData) + " errores " + cuenta);
                Console.WriteLine("AS_GetRecords: " + servidor.AS_GetRecords("Empleados", 0, out cuenta, 0, "", ref parametros, ref ownerData) + " registros " + cuenta);
                Console.WriteLine("AS_DataRequest: " + servidor.AS_DataRequest("Empleados", new object[] { "a", "b" }));
                Console.WriteLine("AS_GetProviderNames: " + servidor.AS_GetProviderNames());
                Console.WriteLine("AS_GetParams: " + servidor.AS_GetParams("Empleados", ref ownerData));
                Console.WriteLine("AS_RowRequest: " + servidor.AS_RowRequest("Empleados", 0, 0, ref ownerData));
                servidor.AS_Execute("Empleados", "Luis", ref parametros, ref ownerData);
                Console.WriteLine("AS_Execute: " + parametros);
                Console.WriteLine("Generic: " + servidor.Generic(new object[] { 1, 2, 3 }, out datos) + " " + string.Join(",", (object[])datos));
                Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
                servidor.ActualizarSalidas("NOM001");
                Console.WriteLine("ActualizarSalidas: hecho");
                servidor.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "-p", "U", args[2], out datos);
                Console.WriteLine("BuscarPathProgramaArreglo: " + string.Join(",", (object[])datos));
                Console.WriteLine("GenerarRMT: " + servidor.GenerarRMT(new object[] { "RMT", 2026 }));
                servidor.AsignaEmpresa(new object[] { "EMP01" });
                Console.WriteLine("AsignaEmpresa: hecho");
                Console.WriteLine("EjecutarSQL: " + servidor.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error) + " " + string.Join(",", (object[])datos) + " " + error);
            }
        }
    }
}
