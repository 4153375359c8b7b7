/*
 * Declares the COM-visible contract, under a fixed interface GUID, that WorkflowClient implements:
 * a setter for the server address, a login call, a generic call, a server date lookup and several
 * operations that pass object values and return results through out parameters.
 */
using System;
using System.Runtime.InteropServices;

namespace Kactus.WorkflowBridge
{
    
    [Guid("0339E40A-800F-4792-B810-C355FFEC62A2")]
    [ComVisible(true)]
    public interface IKWfNtdoc
    {
        void Set_Appserver(string servidor, string puerto);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);



    }

}
