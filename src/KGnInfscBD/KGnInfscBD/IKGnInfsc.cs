/*
 * Declares, under a fixed COM GUID, the custom operations a COM client can call on the class
 * besides the data-provider calls. They cover choosing the server, logging in, a generic call, the
 * server date, program paths, company assignment and SQL execution.
 */
using System;
using System.Runtime.InteropServices;

namespace KGnInfscBD
{
    [Guid("C4A68FEA-66FC-4EB7-8F65-6F114DB37FB4")]
    [ComVisible(true)]
    public interface IKGnInfsc
    {
        void Set_Appserver(string servidor, string puerto);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);        
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
