/*
 * Declares the COM-visible contract, under a fixed interface GUID, that KWfNproc implements:
 * setting the server address, logging in, and passing object arrays or strings to the generic,
 * SQL, server-date, program-path and company operations on the server.
 */
using System;
using System.Runtime.InteropServices;


namespace KWfNprocBD
{
    
    [ComVisible(true), GuidAttribute("3E34B054-CDB2-414E-95F8-F7FC94FE7867")]
    public interface  IWorkflowProcess 
    {
         void         Set_Appserver(String host, String port);
         int          ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
         int          Generic(  object pDataIN, out object pDataOUT);
         DateTime     BuscarFechaServidor();
         void         ActualizarSalidas(string pStCodProg);
         void         BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
         int          GenerarRMT(object pDataIN);
         void         AsignaEmpresa(object pDataIN);
         int          EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        
    }
}
