/*
 * Exercises the journal-entry classes against the database: TEncabezadoAsiento for headers,
 * TDetalleAsiento for lines and TContadores for counters, with TTipoAsientos and TCatalogo for the
 * rows they point to. Each test takes a new company from Db.NuevaEmpresa, builds an entry type and
 * two accounts with Preparar, then saves headers with Encabezado and lines with Linea. Persistence
 * calls report through a bool and MsgError, and MsgError is passed to Assert.True so a failure
 * shows the reason. Db.Valor is given raw SQL with $1 placeholders, to seed rows and to read
 * columns the classes don't return. Listing calls leave their rows in ColsList.
 */
using WELVAVEX.Contabilidad;
using Xunit;

namespace WELVAVEX.Contabilidad.Tests
{
    /// <summary>Journal entries: record with lines, duplicate, approve and lock.</summary>
    public class AsientosTests
    {
        /// <summary>
        /// The shared entry date for headers and lines; later asserts compare read-back dates
        /// against it.
        /// </summary>
        private static readonly DateTime Marzo5 = new DateTime(2024, 3, 5);

        /// <summary>An entry type (ID 1, "DIA") and two accounts of the company; returns the accounts' ids.</summary>
        private static (int Caja, int Ventas) Preparar(int pEmpresa)
        {
            // Entry type 1 is the default of Encabezado, and its Nombre "DIA" becomes the prefix
            // of every pNumero in these tests.
            var tipo = new TTipoAsientos(Db.Conexion());
            tipo.Cols = new TRegTipoAsientos { ID = 1, Empresa = pEmpresa, Nombre = "DIA", Mensual = true, Usuario_Modifica = "ana" };
            Assert.True(tipo.Guardar(), tipo.MsgError);
            var cat = new TCatalogo(Db.Conexion());
            // The same TCatalogo is reused; Cols is replaced for each account, so no values carry
            // over between the two.
            int[] ids = new int[2];
            string[] cuentas = { "1-01", "4-01" };
            for (int i = 0; i < 2; i++)
            {
                cat.Cols = new TRegCatalogo { Empresa = pEmpresa, Cuenta = cuentas[i], Nombre = i == 0 ? "Caja" : "Ventas", Padres = "", Nivel = 2, Estado = 1 };
                Assert.True(cat.Guardar(), cat.MsgError);
                // The test calls ListKeyCuenta before reading ID, so the saved row's ID is taken
                // from that call's result.
                Assert.True(cat.ListKeyCuenta(), cat.MsgError);
                ids[i] = cat.Cols.ID;
            }
            return (ids[0], ids[1]);
        }

        /// <summary>
        /// Saves a balanced header of 150.25 on each side, in state 1 and type 1 unless told
        /// otherwise, and returns the object so callers can read Cols.id or change Cols and save
        /// again.
        /// </summary>
        private static TEncabezadoAsiento Encabezado(int pEmpresa, int pNumero, DateTime pFecha, int pEstado = 1, int pTipo = 1)
        {
            var enc = new TEncabezadoAsiento(Db.Conexion());
            enc.Cols = new TRegEncabezadoAsiento
            {
                Tipo = pTipo, Descripcion = "Venta de contado", Fecha = pFecha, Estado = pEstado, Debitos = 150.25m, Creditos = 150.25m,
                empresa = pEmpresa, Numero = pNumero, DigitadoX = "ana", Usuario_Modifica = "ana"
            };
            Assert.True(enc.Guardar(), enc.MsgError);
            return enc;
        }

        /// <summary>
        /// Credito is left unset, because the listing derives it from Debe and Haber.
        /// </summary>
        private static void Linea(int pAsiento, int pLinea, int pCuenta, decimal pDebe, decimal pHaber)
        {
            var det = new TDetalleAsiento(Db.Conexion());
            det.Cols = new TRegDetalleAsiento { Asiento = pAsiento, Linea = pLinea, Cuenta = pCuenta, Debe = pDebe, Haber = pHaber, Referencia = "F-" + pLinea, Documento = "100", Fecha = Marzo5 };
            Assert.True(det.Guardar(), det.MsgError);
        }

