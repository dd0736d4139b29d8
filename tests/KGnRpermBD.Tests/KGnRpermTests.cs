using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using Xunit;

namespace KGnRpermBD.Tests
{
    /// <summary>
    /// Each job of KGnRperm, called as a COM client would, against the stand-in application server
    /// hosted in-process on a free loopback port.
    /// </summary>
    public class KGnRpermTests : IDisposable
    {
        readonly int port;
        ServiceHost host;
        readonly KGnRperm bridge = new KGnRperm();
        /// <summary>
        /// Expected at the end of a COMException message when a call fails because the server was
        /// restarted under the bridge.
        /// </summary>
        const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KGnRpermTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.Program.Abrir(port);
        }

        public void Dispose()
        {
            // Abort closes the host at once, without waiting for calls in progress to finish.
            host.Abort();
        }

        /// <summary>
        /// Returns the login's result: 0 on success, or 1 with the server's text on rejection, as
        /// the tests below assert.
        /// </summary>
        int Conecta(string usuario, string clave, out object datos, out string error)
        {
            bridge.Set_Appserver("localhost", port.ToString());
            return bridge.ProgramLogin(new object[] { usuario, clave }, out datos, out error);
        }

        void Conecta()
        {
            object datos;
            string error;
            Assert.Equal(0, Conecta("ana", "clave", out datos, out error));
        }

        /// <summary>
        /// Aborts the stand-in and opens it again on the same port, dropping every session.
        /// </summary>
        void Reinicia()
        {
            host.Abort();
            host = AppServer.Program.Abrir(port);
        }

