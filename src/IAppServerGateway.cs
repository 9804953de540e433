/*
 * COM-visible contract, fixed by its Guid, for pointing the gateway at a server, logging in and
 * calling program operations; arrays cross COM as plain object values, and the implementing class
 * casts them to object[].
 */
using System;
using System.Runtime.InteropServices;
using KNmCvConBD.ServiceReference;

namespace KNmCvConBD
{
    [Guid("90F04715-74A5-446D-92D3-B7F12F554617")]
    [ComVisible(true)]

    public interface IAppServerGateway
    {
        /// <summary>
        /// Must be called before any other member, because the implementation builds its service
        /// channel here.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);

	    //// Programa
	    int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        // Datos genericos    
	    int Generic(object pDataIN, out object pDataOUT);
        //BuscarFechaServidor
	    DateTime BuscarFechaServidor();
        //Acualizar_Salidas
	    void ActualizarSalidas(string pStCodProg);
        //BuscarPathProgramaArreglo
	    void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        //GenerarRMT
	    int GenerarRMT(object pDataIN);
        //AsignaEmpresa
	    void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
