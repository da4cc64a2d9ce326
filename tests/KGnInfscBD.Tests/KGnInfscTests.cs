using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KGnInfscBD.Tests
{
    public class KGnInfscTests : IClassFixture<ServidorPrueba>
    {
        private readonly ServidorPrueba servidorPrueba;

        public KGnInfscTests(ServidorPrueba servidorPrueba)
        {
            this.servidorPrueba = servidorPrueba;
        }

        [Fact]
        public void ProgramLogin_devuelve_el_usuario()
        {
            using (KGnInfsc servidor = new KGnInfsc())
            {
                object datos;
                string error;
                servidor.Set_Appserver("127.0.0.1", servidorPrueba.Puerto);
                Assert.Equal(0, servidor.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
                // The server echoes the first login item back as the only element of pDataOUT.
                Assert.Equal(new object[] { "ana" }, (object[])datos);
            }
        }

        [Fact]
        public void ProgramLogin_rechaza_usuario_vacio_y_devuelve_el_error_de_conexion()
        {
            object datos;
            string error;
            using (KGnInfsc servidor = new KGnInfsc())
            {
                servidor.Set_Appserver("127.0.0.1", servidorPrueba.Puerto);
                // An empty first item makes the server return 1 and put its message in pStError.
                Assert.Equal(1, servidor.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
                Assert.Equal("Usuario no válido", error);
            }
            using (KGnInfsc servidor = new KGnInfsc())
            {
                // PuertoLibre gives a port on which nothing listens. The test expects no
                // exception, but a result of 0, 0 in datos and a non-empty error text.
                servidor.Set_Appserver("127.0.0.1", ServidorPrueba.PuertoLibre());
                Assert.Equal(0, servidor.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
                Assert.Equal(0, datos);
                Assert.NotEmpty(error);
            }
        }

        [Fact]
        public void AS_ApplyUpdates_y_AS_GetRecords_devuelven_las_filas()
        {
            using (KGnInfsc servidor = servidorPrueba.Conectar())
            {
                int cuenta;
                object ownerData = "";
                object parametros = DBNull.Value;
                // The server returns null from AS_ApplyUpdates, and the test expects the client to
                // hand that back as DBNull.Value.
                Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("Registros", "uno", 0, out cuenta, ref ownerData));
                servidor.AS_ApplyUpdates("Registros", "dos", 0, out cuenta, ref ownerData);
                Assert.Equal(0, cuenta);
                // A Count of 0 makes the server return every row of the provider joined by
                // newlines: here, the two deltas in the order they were applied.
                Assert.Equal("uno\ndos", servidor.AS_GetRecords("Registros", 0, out cuenta, 0, null, ref parametros, ref ownerData));
                Assert.Equal(2, cuenta);
                // Params are expected to come back as the empty string, both here where DBNull was
                // sent and below where an array is sent.
                Assert.Equal("", parametros);
                parametros = new object[] { "p" };
                // A Count of 1 keeps only the first row, through Take.
                Assert.Equal("uno", servidor.AS_GetRecords("Registros", 1, out cuenta, 0, "", ref parametros, ref ownerData));
                Assert.Equal(1, cuenta);
                Assert.Equal("", parametros);
            }
        }

        [Fact]
        public void AS_GetProviderNames_AS_GetParams_y_AS_RowRequest_leen_el_proveedor()
        {
            using (KGnInfsc servidor = servidorPrueba.Conectar())
            {
                int cuenta;
                object ownerData = "";
                servidor.AS_ApplyUpdates("Filas", "primera", 0, out cuenta, ref ownerData);
                servidor.AS_ApplyUpdates("Filas", "segunda", 0, out cuenta, ref ownerData);
                // Contains is used rather than equality because other tests sharing the server add
                // their own providers.
                Assert.Contains("Filas", ((string)servidor.AS_GetProviderNames()).Split(','));
                // The server's AS_GetParams answers with the provider's row count.
                Assert.Equal(2, servidor.AS_GetParams("Filas", ref ownerData));
                // Row indexes start at zero, so 1 picks the second delta.
                Assert.Equal("segunda", servidor.AS_RowRequest("Filas", 1, 0, ref ownerData));
                // The server's FaultException for an unknown provider is expected to surface as a
                // COMException carrying the fault text.
                COMException error = Assert.Throws<COMException>(() => servidor.AS_RowRequest("Ninguno", 0, 0, ref ownerData));
                Assert.Equal("Proveedor no encontrado: Ninguno", error.Message);
            }
        }

        [Fact]
        public void AS_DataRequest_envia_los_datos_y_DBNull_como_un_item_vacio()
        {
            using (KGnInfsc servidor = servidorPrueba.Conectar())
            {
                int cuenta;
                object ownerData = "";
                // AS_DataRequest faults for an unknown provider, so a row is applied first to
                // create it.
                servidor.AS_ApplyUpdates("Datos", "fila", 0, out cuenta, ref ownerData);
                Assert.Equal("a,b", servidor.AS_DataRequest("Datos", new object[] { "a", "b" }));
                // A DBNull is expected to go out as one empty item, which the server's comma join
                // turns into the empty string.
                Assert.Equal("", servidor.AS_DataRequest("Datos", DBNull.Value));
            }
        }

        [Fact]
        public void AS_Execute_devuelve_los_parametros_cambiados()
        {
            using (KGnInfsc servidor = servidorPrueba.Conectar())
            {
                object parametros = "";
                object ownerData = "";
                servidor.AS_Execute("Ejecutar", "INSERT", ref parametros, ref ownerData);
                // The server adds the command text as a row and returns the new count in Params.
                // No other test uses Ejecutar, so the count is 1.
                Assert.Equal(1, parametros);
            }
        }

        [Fact]
        public void Generic_devuelve_los_datos_y_envia_DBNull_como_un_item_vacio()
        {
            using (KGnInfsc servidor = servidorPrueba.Conectar())
            {
                object datos;
                Assert.Equal(2, servidor.Generic(new object[] { "a", "b" }, out datos));
                // The server returns the items in reverse order, along with their count.
                Assert.Equal(new object[] { "b", "a" }, (object[])datos);
                // A DBNull is expected to reach the server as a one-item array holding an empty
                // string.
                Assert.Equal(1, servidor.Generic(DBNull.Value, out datos));
                Assert.Equal(new object[] { "" }, (object[])datos);
            }
        }

        [Fact]
        public void BuscarFechaServidor_devuelve_la_fecha_del_servidor()
        {
            using (KGnInfsc servidor = servidorPrueba.Conectar())
            {
                // Server and tests run on the same machine, so the server's local time must fall
                // within a minute of the test's.
                Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidas_convierte_la_falla_del_servidor_en_COMException()
        {
            using (KGnInfsc servidor = servidorPrueba.Conectar())
            {
                // A valid code returns normally, which shows that the fault below comes only from
                // the empty code.
                servidor.ActualizarSalidas("NOM001");
                COMException error = Assert.Throws<COMException>(() => servidor.ActualizarSalidas(""));
                Assert.Equal("Programa no válido", error.Message);
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo_devuelve_un_path_por_programa()
        {
            using (KGnInfsc servidor = servidorPrueba.Conectar())
            {
                object datos;
                servidor.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "-p", "U", "ana", out datos);
                // The server appends ".exe " and the parameters to each program code.
                Assert.Equal(new object[] { "NOM001.exe -p", "NOM002.exe -p" }, (object[])datos);
            }
        }

        [Fact]
        public void GenerarRMT_devuelve_el_resultado_del_servidor()
        {
            using (KGnInfsc servidor = servidorPrueba.Conectar())
            {
                // The server answers with the number of items sent, two here.
                Assert.Equal(2, servidor.GenerarRMT(new object[] { "RMT", 2026 }));
            }
        }

        [Fact]
        public void AsignaEmpresa_y_EjecutarSQL_usan_la_empresa_asignada()
        {
            using (KGnInfsc servidor = servidorPrueba.Conectar())
            {
                object datos;
                string error;
                servidor.AsignaEmpresa(new object[] { "EMP01" });
                Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
                // The data holds the company set by AsignaEmpresa on the same session, followed by
                // the statement.
                Assert.Equal(new object[] { "EMP01", "SELECT 1" }, (object[])datos);
                Assert.Equal(1, servidor.EjecutarSQL(new object[] { "" }, out datos, out error));
                Assert.Equal("Sentencia vacía", error);
            }
        }

        [Fact]
        public void Reconecta_y_vuelve_a_iniciar_sesion_tras_caer_la_conexion()
        {
            // This test uses a server of its own, so killing it leaves the shared fixture running.
            // Both clients log in before it goes down, and the using block kills the restarted
            // process at the end.
            using (ServidorPrueba caido = new ServidorPrueba())
            using (KGnInfsc primero = caido.Conectar())
            using (KGnInfsc segundo = caido.Conectar())
            {
                object datos;
                string error;
                int cuenta;
                object ownerData = "";
                object parametros = "";
                // Dispose kills the process and Iniciar starts a new one on the same port, so
                // every session and row from before is gone.
                caido.Dispose();
                caido.Iniciar();
                // The new process faults every call made before a login, so success here expects
                // the client to reconnect and log in again. The company is empty because the new
                // session never had one assigned.
                Assert.Equal(0, primero.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
                Assert.Equal(new object[] { "", "SELECT 1" }, (object[])datos);
                primero.AS_ApplyUpdates("Reconexion", "fila", 0, out cuenta, ref ownerData);
                // The second client is expected to reconnect as well. It reads the row the first
                // one wrote, because the new process keeps rows in one static dictionary shared by
                // all sessions.
                Assert.Equal("fila", segundo.AS_GetRecords("Reconexion", 0, out cuenta, 0, "", ref parametros, ref ownerData));
            }
        }

        [Fact]
        public void Dispose_cierra_el_canal()
        {
            // There is no using block here, because Dispose is called by hand before the call that
            // must fail.
            KGnInfsc servidor = servidorPrueba.Conectar();
            object datos;
            servidor.Dispose();
            Assert.Throws<COMException>(() => servidor.Generic(new object[] { "a" }, out datos));
        }
    }
}