        [Fact]
        public void Un_asiento_se_guarda_con_sus_lineas_se_lee_modifica_y_se_borran_sus_lineas()
        {
            int empresa = Db.NuevaEmpresa();
            var (caja, ventas) = Preparar(empresa);
            // Only the login "ana" plus the company number gets a usuarios row; it is resolved
            // into ModificadoNombre after Modificar.
            Db.Valor("insert into usuarios (login, nombre) values ($1, 'Ana Mora')", "ana" + empresa);

            // ObtenerNumero is called with only empresa and Tipo set on the fresh Cols; with no
            // type-1 header yet it gives 1.
            var enc = new TEncabezadoAsiento(Db.Conexion());
            enc.Cols.empresa = empresa;
            enc.Cols.Tipo = 1;
            Assert.Equal(1, enc.ObtenerNumero());
            // The header is saved with Numero 7 rather than the suggested 1, so the number stored
            // is whatever Cols holds.
            enc = Encabezado(empresa, 7, Marzo5);
            int id = enc.Cols.id;
            Assert.True(id > 0);
            // The query uses empresa = 0 whatever the test's company, so the counter is shared and
            // is only checked to be past this id.
            Assert.True(Convert.ToInt32(Db.Valor("select value from contadores where empresa = 0 and nombre = 'ASIENTOS'")) > id);   // drawn from the counter
            // The result is 2, not 8: the next number counts the company's type-1 headers plus one
            // and ignores the highest Numero, as the third test confirms with numbers 3 and 123.
            Assert.Equal(2, enc.ObtenerNumero());

            Linea(id, 1, caja, 150.25m, 0);
            Linea(id, 2, ventas, 0, 150.25m);
            var det = new TDetalleAsiento(Db.Conexion());
            Assert.True(det.AsientoDetalle_Listar(id), det.MsgError);
            Assert.Equal(2, det.ColsList.Count);
            var debe = det.ColsList.Single(l => l.Linea == 1);
            var haber = det.ColsList.Single(l => l.Linea == 2);
            // CuentaStr and NombreCuenta come from the chart row behind the int Cuenta, and a
            // debit line reads back with Credito false.
            Assert.Equal(("1-01", "Caja", 150.25m, 0m, false), (debe.CuentaStr, debe.NombreCuenta, debe.Debe, debe.Haber, debe.Credito));
            Assert.Equal(("4-01", "Ventas", 0m, 150.25m, true), (haber.CuentaStr, haber.NombreCuenta, haber.Debe, haber.Haber, haber.Credito));
            // Monto is the nonzero side, here Haber 150.25, and Referencia is "F-" plus the line
            // number that Linea gave.
            Assert.Equal((id, 150.25m, "F-2", "100"), (haber.Asiento, haber.Monto, haber.Referencia, haber.Documento));
            Assert.Equal(Marzo5, debe.Fecha);

            var leido = new TEncabezadoAsiento(Db.Conexion());
            Assert.True(leido.ObtenerAsiento(new ParamFilter { Empresa = empresa, Id = id }), leido.MsgError);
            // pNumero joins the type name and Numero padded to two digits: "DIA" and 7 give
            // "DIA-07".
            Assert.Equal(("DIA-07", Marzo5, 1, 150.25m, false), (leido.Cols.pNumero, leido.Cols.Fecha, leido.Cols.Estado, leido.Cols.Debitos, leido.Cols.Utilizado));
            Assert.Equal(("ana", "ana", ""), (leido.Cols.DigitadoXNombre, leido.Cols.DigitadoX, leido.Cols.AprobadoXNombre));   // no such user: the login; no login: ""

            // Modificar is checked on description, date, credit total and the Modificado login,
            // whose full name comes from the usuarios row inserted above.
            enc.Cols.Descripcion = "Venta corregida";
            enc.Cols.Fecha = new DateTime(2024, 3, 6);
            enc.Cols.Debitos = enc.Cols.Creditos = 200m;
            enc.Cols.Modificado = "ana" + empresa;
            Assert.True(enc.Modificar(), enc.MsgError);
            Assert.True(leido.ObtenerAsiento(new ParamFilter { Empresa = empresa, Id = id }), leido.MsgError);
            Assert.Equal(("Venta corregida", new DateTime(2024, 3, 6), 200m, "Ana Mora"), (leido.Cols.Descripcion, leido.Cols.Fecha, leido.Cols.Creditos, leido.Cols.ModificadoNombre));

            // ModificarFecha gets a new date, number and description. The listing below shows the
            // date and number changed and the description still "Venta corregida".
            enc.Cols.Fecha = new DateTime(2024, 3, 8);
            enc.Cols.Numero = 12;
            enc.Cols.Descripcion = "no se escribe";
            Assert.True(enc.ModificarFecha(), enc.MsgError);
            Assert.True(leido.Listar(new ParamFilter { Empresa = empresa, Fecha = new DateTime(2024, 3, 8) }), leido.MsgError);
            Assert.Equal(("DIA-12", "Venta corregida"), (Assert.Single(leido.ColsList).pNumero, leido.ColsList[0].Descripcion));

            // Listar_Cuenta finds headers through an account used in their lines, here the Ventas
            // id.
            Assert.True(leido.Listar_Cuenta(new ParamFilter { Empresa = empresa, CtaContable = ventas }), leido.MsgError);
            Assert.Equal(id, Assert.Single(leido.ColsList).id);

            // With just Cols.Asiento set, Eliminar removes both lines, so the next listing fails
            // with the empty-result message.
            det.Cols.Asiento = id;
            Assert.True(det.Eliminar(), det.MsgError);
            Assert.False(det.AsientoDetalle_Listar(id));
            Assert.Equal("No hay datos por mostrar", det.MsgError);
        }

