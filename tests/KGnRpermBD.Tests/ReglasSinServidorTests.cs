/*
 * Checks KGnRperm with no server set: Dispose does not throw, and a value that is not an array
 * fails differently depending on the job.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KGnRpermBD.Tests
{
    /// <summary>
    /// Rules of KGnRperm that hold before any server is set.
    /// </summary>
    public class ReglasSinServidorTests
    {
        [Fact]
        public void DisposeSinServidorNoHaceNada()
        {
            new KGnRperm().Dispose();
        }

        [Fact]
        public void ValorQueNoEsArregloSegunDondeEstaLaConversion()
        {
            KGnRperm bridge = new KGnRperm();
            Assert.Throws<InvalidCastException>(() => bridge.AS_DataRequest("clientes", "texto"));

            object salida;
            // Here the InvalidCastException comes wrapped in a COMException whose message starts
            // with its type name, while AS_DataRequest lets it through unwrapped.
            COMException e = Assert.Throws<COMException>(() => bridge.BuscarPathProgramaArreglo("texto", "", "", "", out salida));
            Assert.StartsWith("System.InvalidCastException", e.Message);
        }
    }
}
