// Ejemplo: hace la parte del cliente Delphi de Kactus, que crea KTlExfor por su ProgId.
// Uso: Cliente servidor servicio usuario clave [proveedor registro...]
using System;
using System.Runtime.InteropServices;
using KTlExforBD;

namespace Cliente
{
    public static class Cliente
    {
        public static int Main(string[] args)
        {
            var lc_Servidor = new KTlExfor();
            try
            {
                // The host and service name have to be set before any other call, because every
                // later call goes through this binding.
                lc_Servidor.Set_Appserver(args[0], args[1]);
                object lc_DataOut;
                string lc_Error;
                // Args 2 and 3 are the user and the key. Only a result of 1 counts as a rejected
                // login, and the program then exits with 1.
                int lc_Ret = lc_Servidor.ProgramLogin(new object[] { args[2], args[3] }, out lc_DataOut, out lc_Error);
                Console.WriteLine("ProgramLogin: " + lc_Ret + " " + lc_Error);
                if (lc_Ret == 1)
                    return 1;
                Console.WriteLine("BuscarFechaServidor: " + lc_Servidor.BuscarFechaServidor());
                // The provider at args[4] and each record after it are used only when more than
                // four arguments are given. Each record is sent as its own delta, and then Count
                // -1 reads them all back.
                if (args.Length > 4)
                {
                    object lc_OwnerData = null;
                    object lc_Params = DBNull.Value;
                    int lc_Errores, lc_RecsOut;
                    for (int i = 5; i < args.Length; i++)
                        lc_Servidor.AS_ApplyUpdates(args[4], args[i], 0, out lc_Errores, ref lc_OwnerData);
                    object lc_Registros = lc_Servidor.AS_GetRecords(args[4], -1, out lc_RecsOut, 0, "", ref lc_Params, ref lc_OwnerData);
                    Console.WriteLine("AS_GetRecords: " + lc_RecsOut);
                    Console.WriteLine(lc_Registros);
                }
                return 0;
            }
            catch (COMException ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                return 1;
            }
            finally
            {
                // This runs on success, on failure and on an early return, so the channel is
                // always disposed.
                lc_Servidor.Dispose();
            }
        }
    }
}