        [Fact]
        public void El_contador_del_periodo_se_lee_con_el_nombre_recortado()
        {
            int empresa = Db.NuevaEmpresa();
            var cont = new TContadores(Db.Conexion());
            // Nombre is stored with two trailing spaces and value 8 for the period starting at the
            // first of January.
            cont.Cols = new TRegContadores { Empresa = empresa, InicioPeriodo = new DateTime(2024, 1, 1), Nombre = "ASIENTOS  ", value = 8, Fecha_Actualizacion = DateTime.Today };
            Assert.True(cont.Guardar(), cont.MsgError);
            var enc = new TEncabezadoAsiento(Db.Conexion());
            // The counter is found under the unpadded name, and its value arrives in Cols.id
            // rather than in a field of its own.
            Assert.True(enc.ObtenerContador(empresa, new DateTime(2024, 1, 1), "ASIENTOS"), enc.MsgError);
            Assert.Equal(8, enc.Cols.id);
            // With the same name and company but another period start nothing is found, so the
            // period is part of the lookup.
            Assert.False(enc.ObtenerContador(empresa, new DateTime(2024, 2, 1), "ASIENTOS"));
            Assert.Equal("No hay datos por mostrar", enc.MsgError);
        }

        [Fact]
        public void Listar_aplica_solo_los_filtros_dados_y_ordena_por_fecha_descendente()
        {
            int empresa = Db.NuevaEmpresa();
            Preparar(empresa);
            var tipo = new TTipoAsientos(Db.Conexion());
            // Type 2 is saved with trailing spaces to show that pNumero trims the name: "EGR  "
            // gives "EGR-10".
            tipo.Cols = new TRegTipoAsientos { ID = 2, Empresa = empresa, Nombre = "EGR  ", Usuario_Modifica = "ana" };
            Assert.True(tipo.Guardar(), tipo.MsgError);
            // Three headers: a has number 3 on Marzo5 in state 1; b has number 123, a later date
            // and state 2; c has number 10 and type 2 on Marzo5, and is then locked through
            // ModificarUtilizado.
            int a = Encabezado(empresa, 3, Marzo5).Cols.id;
            int b = Encabezado(empresa, 123, new DateTime(2024, 3, 9), 2).Cols.id;
            var c = Encabezado(empresa, 10, Marzo5, 1, 2);
            c.Cols.Utilizado = true;
            Assert.True(c.ModificarUtilizado(), c.MsgError);

            var enc = new TEncabezadoAsiento(Db.Conexion());
            Assert.True(enc.Listar(new ParamFilter { Empresa = empresa }), enc.MsgError);
            // b leads because its date is the latest. Padding is at least two digits, so 3 becomes
            // "03" and 123 stays "123".
            Assert.Equal(new[] { "DIA-123", "DIA-03", "EGR-10" }, enc.ColsList.Select(x => x.pNumero));
            Assert.Equal(new[] { b, a, c.Cols.id }, enc.ColsList.Select(x => x.id));
            // Each pNumero equals what the database function dbo.FNumeroAsientoConta returns for
            // the same id.
            Assert.Equal(enc.ColsList.Select(x => x.pNumero), enc.ColsList.Select(x => (string)Db.Valor("select dbo.FNumeroAsientoConta($1)", x.id)));

            // Numero is text but is compared as a number: "3" picks a alone, not 123, and "A-7"
            // further down fails.
            Assert.True(enc.Listar(new ParamFilter { Empresa = empresa, Numero = "3" }), enc.MsgError);
            Assert.Equal(a, Assert.Single(enc.ColsList).id);
            // Numero "0" applies no number filter, and Estado 2 leaves only b.
            Assert.True(enc.Listar(new ParamFilter { Empresa = empresa, Numero = "0", Estado = 2 }), enc.MsgError);
            Assert.Equal(b, Assert.Single(enc.ColsList).id);
            Assert.True(enc.Listar(new ParamFilter { Empresa = empresa, intTipo = 2 }), enc.MsgError);
            Assert.Equal(c.Cols.id, Assert.Single(enc.ColsList).id);
            // Utilizado is applied only with FiltrarUtilizado set; the unfiltered list above kept
            // c. Here false drops the locked c and leaves b and a in date order.
            Assert.True(enc.Listar(new ParamFilter { Empresa = empresa, FiltrarUtilizado = true, Utilizado = false }), enc.MsgError);
            Assert.Equal(new[] { b, a }, enc.ColsList.Select(x => x.id));

            // No header of this company has number 7, so the call returns false with the
            // empty-result message.
            Assert.False(enc.Listar(new ParamFilter { Empresa = empresa, Numero = "7" }));
            Assert.Equal("No hay datos por mostrar", enc.MsgError);
            Assert.False(enc.Listar(new ParamFilter { Empresa = empresa, Numero = "A-7" }));   // not a number: reported, not thrown
            Assert.NotEqual("", enc.MsgError);
            Assert.False(enc.Listar_Cuenta(new ParamFilter { Empresa = empresa, CtaContable = 1 }));
            Assert.Equal("", enc.MsgError);                    // Listar_Cuenta finds nothing without a message

            var otra = new TEncabezadoAsiento(Db.Conexion());
            otra.Cols.empresa = empresa;
            otra.Cols.Tipo = 1;
            Assert.Equal(3, otra.ObtenerNumero());              // two entries of type 1
        }

