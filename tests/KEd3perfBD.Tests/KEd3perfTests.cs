/*
 * Runs each call of KEd3perf against a real AppServer process and checks both its results and how
 * its failures surface. xUnit builds a new instance of the class per test, so the field
 * initializer starts a fresh ServidorPrueba and Dispose kills it when the test ends. Conectar
 * points a new object at that process and logs in as ana, which the server requires before any
 * other call on the session. Paquete and Texto convert between text and the UTF-8 byte packets
 * that the provider calls exchange. Faults thrown by the server reach the tests as COMException
 * carrying the server's message.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace KEd3perfBD.Tests
{
    /// <summary>
    /// Un test por trabajo de KEd3perf, llamado como lo hace el cliente COM, contra el servidor de
    /// stubs/AppServer. Cada test tiene su propio proceso de servidor: bajo Mono, una conexion que
    /// llega mientras otra sesion se cierra puede quedar sin respuesta.
    /// </summary>
    public class KEd3perfTests : IDisposable
    {
        /// <summary>
        /// Part of the error expected when a call that does not reconnect, such as
        /// BuscarFechaServidor, is made after the server process was restarted.
        /// </summary>
        const string Inactividad = "El tiempo de inactividad ha sido superado";
        readonly ServidorPrueba servidor = new ServidorPrueba();

        public void Dispose()
        {
            servidor.Dispose();
        }

        /// <summary>
        /// A login code other than 0 fails the test here; the caller owns the returned object and
        /// disposes it with using.
        /// </summary>
        static KEd3perf Conectar(ServidorPrueba s)
        {
            KEd3perf kd = new KEd3perf();
            kd.Set_Appserver("localhost", s.Puerto);
            object datos;
            string error;
            // The server keeps the user per session and faults every later call on that session
            // until this login succeeds.
            Assert.Equal(0, kd.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            return kd;
        }

        static byte[] Paquete(string texto) { return Encoding.UTF8.GetBytes(texto); }

        static string Texto(object paquete) { return Encoding.UTF8.GetString((byte[])paquete); }

        [Fact]
        public void SetAppserverOtraVezReemplazaElCanalConSesionNueva()
        {
            using (KEd3perf kd = Conectar(servidor))
            {
                kd.ActualizarSalidas("P01");
                // A second Set_Appserver opens a new session on the same server, and that session
                // has no login, so the next call faults with the server's no-login text instead of
                // reusing the logged-in channel.
                kd.Set_Appserver("localhost", servidor.Puerto);
                COMException ex = Assert.Throws<COMException>(() => kd.BuscarFechaServidor());
                Assert.Contains("no ha hecho login", ex.Message);
            }
        }

        [Fact]
        public void ProgramLoginDevuelveEmpresaRechazoEntradaInvalidaYTextoDelTransporte()
        {
            using (KEd3perf kd = new KEd3perf())
            {
                kd.Set_Appserver("localhost", servidor.Puerto);
                object datos;
                string error;
                // An empty password is refused with code 1 and the server's message in error, not
                // with an exception.
                Assert.Equal(1, kd.ProgramLogin(new object[] { "ana", "" }, out datos, out error));
                Assert.Equal("Usuario o clave vacios", error);
                Assert.Equal(0, kd.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
                Assert.Equal(new object[] { "ana", "BD_ANA" }, (object[])datos);
                // A plain string where an object[] is expected gives a COMException instead of a
                // return code.
                Assert.Throws<COMException>(() => kd.ProgramLogin("ana", out datos, out error));

                // With the server process killed, the call still returns 0, but datos becomes the
                // number 0 and error holds the transport's text, so a 0 alone does not prove a
                // login.
                servidor.Detener();
                Assert.Equal(0, kd.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
                Assert.Equal(0, datos);
                Assert.False(string.IsNullOrEmpty(error));
            }
        }

        [Fact]
        public void ProveedoresLeenLoEscrito()
        {
            using (KEd3perf kd = Conectar(servidor))
            {
                object dueno = null, parametros = DBNull.Value;
                int errores, leidos;
                // The server returns null from AS_ApplyUpdates, and that reaches the caller as
                // DBNull.Value.
                Assert.Equal(DBNull.Value, kd.AS_ApplyUpdates("LECTURA", Paquete("1;Ana\n2;Luis\n3;Ada"), -1, out errores, ref dueno));
                Assert.Equal(0, errores);

                // A null command text matches every record, as the empty filter does further on,
                // so all three come back in write order, joined by newlines.
                Assert.Equal("1;Ana\n2;Luis\n3;Ada", Texto(kd.AS_GetRecords("LECTURA", -1, out leidos, 0, null, ref parametros, ref dueno)));
                Assert.Equal(3, leidos);
                // Params goes in as DBNull and, like the 7 below, comes back as an empty string.
                Assert.Equal("", parametros);
                parametros = 7;
                // The filter Lu keeps only records containing Lu, then Count 1 keeps the first of
                // those, which gives 2;Luis.
                Assert.Equal("2;Luis", Texto(kd.AS_GetRecords("LECTURA", 1, out leidos, 0, "Lu", ref parametros, ref dueno)));
                Assert.Equal("", parametros);

                Assert.Contains("LECTURA", Texto(kd.AS_GetProviderNames()).Split('\n'));
                // The server answers GetParams with the provider's record count, which here is 3.
                Assert.Equal(3, kd.AS_GetParams("LECTURA", ref dueno));
                // RowRequest matches by prefix, so 1; keeps only 1;Ana.
                Assert.Equal("1;Ana", Texto(kd.AS_RowRequest("LECTURA", Paquete("1;"), 0, ref dueno)));
                Assert.Equal("a|b", kd.AS_DataRequest("LECTURA", new object[] { "a", "b" }));
                // DBNull as data reaches the server as something that joins into an empty string.
                Assert.Equal("", kd.AS_DataRequest("LECTURA", DBNull.Value));
            }
        }

        [Fact]
        public void AsExecuteBorraYSuFallaLlegaComoCOMException()
        {
            using (KEd3perf kd = Conectar(servidor))
            {
                object dueno = null, parametros = "";
                int errores, leidos;
                kd.AS_ApplyUpdates("BORRADO", Paquete("1;Ana\n2;Luis"), -1, out errores, ref dueno);
                // Removes every record containing Ana, which leaves only 2;Luis.
                kd.AS_Execute("BORRADO", "Ana", ref parametros, ref dueno);
                Assert.Equal("2;Luis", Texto(kd.AS_GetRecords("BORRADO", -1, out leidos, 0, "", ref parametros, ref dueno)));
                // The server's fault text comes through unchanged as the COMException's Message.
                COMException ex = Assert.Throws<COMException>(() => kd.AS_Execute("BORRADO", "", ref parametros, ref dueno));
                Assert.Equal("AS_Execute: comando vacio", ex.Message);
            }
        }

        [Fact]
        public void GenericDevuelveCodigoYDatosYEnviaDBNullComoVacio()
        {
            using (KEd3perf kd = Conectar(servidor))
            {
                object salida;
                Assert.Equal(0, kd.Generic(new object[] { "x", 2 }, out salida));
                // The server puts the session's user ahead of the data that was sent.
                Assert.Equal(new object[] { "ana", "x", 2 }, (object[])salida);
                // DBNull is sent as a single empty string, so the reply is the user followed by an
                // empty string.
                Assert.Equal(0, kd.Generic(DBNull.Value, out salida));
                Assert.Equal(new object[] { "ana", "" }, (object[])salida);
            }
        }

        [Fact]
        public void EjecutarSQLDevuelveFilasOError()
        {
            using (KEd3perf kd = Conectar(servidor))
            {
                object filas;
                string error;
                // The company is stored in the server session, and EjecutarSQL echoes back the
                // user, the company and the statement.
                kd.AsignaEmpresa(new object[] { "EMP01" });
                Assert.Equal(0, kd.EjecutarSQL(new object[] { "SELECT 1" }, out filas, out error));
                Assert.Equal(new object[] { "ana", "EMP01", "SELECT 1" }, (object[])filas);
                // An empty statement gives code 1 and the message in error, not an exception.
                Assert.Equal(1, kd.EjecutarSQL(new object[] { "" }, out filas, out error));
                Assert.Equal("EjecutarSQL: sentencia vacia", error);
            }
        }

        [Fact]
        public void LlamadasDeSesionYPrograma()
        {
            using (KEd3perf kd = Conectar(servidor))
            {
                // Client and server run on the same machine, so the server's time must fall within
                // one minute of the local clock.
                Assert.True(Math.Abs((kd.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
                kd.ActualizarSalidas("P01");
                object rutas;
                // Each program name becomes params/name.exe, so /prog and P01 give /prog/P01.exe.
                kd.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "/prog", "A", "ana", out rutas);
                Assert.Equal(new object[] { "/prog/P01.exe", "/prog/P02.exe" }, (object[])rutas);
                // GenerarRMT answers with the number of items it was sent.
                Assert.Equal(3, kd.GenerarRMT(new object[] { 1, 2, 3 }));
            }
        }

        [Fact]
        public void FallaDelServidorLlegaComoCOMExceptionConSuTexto()
        {
            using (KEd3perf kd = new KEd3perf())
            {
                // No login is done here, so the server faults the very first call.
                kd.Set_Appserver("localhost", servidor.Puerto);
                COMException ex = Assert.Throws<COMException>(() => kd.GenerarRMT(new object[] { 1 }));
                Assert.Equal("GenerarRMT: la sesion no ha hecho login", ex.Message);
            }
        }

        [Fact]
        public void ReconectaYRepiteElLoginSoloEnLasLlamadasQueReintentan()
        {
            using (KEd3perf kd = Conectar(servidor))
            {
                object filas, dueno = null, parametros = DBNull.Value;
                string error;
                int leidos;
                // The restart gives a new process with no session and an empty store, yet
                // EjecutarSQL returns 0 with ana first, so the call reconnected and repeated the
                // login as ana.
                servidor.Reiniciar();
                Assert.Equal(0, kd.EjecutarSQL(new object[] { "SELECT 1" }, out filas, out error));
                Assert.Equal("ana", ((object[])filas)[0]);

                servidor.Reiniciar();
                // GetRecords also reconnects, and the provider is empty because the new process
                // starts with no records, which gives an empty packet and 0 records read.
                Assert.Equal("", Texto(kd.AS_GetRecords("RECONEXION", -1, out leidos, 0, null, ref parametros, ref dueno)));
                Assert.Equal(0, leidos);

                servidor.Reiniciar();
                // BuscarFechaServidor does not retry, so the restart surfaces as a COMException
                // carrying the inactivity text.
                Assert.Contains(Inactividad, Assert.Throws<COMException>(() => kd.BuscarFechaServidor()).Message);
            }
        }

        [Fact]
        public void DisposeCierraElCanalYSinSetAppserverNoHaceNada()
        {
            // Disposing an object that never had Set_Appserver called must not throw.
            new KEd3perf().Dispose();
            KEd3perf kd = Conectar(servidor);
            kd.Dispose();
            // After Dispose, calls fail with a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => kd.GenerarRMT(new object[] { 1 })).Message);
        }
    }
}