        /// <summary>
        /// Adds records to a provider under a name of this test alone, since providers are shared
        /// by every session of the stand-in.
        /// </summary>
        string Carga(string registros)
        {
            string proveedor = "prov" + Guid.NewGuid().ToString("N");
            int errores;
            object owner = null;
            Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates(proveedor, registros, -1, out errores, ref owner));
            Assert.Equal(0, errores);
            return proveedor;
        }

        // Jobs

        [Fact]
        public void ConectaEIniciaSesion()
        {
            object datos;
            string error;
            Assert.Equal(0, Conecta("ana", "clave", out datos, out error));
            Assert.Equal(new object[] { "ana" }, (object[])datos);
            Assert.Equal("", error);
        }

        [Fact]
        public void AsignaEmpresaYGeneric()
        {
            Conecta();
            bridge.AsignaEmpresa(new object[] { "E01" });
            object salida;
            Assert.Equal(2, bridge.Generic(new object[] { "a", 7 }, out salida));
            Assert.Equal(new object[] { "ana", "E01", "a", 7 }, (object[])salida);
        }

        [Fact]
        public void ApplyUpdatesYGetRecords()
        {
            Conecta();
            string proveedor = Carga("r1\nr2\nr3");
            int recs;
            object parametros = "p";
            object owner = null;
            object paquete = bridge.AS_GetRecords(proveedor, 2, out recs, 0, "", ref parametros, ref owner);
            Assert.Equal("r1\nr2", Encoding.UTF8.GetString((byte[])paquete));
            Assert.Equal(2, recs);
        }

        [Fact]
        public void GetProviderNames()
        {
            Conecta();
            string proveedor = Carga("r1");
            Assert.Contains(proveedor, ((string)bridge.AS_GetProviderNames()).Split('\n'));
        }

        [Fact]
        public void RowRequest()
        {
            Conecta();
            string proveedor = Carga("10;ana\n20;luis");
            object owner = null;
            Assert.Equal("20;luis", bridge.AS_RowRequest(proveedor, "20", 0, ref owner));
            Assert.Null(bridge.AS_RowRequest(proveedor, "30", 0, ref owner));
        }

        [Fact]
        public void DataRequest()
        {
            Conecta();
            string proveedor = Carga("10;ana\n20;luis\n30;ana maria");
            // Matching is by substring, so "ana" picks "10;ana" and "30;ana maria" but not
            // "20;luis", in their stored order.
            Assert.Equal("10;ana\n30;ana maria", bridge.AS_DataRequest(proveedor, new object[] { "ana" }));
        }

        [Fact]
        public void ExecuteYGetParams()
        {
            Conecta();
            string proveedor = Carga("r1");
            object parametros = "fecha=2026";
            object owner = null;
            bridge.AS_Execute(proveedor, "actualizar", ref parametros, ref owner);
            Assert.Equal("fecha=2026", bridge.AS_GetParams(proveedor, ref owner));
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            Conecta();
            Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas()
        {
            Conecta();
            TextWriter consola = Console.Out;
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            try
            {
                bridge.ActualizarSalidas("NOM001");
            }
            finally
            {
                Console.SetOut(consola);
            }
            Assert.Contains("NOM001 de ana", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            Conecta();
            object rutas;
            bridge.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "-x", "A", "ana", out rutas);
            Assert.Equal(new object[] { "programas/NOM001.exe -x", "programas/NOM002.exe -x" }, (object[])rutas);
        }

        [Fact]
        public void GenerarRMT()
        {
            Conecta();
            Assert.Equal(3, bridge.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL()
        {
            Conecta();
            object datos;
            string error;
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            Assert.Equal(new object[] { "select 1" }, (object[])datos);
            Assert.Equal("", error);
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            Conecta();
            bridge.Dispose();
            // After Dispose the bridge is expected to throw COMException rather than connect
            // again.
            Assert.Throws<COMException>(() => bridge.GenerarRMT(new object[] { "a" }));
        }

        // Rules and error paths

        [Fact]
        public void LoginRechazadoDevuelveUnoConElTextoDelServidor()
        {
            object datos;
            string error;
            Assert.Equal(1, Conecta("ana", "", out datos, out error));
            Assert.Equal("Usuario o clave invalidos", error);
        }

        [Fact]
        public void FalloDelServidorLlegaComoCOMExceptionConSuMensaje()
        {
            Conecta();
            object owner = null;
            COMException e = Assert.Throws<COMException>(() => bridge.AS_GetParams("noexiste", ref owner));
            Assert.Equal("Proveedor desconocido: noexiste", e.Message);
        }

        [Fact]
        public void TrasReiniciarElServidorReintentaConNuevoLoginSoloDondeCorresponde()
        {
            Conecta();
            string proveedor = Carga("r1");
            int recs;
            int errores;
            object parametros = "";
            object owner = null;

            Reinicia();
            object paquete = bridge.AS_GetRecords(proveedor, -1, out recs, 0, "", ref parametros, ref owner);
            Assert.Equal("r1", Encoding.UTF8.GetString((byte[])paquete));

            // Under Mono the old channel reports the restart as a timeout, after which the server
            // may already have applied the call: the delta and the statement are not sent again,
            // and the rebuilt channel serves the next call.
            Reinicia();
            COMException e = Assert.Throws<COMException>(() => bridge.AS_ApplyUpdates(proveedor, "r2", -1, out errores, ref owner));
            Assert.EndsWith(Inactividad, e.Message);
            // The read after the failure returns r1 alone, so r2 was never stored.
            Assert.Equal("r1", Encoding.UTF8.GetString((byte[])bridge.AS_GetRecords(proveedor, -1, out recs, 0, "", ref parametros, ref owner)));

            Reinicia();
            object datos;
            string error;
            e = Assert.Throws<COMException>(() => bridge.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            Assert.EndsWith(Inactividad, e.Message);
            // The same statement succeeds once the failure has been reported.
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "select 1" }, out datos, out error));

            Reinicia();
            // AS_GetProviderNames also fails with the inactivity text after a restart, unlike
            // AS_GetRecords.
            e = Assert.Throws<COMException>(() => bridge.AS_GetProviderNames());
            Assert.EndsWith(Inactividad, e.Message);
        }

        [Fact]
        public void ValoresNulosDeComSeEnvianNormalizados()
        {
            Conecta();
            string proveedor = Carga("r1");
            int recs;
            object parametros = DBNull.Value;
            object owner = null;
            // A null CommandText and a DBNull params value are accepted, and afterwards parametros
            // reads back as an empty string.
            Assert.Equal("r1", Encoding.UTF8.GetString((byte[])bridge.AS_GetRecords(proveedor, -1, out recs, 0, null, ref parametros, ref owner)));
            Assert.Equal("", parametros);

            object salida;
            Assert.Equal(1, bridge.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "ana", null, "" }, (object[])salida);
        }
    }
}
