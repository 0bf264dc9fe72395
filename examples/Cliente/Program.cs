// Hace la parte del cliente COM: Cliente.exe direccionBase rutaServicio usuario proveedor [valores...]
using System;
using System.Linq;
using System.Runtime.InteropServices;
using KBpInsigBD;

namespace Cliente
{
    static class Program
    {
        /// <summary>
        /// Renders a value for the console, recursing into object arrays: {"a", null, DBNull.Value}
        /// prints as "{ a, null, DBNull }".
        /// </summary>
        static string Texto(object valor)
        {
            if (valor is object[]) { return "{ " + string.Join(", ", ((object[])valor).Select(Texto)) + " }"; }
            return valor == null ? "null" : valor is DBNull ? "DBNull" : valor.ToString();
        }

        static void Main(string[] args)
        {
            // Arguments are the base address, the service path, the user, the provider and then
            // any values; with fewer than four, this line throws before the try is reached.
            string proveedor = args[3];
            // ToArray<object> makes the values an object[], the form the array-taking calls below
            // pass on.
            object[] valores = args.Skip(4).ToArray<object>();
            // Created outside the try so that the finally block can always dispose it, even after
            // a COM failure.
            KBpInsig kbp = new KBpInsig();
            try
            {
                kbp.Set_Appserver(args[0], args[1]);
                // The same owner object is passed by ref to every AS_ call; parametros starts as
                // DBNull.Value for AS_GetRecords and is later replaced by the values for
                // AS_Execute.
                object dataOut, owner = null, parametros = DBNull.Value;
                string error;
                int retorno = kbp.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + retorno + " " + Texto(dataOut) + " '" + error + "'");
                // A non-zero return means the login was refused, so the remaining calls are
                // skipped.
                if (retorno != 0) { return; }
                kbp.AsignaEmpresa(new object[] { proveedor });
                int errores, recsOut;
                // Applying updates first creates the provider, because the stub service faults on
                // AS_GetRecords for a provider it has never seen.
                Console.WriteLine("AS_ApplyUpdates: " + Texto(kbp.AS_ApplyUpdates(proveedor, valores, 0, out errores, ref owner)) + ", errores " + errores);
                Console.WriteLine("AS_GetProviderNames: " + Texto(kbp.AS_GetProviderNames()));
                // A count of -1 asks the stub service for every stored record.
                Console.WriteLine("AS_GetRecords: " + Texto(kbp.AS_GetRecords(proveedor, -1, out recsOut, 0, null, ref parametros, ref owner)) + ", registros " + recsOut);
                parametros = valores;
                kbp.AS_Execute(proveedor, "SELECT * FROM " + proveedor, ref parametros, ref owner);
                Console.WriteLine("AS_GetParams: " + Texto(kbp.AS_GetParams(proveedor, ref owner)));
                Console.WriteLine("AS_RowRequest: " + Texto(kbp.AS_RowRequest(proveedor, valores, 0, ref owner)));
                Console.WriteLine("AS_DataRequest: " + Texto(kbp.AS_DataRequest(proveedor, valores)));
                Console.WriteLine("Generic: " + kbp.Generic(valores, out dataOut) + " " + Texto(dataOut));
                Console.WriteLine("BuscarFechaServidor: " + kbp.BuscarFechaServidor());
                kbp.ActualizarSalidas(proveedor);
                Console.WriteLine("ActualizarSalidas: " + proveedor);
                kbp.BuscarPathProgramaArreglo(valores, proveedor, "U", args[2], out dataOut);
                Console.WriteLine("BuscarPathProgramaArreglo: " + Texto(dataOut));
                Console.WriteLine("GenerarRMT: " + kbp.GenerarRMT(valores));
                // The stub service reads only the first element, the SQL text, and rejects it when
                // it is empty.
                retorno = kbp.EjecutarSQL(new object[] { "SELECT * FROM " + proveedor, proveedor, "BD", "" }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + retorno + " " + Texto(dataOut) + " '" + error + "'");
            }
            catch (COMException e) { Console.WriteLine("COMException: " + e.Message); }
            finally { kbp.Dispose(); }
        }
    }
}
