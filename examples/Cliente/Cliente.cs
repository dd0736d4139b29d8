/*
 * Logs in to an application server through the KGnRperm bridge using the four command-line
 * arguments (server, port, user, password). It then calls each job once and prints one line per
 * call. Llama catches only COMException, so a failing job is printed and the next one runs, while
 * any other exception ends the program.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using KGnRpermBD;

namespace Cliente
{
    /// <summary>
    /// Plays the COM client that loads KGnRpermBD.KGnRperm: logs in, calls each job once and
    /// prints what comes back.
    /// Arguments: server, port, user, password.
    /// </summary>
    class Program
    {
        static KGnRperm bridge = new KGnRperm();

        /// <summary>
        /// Runs one call; a COMException is printed and the example goes on.
        /// </summary>
        static void Llama(string nombre, Func<object> llamada)
        {
            try
            {
                Console.WriteLine(nombre + ": " + Texto(llamada()));
            }
            catch (COMException e)
            {
                Console.WriteLine(nombre + ": COMException " + e.Message);
            }
        }

        /// <summary>
        /// Arrays are joined element by element, DBNull prints as Null, byte arrays are read as
        /// UTF-8, and newlines become " | ". So "10;Ana Perez\n20;Luis Gomez" prints as "10;Ana
        /// Perez | 20;Luis Gomez", and a null value prints as an empty string.
        /// </summary>
        static string Texto(object valor)
        {
            if (valor is object[])
                return "[" + string.Join(", ", (object[])valor) + "]";
            if (valor is DBNull)
                return "Null";
            if (valor is byte[])
                return Encoding.UTF8.GetString((byte[])valor).Replace("\n", " | ");
            return Convert.ToString(valor).Replace("\n", " | ");
        }

        static void Main(string[] args)
        {
            object datos;
            string error;
            int errores;
            int recs;
            object owner = null;
            object parametros = DBNull.Value;

            bridge.Set_Appserver(args[0], args[1]);
            int login = bridge.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + Texto(datos) + " " + error);
            // A result of 1 means the login was rejected, as the tests assert; any other value
            // goes on to the jobs.
            if (login == 1)
                return;

            Llama("AsignaEmpresa", () => { bridge.AsignaEmpresa(new object[] { "E01" }); return "ok"; });
            Llama("AS_ApplyUpdates", () => Texto(bridge.AS_ApplyUpdates("clientes", "10;Ana Perez\n20;Luis Gomez", -1, out errores, ref owner)) + ", errores " + errores);
            Llama("AS_GetProviderNames", () => bridge.AS_GetProviderNames());
            Llama("AS_GetRecords", () => Texto(bridge.AS_GetRecords("clientes", -1, out recs, 0, null, ref parametros, ref owner)) + ", registros " + recs);
            Llama("AS_RowRequest", () => bridge.AS_RowRequest("clientes", "20", 0, ref owner));
            Llama("AS_DataRequest", () => bridge.AS_DataRequest("clientes", new object[] { "Ana" }));
            Llama("AS_Execute y AS_GetParams", () =>
            {
                object orden = "activos=1";
                bridge.AS_Execute("clientes", "filtrar", ref orden, ref owner);
                return bridge.AS_GetParams("clientes", ref owner);
            });
            Llama("Generic", () => bridge.Generic(new object[] { "consulta", 1 }, out datos) + " " + Texto(datos));
            Llama("BuscarFechaServidor", () => bridge.BuscarFechaServidor());
            Llama("BuscarPathProgramaArreglo", () => { bridge.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "-e E01", "A", args[2], out datos); return datos; });
            Llama("GenerarRMT", () => bridge.GenerarRMT(new object[] { "E01", "2026-12" }));
            Llama("EjecutarSQL", () => bridge.EjecutarSQL(new object[] { "select * from clientes" }, out datos, out error) + " " + Texto(datos) + " " + error);
            Llama("ActualizarSalidas", () => { bridge.ActualizarSalidas("NOM001"); return "ok"; });
            // Closes the channel last, since the tests expect any call after Dispose to throw
            // COMException.
            bridge.Dispose();
        }
    }
}
