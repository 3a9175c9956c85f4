/*
 * COM-visible contract with a fixed interface GUID, through which COM clients reach the service
 * operations. Arrays travel as Object, and the implementing class casts them to object[] before
 * forwarding.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmDemanBD
{

    [ComVisible(true)]
    [Guid("CE2458D7-2009-4013-86DA-53DD5282DFA7")]
    public interface IKNmDeman
    {
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// The implementing class treats a result of 1 as success when it logs in again on its own.
        /// </summary>
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
        int DiviPol(Object pDataIn, out Object pDataOut, out string pStError);
    }
}
