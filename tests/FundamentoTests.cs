/*
 * Runs the basic data classes against the database. TContadores rows are keyed by company, period
 * start and name, and TContabilidad hands out rising counter numbers. TTipoCambio looks up
 * exchange rates from rows inserted directly with Db.Valor, and TBitacoraGeneral stores its dates.
 * A fresh number from Db.NuevaEmpresa serves as company, currency or counter-name suffix, so each
 * test's rows stay apart.
 */
using WELVAVEX.Contabilidad;
using Xunit;

namespace WELVAVEX.Contabilidad.Tests
{
    /// <summary>Counters, exchange rates and the audit log.</summary>
    public class FundamentoTests
    {
        [Fact]
        public void Contadores_se_guardan_leen_listan_modifican_y_eliminan()
        {
            int empresa = Db.NuevaEmpresa();
            var inicio = new DateTime(2024, 1, 1);
            var cont = new TContadores(Db.Conexion());
            cont.Cols = new TRegContadores { Empresa = empresa, InicioPeriodo = inicio, Nombre = "FACTURAS", value = 7, Fecha_Actualizacion = DateTime.Today };
            Assert.True(cont.Guardar(), cont.MsgError);
            // The key is company, period start and name. A second save with the same key is
            // refused.
            Assert.False(cont.Guardar());                       // the same key again is refused
            Assert.NotEqual("", cont.MsgError);

            cont.Cols.value = 8;
            Assert.True(cont.Modificar(), cont.MsgError);
            cont.Cols = new TRegContadores { Empresa = empresa, InicioPeriodo = inicio, Nombre = "FACTURAS" };
            Assert.True(cont.ListKey(), cont.MsgError);
            Assert.Equal(8, cont.Cols.value);

            // A FechaDesde equal to the period start finds the row, while a later one finds
            // nothing.
            Assert.True(cont.Listar(new ParamFilter { Empresa = empresa, FechaDesde = inicio, Nombre = "FACTURAS" }), cont.MsgError);
            Assert.Single(cont.ColsList);
            Assert.True(cont.Listar(new ParamFilter { Empresa = empresa }), cont.MsgError);
            Assert.Single(cont.ColsList);                       // a second listing replaces the first
            Assert.False(new TContadores(Db.Conexion()).Listar(new ParamFilter { Empresa = empresa, FechaDesde = new DateTime(2025, 1, 1) }));

            Assert.True(cont.Eliminar(), cont.MsgError);
            Assert.False(cont.ListKey());
            Assert.True(cont.Next_Identity() > 0, cont.MsgError);
            Assert.True(cont.Next_Identity() > 0, cont.MsgError);   // a second call on the same instance
        }

        [Fact]
        public void El_contador_general_empieza_y_avanza()
        {
            var conta = new TContabilidad(Db.Conexion());
            conta.Cols.Nombre = "PRUEBA" + Db.NuevaEmpresa();
            // A new counter name starts at 1 and rises by one on each call.
            Assert.Equal(1, conta.ObtenerSiguienteContador());
            Assert.Equal(2, conta.ObtenerSiguienteContador());
        }

        [Fact]
        public void El_contador_de_empresa_se_crea_con_AgregarContador_y_avanza()
        {
            var conta = new TContabilidad(Db.Conexion());
            conta.Cols = new TRegContabilidad { Empresa = Db.NuevaEmpresa(), Nombre = "ASIENTOS", Inicio = new DateTime(2024, 1, 1) };
            // The company counter starts at 1 and rises by one on each call. Afterwards
            // AgregarContador fails because the row already exists.
            Assert.Equal(1, conta.ObtenerSiguienteContadorAsiento().Numero);
            Assert.Equal(2, conta.ObtenerSiguienteContadorAsiento().Numero);
            Assert.Equal(3, conta.ObtenerSiguienteContadorAsiento().Numero);
            Assert.False(conta.AgregarContador());              // the counter row is there already
        }

        [Fact]
        public void El_tipo_de_cambio_de_una_fecha_o_el_ultimo()
        {
            int moneda = Db.NuevaEmpresa();
            // The same currency in another company, on the same day and later.
            Db.Valor("insert into tipo_cambios (empresa, id, moneda, fecha, tipo_cambio, compra, venta) values " +
                     "($1, 41, $1, '2024-03-04 10:00', 500.5, 495.75, 510.25), ($1, 42, $1, '2024-03-05 14:00', 501, 496, 511), " +
                     "(-$1, 41, $1, '2024-03-04 09:00', 600, 590, 610), (-$1, 42, $1, '2024-03-06 09:00', 601, 591, 611)", moneda);
            var tc = new TTipoCambio(Db.Conexion());
            // On 2024-03-04 the company's row with rate 500.5 is returned. The neighbouring
            // company's rate of 600 on the same day is ignored.
            Assert.True(tc.Listar(new ParamFilter { Empresa = moneda, Moneda = moneda, Fecha = new DateTime(2024, 3, 4) }), tc.MsgError);
            Assert.Equal(500.5, Assert.Single(tc.ColsList).TipoCambio);
            Assert.Equal((495.75, 510.25), (tc.ColsList[0].Compra, tc.ColsList[0].Venta));

            // A date with no rate gives the latest earlier row, 2024-03-05 14:00. The other
            // company's later row of 2024-03-06 is not taken.
            Assert.True(tc.Listar(new ParamFilter { Empresa = moneda, Moneda = moneda, Fecha = new DateTime(2024, 6, 1) }), tc.MsgError);
            Assert.Equal(new DateTime(2024, 3, 5, 14, 0, 0), Assert.Single(tc.ColsList).Fecha);

            Assert.False(tc.Listar(new ParamFilter { Empresa = moneda, Moneda = moneda + 100000, Fecha = new DateTime(2024, 6, 1) }));
            Assert.Equal("No hay datos por mostrar", tc.MsgError);

            tc.Cols.Empresa = moneda;
            // The next ID is one above the company's highest: 42 + 1 = 43.
            Assert.Equal(43, tc.Next_Identity());
        }

        [Fact]
        public void La_bitacora_toma_la_hora_del_servidor()
        {
            int empresa = Db.NuevaEmpresa();
            var bit = new TBitacoraGeneral(Db.Conexion());
            bit.Cols = new TRegBitacoraGeneral { empresa = empresa, modulo = "CG", tipo_mov = "I", tipo_doc = "AS", Documento = "15", Usuario = "ana", Comentario = "alta", Fecha = new DateTime(2024, 3, 5, 14, 30, 0), Fecha_servidor = new DateTime(2000, 1, 1), Maquina = "pc1", UsuarioNt = "dom\\ana" };
            Assert.True(bit.Guardar(), bit.MsgError);
            // Fecha is stored without its 14:30 time, and the Fecha_servidor passed in is replaced
            // by the server's clock.
            Assert.Equal(new DateTime(2024, 3, 5), Convert.ToDateTime(Db.Valor("select fecha from bitacora_general where empresa = $1", empresa)));
            var servidor = Convert.ToDateTime(Db.Valor("select fecha_servidor from bitacora_general where empresa = $1", empresa));
            Assert.True(servidor > DateTime.Now.AddHours(-1) && servidor.Year > 2000);
        }
    }
}