        [Fact]
        public void Una_linea_sin_debe_es_credito_sin_fecha_toma_la_del_dia_y_no_se_repite()
        {
            int empresa = Db.NuevaEmpresa();
            var (caja, _) = Preparar(empresa);
            int id = Encabezado(empresa, 1, Marzo5).Cols.id;
            // A cost center row with code "ADM"; its generated id, read next, is what a line
            // stores in Centro_Costo.
            Db.Valor("insert into catalogo_centro_costo (empresa, centro_costo, nombre) values ($1, 'ADM', 'Administración')", empresa);
            int centro = Convert.ToInt32(Db.Valor("select id from catalogo_centro_costo where empresa = $1", empresa));

            var det = new TDetalleAsiento(Db.Conexion());
            // This line has no Debe or Haber and a Fecha in the year 1900; the listing below
            // expects Credito true, both amounts 0 and today's date.
            det.Cols = new TRegDetalleAsiento { Asiento = id, Linea = 1, Cuenta = caja, Centro_Costo = centro, Fecha = new DateTime(1900, 1, 1) };
            Assert.True(det.Guardar(), det.MsgError);
            Assert.False(det.Guardar());                        // the same line again: the key refuses it
            Assert.NotEqual("", det.MsgError);
            det.Cols = new TRegDetalleAsiento { Asiento = id, Linea = 2, Cuenta = 999999999 };
            Assert.True(det.Guardar(), det.MsgError);          // an account missing from the chart still lists

            Assert.True(det.AsientoDetalle_Listar(id), det.MsgError);
            var l1 = det.ColsList.Single(l => l.Linea == 1);
            // Centro_CostoStr reads back the center's code from its id.
            Assert.Equal((true, 0m, 0m, DateTime.Today, "ADM"), (l1.Credito, l1.Debe, l1.Haber, l1.Fecha, l1.Centro_CostoStr));
            Assert.Null(det.ColsList.Single(l => l.Linea == 2).NombreCuenta);
        }

