/*
 * COM-visible interface with a fixed Guid, implemented by KBpMarak. It lists the operations that
 * COM clients call beyond IAppServer: pointing the class at a server and port, logging in, generic
 * and SQL calls, and reading the server's date.
 */
using System;
using System.Runtime.InteropServices;

namespace KBpMarakBD
{
    [Guid("A1DDDF28-616D-481F-873F-B83AB4E80D0A")]
    [ComVisible(true)]
    public interface IKBpMarak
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
