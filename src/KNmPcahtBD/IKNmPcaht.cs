/*
 * COM-visible contract, with a fixed GUID, that COM clients bind to. Arguments are plain object,
 * so variants pass straight through. Set_Appserver chooses the server and must run before the
 * other calls.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPcahtBD
{
    [Guid("B9A3DE81-EA39-473C-A3F9-4A0DE504E323"), ComVisible(true)]    

    public interface IKNmPcaht
    {

        void Set_Appserver(string server, string serviceName);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out object pDataOUT, out string pStError);

    }

}
