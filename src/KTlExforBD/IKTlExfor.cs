/*
 * COM-visible interface with a fixed GUID that the KTlExfor class implements. It covers server
 * setup, program login, generic and SQL calls, the server date and output updates. The data
 * parameters are typed as object so that COM callers can pass variant arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace KTlExforBD
{
	[ComVisible(true),
    Guid("B6A1D185-AD05-4F9B-A03A-EC9814991122")]
	public interface IKTlExfor
	{
        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
			
		int Generic(object pDataIN, out object pDataOUT);

		DateTime BuscarFechaServidor();
		void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma,string pStParams,string pStTipUsua, string pStCodUsua, out object pDataOUT);
		int GenerarRMT(object pDataIN);
		void AsignaEmpresa(object pDataIN);
		int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
	}
}
