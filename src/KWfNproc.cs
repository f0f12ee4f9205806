/*
 * Exposes a WCF session channel to COM clients. The operation methods turn COM variants (DBNull or
 * plain object) into the object arrays the IKWfNprocWCF contract expects, forward the call on the
 * channel held in com, and turn failures into COMException. Set_Appserver must run first, since it
 * creates com. ProgramLogin stores its input so that InicializaServer can later rebuild the
 * channel and log in again on a fresh session. After a CommunicationException some methods
 * reconnect and repeat the call once, while the rest only report the error; Dispose closes or
 * aborts the channel.
 */
using System;
using System.ServiceModel;
using Midas;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KWfNprocBD
{
   /// <summary>
   /// AutoDual gives COM clients a class interface covering the public members for both early and
   /// late binding, and the ProgId lets scripting clients create the object by name.
   /// </summary>
   [ComVisible(true), GuidAttribute("703AE039-4D19-42B2-90E7-AD45574CAFD2"), ClassInterfaceAttribute(ClassInterfaceType.AutoDual), ProgIdAttribute("KWfNprocBD.KWfNproc")]
    public class KWfNproc : IWorkflowProcess , IAppServer, IDisposable 
    {
      /// <summary>
      /// Text added after the exception type name for timeouts and some communication errors, with
      /// no separator in the AS_ methods and two spaces in the others, e.g.
      /// "System.TimeoutException" followed by this text.
      /// </summary>
      private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
      /// <summary>
      /// Created by Set_Appserver and replaced on each reconnect. It is null until then, so an
      /// earlier call fails with a NullReferenceException that the last handler wraps as a
      /// COMException.
      /// </summary>
      private ServiceReference.IKWfNprocWCF com;

      /// <summary>
      /// Last login input given to ProgramLogin, replayed by InicializaServer after a reconnect.
      /// g_data_out and g_Txterror only receive that replay's outputs, and g_Txterror becomes the
      /// exception text when the replay returns 1.
      /// </summary>
      private object g_data_in;
      private object g_data_out;
      private string g_Txterror;
      /// <summary>
      /// Address kept from Set_Appserver so InicializaServer can rebuild the channel to the same
      /// server.
      /// </summary>
      private string g_host;
      private string g_port;

      public KWfNproc()
      {
      }

      #region IAppServer Members

      /// <summary>
      /// Reconnects in a fixed order: Set_Appserver aborts and replaces the channel, then
      /// ProgramLogin repeats the stored login on the new session, which the SessionMode.Required
      /// contract binds to that channel. A login result of 1 raises a COMException carrying the
      /// server's error text; any other result lets the caller go on.
      /// </summary>
      private void InicializaServer()
      {
          Set_Appserver(this.g_host, this.g_port);
          if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
              throw new System.Runtime.InteropServices.COMException(g_Txterror);
      }     

      //Aplica cambios de la base de datos
      public object AS_ApplyUpdates(String ProviderName, object Delta, int MaxErrors,
                                    out int ErrorCount, ref object OwnerData)
      {
          try
          {
              object dtObject = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
              // A null result becomes DBNull.Value, which COM interop passes as a null variant
              // rather than an empty one.
              if (dtObject == null)
                  return System.DBNull.Value;
              else
                  return dtObject;
          }
          catch (FaultException ex1)
          {
              // Server faults are reported with their own message only. This handler must stay
              // before the CommunicationException one, because FaultException derives from
              // CommunicationException and would otherwise trigger a reconnect.
              throw new System.Runtime.InteropServices.COMException(ex1.Message);
          }
          catch (System.ServiceModel.CommunicationException cex)
          {
              // Reconnects and sends the delta once more. An exception from this second call is
              // not caught by the sibling handlers, so it reaches the caller as the original WCF
              // exception type.
              InicializaServer();
              object dtObject = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
              if (dtObject == null)
                  return System.DBNull.Value;
              else
                  return dtObject;
          }
          catch (TimeoutException TimeOut)
          {
              // The server may have applied the delta already, so it is not sent again on the
              // new session.
              InicializaServer();
              throw new System.Runtime.InteropServices.COMException(TimeOut.GetType().FullName + this.Message);
          }
          catch (System.Exception ex)
          {
              // Any other failure keeps its type name in the text, e.g. an InvalidCastException
              // gives "System.InvalidCastException" followed directly by its message.
              throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
          }
      }

      /// <summary>
      /// Normalises the COM arguments before sending: a null CommandText becomes an empty string,
      /// and Params is always sent as an object array. Unlike the other AS_ methods, this one
      /// repeats the call on both communication errors and timeouts.
      /// </summary>
      public object AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options,
                          String CommandText, ref object Params, ref object OwnerData)
      {
          if (CommandText == null)
              CommandText = "";

          // Example: Params = DBNull becomes "", which is not an array, so objParams is { "" };
          // Params = 5 gives { 5 }; an object[] is sent as it is.
          if (Params is DBNull)
              Params = "";
          
          object[] objParams;
          if ((Params is object[]) && (!(Params is DBNull)))
              objParams = ((object[])Params);
          else
          {
              objParams = new object[1];
              objParams[0] = Params;
          }

          try
          {
              object dtObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
              // Params goes back to the COM caller as an empty string, not as the array the server
              // returned through ref objParams.
              Params = "";
              return dtObject;
          }
          catch (FaultException ex1)
          {
              throw new System.Runtime.InteropServices.COMException(ex1.Message);
          }
          catch (System.ServiceModel.CommunicationException cex)
          {
              InicializaServer();
              object dtObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
              Params = "";
              return dtObject;
          }
          catch (TimeoutException TimeOut)
          {
              // Timeouts are handled like communication errors here: reconnect, then send the same
              // request once more.
              InicializaServer();
              object dtObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
              Params = "";
              return dtObject;
          }
          catch (System.Exception ex)
          {
              throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
          }
      }

      public object AS_DataRequest(String ProviderName, object Data)
      {

          object[] objParams;
          // DBNull is sent as the one-element array { "" }; any other Data is cast straight to
          // object[].
          if (!(Data is DBNull))
              objParams = ((object[])Data);
          else
          {
              objParams = new object[1];
              objParams[0] = "";
          }
          
          try
          {
              return com.AS_DataRequest(ProviderName, objParams);
          }
          catch (FaultException ex1)
          {
              throw new System.Runtime.InteropServices.COMException(ex1.Message);
          }
          catch (System.ServiceModel.CommunicationException cex)
          {
              // Repeats the request once on a new session; a timeout, by contrast, is reported
              // without reconnecting.
              InicializaServer();
              return com.AS_DataRequest(ProviderName, objParams);
          }
          catch (TimeoutException te)
          {
              throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message);
          }
          catch (System.Exception ex)
          {
              throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
          }
      }

      public object AS_GetProviderNames()
      {
          
          try
          {
              // Provider names are fetched from the server on each call; nothing is cached here.
              return com.AS_GetProviderNames();
          }
          catch (FaultException ex1)
          {
              throw new System.Runtime.InteropServices.COMException(ex1.Message);
          }
          catch (System.ServiceModel.CommunicationException cex)
          {
              InicializaServer();
              return com.AS_GetProviderNames();
          }
          catch (TimeoutException te)
          {
              throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message);
          }
          catch (System.Exception ex)
          {
              throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
          }
      }

      public object AS_GetParams(String ProviderName, ref object OwnerData)
      {
          try
          {
              // OwnerData travels both ways: the server's value is written back into the caller's
              // ref argument.
              return com.AS_GetParams(ProviderName, ref OwnerData);
          }
          catch (FaultException ex1)
          {
              throw new System.Runtime.InteropServices.COMException(ex1.Message);
          }
          catch (System.ServiceModel.CommunicationException cex)
          {
              InicializaServer();
              return com.AS_GetParams(ProviderName, ref OwnerData);
          }
          catch (TimeoutException te)
          {
              throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message);
          }
          catch (System.Exception ex)
          {
              throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
          }

      }

      public object AS_RowRequest(String ProviderName, object Row, int RequestType, ref object OwnerData)
      {
          try
          {
              // Row and RequestType pass through unchanged, and the retry after a communication
              // error resends the same row.
              return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
          }
          catch (FaultException ex1)
          {
              throw new System.Runtime.InteropServices.COMException(ex1.Message);
          }
          catch (System.ServiceModel.CommunicationException cex)
          {
              InicializaServer();
              return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
          }
          catch (TimeoutException te)
          {
              throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message);
          }
          catch (System.Exception ex)
          {
              throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
          }

      }

      // Funcion que ejecuta un query cualquiera sobre DB
      public void AS_Execute(String ProviderName, String CommandText, ref object Params, ref object OwnerData)
      {
          try
          {
              com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
          }
          catch (FaultException ex1)
          {
              throw new System.Runtime.InteropServices.COMException(ex1.Message);
          }
          catch (System.ServiceModel.CommunicationException cex)
          {
              // Unlike most AS_ methods, a communication error here is not retried: the statement
              // is not resent, and only the WCF message is reported.
              throw new System.Runtime.InteropServices.COMException(cex.Message);
          }
          catch (TimeoutException te)
          {
              throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message);
          }
          catch (System.Exception ex)
          {
              throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
          }
      }


      /// <summary>
      /// Both values are kept so InicializaServer can rebuild the channel later. Calling this
      /// aborts the old channel and replaces it.
      /// </summary>
      public void Set_Appserver(String host, String port)
      {
          // Stored before the channel is built, so even if building it fails, InicializaServer
          // still points at the new address.
          g_host = host;  
          g_port = port;
          // Abort drops the old channel at once without the close handshake, ending the server
          // session bound to it; InicializaServer follows this with a fresh ProgramLogin.
          if (com != null)
              ((IClientChannel)com).Abort();
        
          com = new ServiceWrapper<ServiceReference.IKWfNprocWCF>(host, port).Channel;
      }

      private void OnChannelFaulted(object sender, EventArgs e)
      {
      }

      public void Dispose()
      {
          if (com != null)
          {
              // Close on a faulted channel throws CommunicationObjectFaultedException, so a
              // faulted channel is aborted instead. Nothing happens if Set_Appserver never ran.
              if (((IClientChannel)com).State == CommunicationState.Faulted)
                ((IClientChannel)com).Abort();
              else
                ((IClientChannel)com).Close();
          }
      }


      #endregion

      
      /// <summary>
      /// Método que realiza la conexion entre la BD y los programas del cliente
      /// </summary>
      /// <param name="p_data_in">Parametros dentro del método, arreglo ordenado y fijo</param>
      /// <param name="p_data_out">Arreglo que retorna información</param>
      /// <param name="p_txtError">Error , si es que ocurre alguno</param>
      /// <returns>1 para error, 0 correcto</returns>
      public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
      {
          
          try
          {
              // Stored before the cast and the call, so even a login that fails here becomes the
              // input that InicializaServer replays later.
              g_data_in = p_data_in;
              object[] datain = ((object[])p_data_in);

              object[] dataout;
              // The server's result code is returned unchanged; InicializaServer treats 1 as a
              // failed login.
              int res = com.ProgramLogin(datain, out dataout, out p_txtError);
              p_data_out = dataout;
              return res;
         
          }
          catch (FaultException ex1)
          {
              throw new System.Runtime.InteropServices.COMException(ex1.Message);
          }
          catch (System.ServiceModel.CommunicationException cex)
          {
              p_data_out = 0;
              p_txtError = cex.Message;
              return 0;
          }
          catch (TimeoutException te)
          {
              p_data_out = 0;
              p_txtError = te.Message;
              return 0;
          }
          catch (Exception ex)
          {
              // Other failures, such as p_data_in not being an object array, surface as a
              // COMException with the message only, without the type name the other methods add.
              throw new System.Runtime.InteropServices.COMException(ex.Message);
          }
      
      }


      #region Metodos Sobreescritos

      public int Generic(object pDataIN, out object pDataOUT)
      {
          object[] datain;
          // DBNull becomes { "" } as in AS_DataRequest; other input must be an object array. No
          // failure here reconnects: communication errors and timeouts both report the type name
          // followed by Message.
          if (!(pDataIN is DBNull))
            datain = ((object[])pDataIN);
          else
          {
              datain = new object[1];
              datain[0] = "";
          }


          try
          {
              object[] dataout;
              int res= com.Generic(datain, out dataout);
              pDataOUT = dataout;
              return res;
          }
          catch (FaultException ex1)
          {
              throw new System.Runtime.InteropServices.COMException(ex1.Message);
          }
          catch (System.ServiceModel.CommunicationException cex)
          {
              throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + this.Message);
          }
          catch (TimeoutException te)
          {
              throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message);
          }
          catch (Exception ex)
          {
              throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
          }
      }
      public DateTime BuscarFechaServidor()
      {
          try
          {
              // Returns the DateTime the server reports. Errors join the type name and the text
              // with two spaces, as in the methods below.
              return com.BuscarFechaServidor();
          }
          catch (FaultException ex1)
          {
              throw new System.Runtime.InteropServices.COMException(ex1.Message);
          }
          catch (System.ServiceModel.CommunicationException cex)
          {
              throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + this.Message);
          }
          catch (TimeoutException te)
          {
              throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + this.Message);
          }
          catch (Exception ex)
          {
              throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
          }
      }
      public void ActualizarSalidas(string pStCodProg)
      {

          try
          {
              // The program code goes over as a plain string, so no array conversion is needed.
              com.ActualizarSalidas(pStCodProg);
          }
          catch (FaultException ex1)
          {
              throw new System.Runtime.InteropServices.COMException(ex1.Message);
          }
          catch (System.ServiceModel.CommunicationException cex)
          {
              throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + this.Message);
          }
          catch (TimeoutException te)
          {
              throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + this.Message);
          }
          catch (Exception ex)
          {
              throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
          }
      }    
      public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
      {

          try
          {
              // The cast is inside the try, so input that is not an object array reaches the
              // caller as a COMException starting with "System.InvalidCastException".
              object[] datain = ((object[])pArrPrograma);
              object[] dataout;

              com.BuscarPathProgramaArreglo(datain, pStParams, pStTipUsua, pStCodUsua, out dataout);
              // The array the server returns through the out argument is handed to the COM caller
              // as a plain object.
              pDataOUT = dataout;
          }
          catch (FaultException ex1)
          {
              throw new System.Runtime.InteropServices.COMException(ex1.Message);
          }
          catch (System.ServiceModel.CommunicationException cex)
          {
              throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + this.Message);
          }
          catch (TimeoutException te)
          {
              throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + this.Message);
          }
          catch (Exception ex)
          {

              throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
          }
      }
      public int GenerarRMT(object pDataIN)
      {

          try
          {
              object[] datain = ((object[])pDataIN);

              // The server's integer result is returned unchanged, and no reconnect is tried on
              // failure.
              return com.GenerarRMT(datain);

          }
          catch (FaultException ex1)
          {
              throw new System.Runtime.InteropServices.COMException(ex1.Message);
          }
          catch (System.ServiceModel.CommunicationException cex)
          {
              throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + this.Message);
          }
          catch (TimeoutException te)
          {
              throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + this.Message);
          }
          catch (Exception ex)
          {

              throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
          }
      }
      public void AsignaEmpresa(object pDataIN)
      {

          try
          {
              object[] datain = ((object[])pDataIN);

              // Sends the array and expects nothing back; a communication error reports the
              // session-expired text rather than reconnecting.
              com.AsignaEmpresa(datain);
          }
          catch (FaultException ex1)
          {
              throw new System.Runtime.InteropServices.COMException(ex1.Message);
          }
          catch (System.ServiceModel.CommunicationException cex)
          {
              throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + this.Message);
          }
          catch (TimeoutException te)
          {
              throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + this.Message);
          }
          catch (Exception ex)
          {

              throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
          }
      }
      public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
      {

          try
          {
              // Outside the AS_ group, this is the only method that reconnects after a
              // communication error.
              object[] datain = ((object[])pDataIN);
              object[] dataout;

              int res = com.EjecutarSQL(datain, out dataout, out pStError);
              pDataOUT = dataout;
              return res;
          }
          catch (FaultException ex1)
          {
              throw new System.Runtime.InteropServices.COMException(ex1.Message);
          }
          catch (System.ServiceModel.CommunicationException cex)
          {
             // Reconecta y vuelve a ejecutar
              InicializaServer();
              // datain is declared again because a variable declared in the try block is not in
              // scope inside a catch block. The retry resends the same statement once on the new
              // session.
              object[] datain = ((object[])pDataIN);
              object[] dataout;
              int res = com.EjecutarSQL(datain, out dataout, out pStError);
              // pDataOUT and pStError come from this second call only, because the first call
              // failed before assigning them.
              pDataOUT = dataout;
              return res;
          }
          catch (TimeoutException te)
          {
              // Timeouts here reconnect as well, but the server may still be running the statement,
              // so it is not sent again: the session-expired message is reported.
              InicializaServer();
              throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + this.Message);
          }
          catch (Exception ex)
          {

              throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
          }
      }
      #endregion



      
    }
}