        [Fact]
        public void Un_asiento_se_duplica_con_sus_lineas_en_estado_anulado()
        {
            int empresa = Db.NuevaEmpresa();
            var (caja, ventas) = Preparar(empresa);
            // The source entry is in state 2. Its approver, module and Asiento_ID are set straight
            // in the table, so the copy can only take them from the stored row.
            var enc = Encabezado(empresa, 4, Marzo5, 2);
            int origen = enc.Cols.id;
            Linea(origen, 1, caja, 150.25m, 0);
            Linea(origen, 2, ventas, 0, 150.25m);
            Db.Valor("update encabezado_asiento set aprobadox = 'luis', modulo = 5, asiento_id = 77 where id = $1", origen);

            // The same object drives the copy: Cols.id still names the source, while the new
            // number, date, annulling login, Tipo_Anulacion and Usuario_Modifica come from Cols.
            enc.Cols.Numero = 9;
            enc.Cols.Fecha = new DateTime(2024, 4, 1);
            enc.Cols.AnuladoX = "eva";
            enc.Cols.Tipo_Anulacion = 2;
            enc.Cols.Usuario_Modifica = "eva";
            Assert.True(enc.GuardarDuplicado(), enc.MsgError);
            // GuardarDuplicado leaves the copy's new id in Cols.id.
            int nuevo = enc.Cols.id;
            Assert.NotEqual(origen, nuevo);

            var det = new TDetalleAsiento(Db.Conexion());
            det.Cols.Asiento = origen;
            // Copies the lines of Cols.Asiento, the source entry, under the new header id.
            Assert.True(det.GuardarDuplicado(nuevo), det.MsgError);
            Assert.False(det.GuardarDuplicado(nuevo));           // the copy has these lines already
            Assert.NotEqual("", det.MsgError);

            var leido = new TEncabezadoAsiento(Db.Conexion());
            Assert.True(leido.ObtenerAsiento(new ParamFilter { Empresa = empresa, Id = nuevo }), leido.MsgError);
            var c = leido.Cols;
            // Type, description and totals match the source, and number and date come from Cols.
            // The state is Anulado even though the source was Aprobado.
            Assert.Equal((1, 9, new DateTime(2024, 4, 1), (int)ELD_EstadoAsiento.Anulado, "Venta de contado", 150.25m, 150.25m),
                         (c.Tipo, c.Numero, c.Fecha, c.Estado, c.Descripcion, c.Debitos, c.Creditos));
            Assert.Equal(("ana", "luis", "eva", 2, "eva", "DIA-09"), (c.DigitadoX, c.AprobadoX, c.AnuladoX, c.Tipo_Anulacion, c.Usuario_Modifica, c.pNumero));
            // Modulo carries over from the source, while Asiento_ID is reset to 0.
            Assert.Equal(5, Convert.ToInt32(Db.Valor("select modulo from encabezado_asiento where id = $1", nuevo)));
            Assert.Equal(0, Convert.ToInt32(Db.Valor("select asiento_id from encabezado_asiento where id = $1", nuevo)));

            Assert.True(det.AsientoDetalle_Listar(nuevo), det.MsgError);
            Assert.Equal(new[] { (1, caja, 150.25m, false), (2, ventas, 150.25m, true) },
                         det.ColsList.OrderBy(l => l.Linea).Select(l => (l.Linea, l.Cuenta, l.Monto, l.Credito)));

            enc.Cols.id = origen;
            enc.Cols.empresa = empresa + 1;                     // the source in another company: nothing is copied
            Assert.True(enc.GuardarDuplicado(), enc.MsgError);
            // GuardarDuplicado still reports success, and the id it leaves in Cols names no stored
            // header.
            Assert.Equal(0L, Convert.ToInt64(Db.Valor("select count(*) from encabezado_asiento where id = $1", enc.Cols.id)));
        }

        [Fact]
        public void ModificarEstado_aprueba_por_fecha_por_numero_o_por_fecha_de_digitado()
        {
            int empresa = Db.NuevaEmpresa();
            Preparar(empresa);
            int a = Encabezado(empresa, 1, Marzo5).Cols.id;
            int b = Encabezado(empresa, 2, Marzo5).Cols.id;
            int c = Encabezado(empresa, 3, Marzo5).Cols.id;
            int d = Encabezado(empresa, 4, new DateTime(2024, 3, 6)).Cols.id;
            // Reads a header's state and approving login by its id.
            Func<int, (int, string)> estado = id =>
            {
                var l = new TEncabezadoAsiento(Db.Conexion());
                Assert.True(l.ObtenerAsiento(new ParamFilter { Empresa = empresa, Id = id }), l.MsgError);
                return (l.Cols.Estado, l.Cols.AprobadoX);
            };

            var enc = new TEncabezadoAsiento(Db.Conexion());
            // Each call sets Cols.Estado to the state the target headers have now and passes the
            // new state first. On approval, the AprobadoX from Cols is stored.
            enc.Cols = new TRegEncabezadoAsiento { empresa = empresa, Tipo = 1, Fecha = Marzo5, Estado = 1, AprobadoX = "luis", Usuario_Modifica = "luis" };
            int aprobado = (int)ELD_EstadoAsiento.Aprobado;
            // This call selects by number on Marzo5 with the pair 2 and 0. Headers 2 and 3 (b and
            // c) are approved, while 1 (a) and the later-dated d are not.
            Assert.True(enc.ModificarEstado(aprobado, false, true, false, 2, 0, default, default), enc.MsgError);
            Assert.Equal(new[] { (1, (string)null), (2, "luis"), (2, "luis"), (1, null) }, new[] { a, b, c, d }.Select(estado));

            // The pair 0 and 1 on the same date reaches number 1, so a is approved too.
            Assert.True(enc.ModificarEstado(aprobado, false, true, false, 0, 1, default, default), enc.MsgError);
            Assert.Equal((2, "luis"), estado(a));

            // With the first flag set, d's date selects it even though 99 and 99 match no number.
            enc.Cols.Fecha = new DateTime(2024, 3, 6);
            enc.Cols.AprobadoX = "eva";
            Assert.True(enc.ModificarEstado(aprobado, true, true, false, 99, 99, default, default), enc.MsgError);   // by period wins over by number
            Assert.Equal((2, "eva"), estado(d));

            enc.Cols.Estado = aprobado;
            enc.Cols.AnuladoX = "eva";
            // The third flag selects headers by the day they were typed, between the two dates
            // given.
            Assert.True(enc.ModificarEstado((int)ELD_EstadoAsiento.Anulado, false, false, true, 0, 0, DateTime.Today.AddDays(1), DateTime.Today.AddDays(1)), enc.MsgError);
            Assert.Equal(2, estado(a).Item1);                   // typed today: outside tomorrow's range
            // Today's range takes all four headers, each typed today and Aprobado by now, and it
            // stores the AnuladoX from Cols.
            Assert.True(enc.ModificarEstado((int)ELD_EstadoAsiento.Anulado, false, false, true, 0, 0, DateTime.Today, DateTime.Today), enc.MsgError);
            Assert.Equal(new[] { 4, 4, 4, 4 }, new[] { a, b, c, d }.Select(id => estado(id).Item1));
            Assert.Equal("eva", Db.Valor("select anuladox from encabezado_asiento where id = $1", a));
        }

        [Fact]
        public void Un_asiento_bloqueado_no_cambia_de_estado_hasta_desbloquearlo()
        {
            int empresa = Db.NuevaEmpresa();
            Preparar(empresa);
            int a = Encabezado(empresa, 1, Marzo5).Cols.id;
            int b = Encabezado(empresa, 2, Marzo5).Cols.id;
            int otro = Encabezado(empresa + 1, 3, Marzo5).Cols.id;

            var enc = new TEncabezadoAsiento(Db.Conexion());
            // Only id and Utilizado are set, and ModificarUtilizado locks by id, so it also locks
            // otro, which belongs to another company.
            enc.Cols = new TRegEncabezadoAsiento { id = a, Utilizado = true };
            Assert.True(enc.ModificarUtilizado(), enc.MsgError);
            enc.Cols.id = otro;
            Assert.True(enc.ModificarUtilizado(), enc.MsgError);
            // Only locked headers of this company are listed, because otro belongs to empresa + 1.
            Assert.True(enc.Listar(new ParamFilter { Empresa = empresa, FiltrarUtilizado = true, Utilizado = true }), enc.MsgError);
            Assert.Equal(a, Assert.Single(enc.ColsList).id);

            enc.Cols = new TRegEncabezadoAsiento { empresa = empresa, Estado = 1, DigitadoX = "luis", Usuario_Modifica = "luis" };
            // With no flags and no ranges, the company's unlocked state-1 headers move to
            // Aprobado.
            Assert.True(enc.ModificarEstado((int)ELD_EstadoAsiento.Aprobado, false, false, false, 0, 0, default, default), enc.MsgError);
            // For Marzo5 this lists a and b, since neither is Aplicado yet, locked or not.
            Assert.True(enc.ListarAsientosSinAplicar(empresa, Marzo5), enc.MsgError);
            Assert.Equal(new[] { a, b }, enc.ColsList.Select(x => x.id).OrderBy(x => x));
            Assert.Equal(2L, Convert.ToInt64(Db.Valor("select estado from encabezado_asiento where id = $1", b)));
            Assert.Equal(1L, Convert.ToInt64(Db.Valor("select estado from encabezado_asiento where id = $1", a)));   // locked: left as it was

            // The ids go as one comma-separated string. Only those of the given company are
            // unlocked, and the given login becomes Usuario_Modifica.
            Assert.True(enc.DesbloquearAsientos(a + "," + otro, empresa, "eva"), enc.MsgError);
            Assert.Equal((false, "eva"), ((bool)Db.Valor("select utilizado from encabezado_asiento where id = $1", a), (string)Db.Valor("select usuario_modifica from encabezado_asiento where id = $1", a)));
            Assert.True((bool)Db.Valor("select utilizado from encabezado_asiento where id = $1", otro));   // another company's entry stays locked
            // An empty id list is refused with a message.
            Assert.False(enc.DesbloquearAsientos("", empresa, "eva"));
            Assert.NotEqual("", enc.MsgError);

            enc.Cols = new TRegEncabezadoAsiento { empresa = empresa, Estado = (int)ELD_EstadoAsiento.Aprobado };   // listing replaced Cols
            Assert.True(enc.ModificarEstado((int)ELD_EstadoAsiento.Aplicado, false, false, false, 0, 0, default, default), enc.MsgError);
            Assert.True(enc.ListarAsientosSinAplicar(empresa, Marzo5), enc.MsgError);
            Assert.Equal(a, Assert.Single(enc.ColsList).id);      // b is Aplicado now; a is still Digitado
            // a is dated Marzo5 and is not listed for the following day, so the call fails with
            // the empty-result message.
            Assert.False(enc.ListarAsientosSinAplicar(empresa, Marzo5.AddDays(1)));
            Assert.Equal("No hay datos por mostrar", enc.MsgError);
        }
    }
}
