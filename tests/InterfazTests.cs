/*
 * Exercises, against the database, how entries from other modules are written to
 * interfaz_auxiliares and detalle_interfaz_auxiliares. The helper Empresa seeds a company with
 * entry type 5, one account and one cost centre. Asiento and Linea build the header and line
 * records that TCBAsiento.InsertAsiento validates and writes. Other tests drive
 * TInterfazAuxiliares and TDetalleInterfazAuxiliares directly through Guardar, ListKey, Listar,
 * Modificar and Eliminar. They also check that the interface counter stays clear of TCBAsiento's
 * per-company numbering, and copy payroll rows from pl_asientodeta with GuardarMasivo. Each test
 * works under its own company number from Db.NuevaEmpresa and filters by it.
 */
using WELVAVEX.Contabilidad;
using Xunit;

namespace WELVAVEX.Contabilidad.Tests
{
    /// <summary>Entries from other modules (TCBAsiento, TInterfazAuxiliares, TDetalleInterfazAuxiliares) and the payroll import.</summary>
    public class InterfazTests
    {
        /// <summary>A company in Empresas with entry type 5, one account and one cost centre; returns their ids.</summary>
        private static (int Empresa, int Cuenta, int Centro) Empresa()
        {
            int empresa = Db.NuevaEmpresa();
            // The company row is inserted by hand under the number NuevaEmpresa gave, so the later
            // checks that the company exists can find it.
            Db.Valor("insert into empresas (id, nombre) values ($1, 'Prueba')", empresa);
            var tipo = new TTipoAsientos(Db.Conexion());
            // The type is saved with ID 5 and Auxiliar set, which is the type every Asiento header
            // uses; any other Tipo, such as 6, is unknown to InsertAsiento.
            tipo.Cols = new TRegTipoAsientos { ID = 5, Empresa = empresa, Nombre = "AUX", Auxiliar = true, Fecha_Actualizacion = DateTime.Today, Usuario_Modifica = "ana" };
            Assert.True(tipo.Guardar(), tipo.MsgError);
            // The account and centre go straight into their catalogues with estado 1, and
            // returning id hands back the generated ids that lines refer to, not the codes '1-01'
            // and '01'.
            int cuenta = Convert.ToInt32(Db.Valor("insert into catalogo (empresa, cuenta, nombre, estado) values ($1, '1-01', 'Caja', 1) returning id", empresa));
            int centro = Convert.ToInt32(Db.Valor("insert into catalogo_centro_costo (empresa, centro_costo, nombre, estado) values ($1, '01', 'Ventas', 1) returning id", empresa));
            return (empresa, cuenta, centro);
        }

        /// <summary>
        /// Every header shares type 5, the date 2024-03-05, the description and ID 777; ID is read
        /// back as the interface header's Asiento_ID, while the interface number itself comes back
        /// in IDAsiento.
        /// </summary>
        private static TRegAsientoEncabezado Asiento(int pEmpresa, params TRegAsientoDetalle[] pLineas) =>
            new TRegAsientoEncabezado { Empresa = pEmpresa, Tipo = 5, Fecha = new DateTime(2024, 3, 5), Descripcion = "Planilla marzo", ID = 777, Detalle = pLineas.ToList() };

        /// <summary>
        /// Descripcion and Documento are built from the line number, so Linea(2, …) gives 'Linea 2'
        /// and 'DOC-2' and a stored row can be traced to its source line; only one of the two
        /// amounts is meant to be non-zero.
        /// </summary>
        private static TRegAsientoDetalle Linea(int pLinea, int pCuenta, int pCentro, decimal pCredito, decimal pDebito) =>
            new TRegAsientoDetalle { Linea = pLinea, Cuenta = pCuenta, CentroCosto = pCentro, MontoCredito = pCredito, MontoDebito = pDebito, Descripcion = "Linea " + pLinea, Documento = "DOC-" + pLinea };

        [Fact]
        public void InsertAsiento_escribe_el_encabezado_y_sus_lineas_y_lo_marca_terminado()
        {
            var (empresa, cuenta, centro) = Empresa();
            var cb = new TCBAsiento(Db.Conexion());
            cb.Cols = Asiento(empresa, Linea(1, cuenta, centro, 150, 0), Linea(2, cuenta, centro, 0, 150));
            Assert.True(cb.InsertAsiento(), cb.MsgError);
            Assert.Equal(1, cb.Cols.IDAsiento);                 // numbered per company from 1

            // The header is read back by Empresa and the number InsertAsiento assigned; Terminado
            // is true only because every line went in.
            var enc = new TInterfazAuxiliares(Db.Conexion());
            enc.Cols = new TRegInterfazAuxiliares { Empresa = empresa, ID = 1 };
            Assert.True(enc.ListKey(), enc.MsgError);
            Assert.True(enc.Cols.Terminado);
            // IdModulo comes back as 100 although the header record built by Asiento sets no such
            // value.
            Assert.Equal((5, 100, 777, "Planilla marzo", new DateTime(2024, 3, 5)),
                (enc.Cols.Tipo, enc.Cols.IdModulo, enc.Cols.Asiento_ID, enc.Cols.Descripcion, enc.Cols.Fecha));

            var det = new TDetalleInterfazAuxiliares(Db.Conexion());
            // ParamFilter.Id selects the interface number whose lines are listed.
            Assert.True(det.Listar(new ParamFilter { Empresa = empresa, Id = 1 }), det.MsgError);
            Assert.Equal(2, det.ColsList.Count);
            var credito = det.ColsList.Single(l => l.Linea == 1);
            var debito = det.ColsList.Single(l => l.Linea == 2);
            // MontoCredito 150 becomes Monto 150 with Credito true, Documento lands in documento,
            // the cost-centre id carries over, and TipoDoc comes back as 0.
            Assert.Equal((150m, true, "DOC-1", centro, 0), (credito.Monto, credito.Credito, credito.documento, credito.Centro_Costo, credito.TipoDoc));
            Assert.Equal((150m, false, "Linea 2"), (debito.Monto, debito.Credito, debito.Descripcion));

            // A single debit line of 80 with no matching credit is still accepted.
            cb.Cols = Asiento(empresa, Linea(1, cuenta, centro, 0, 80));
            Assert.True(cb.InsertAsiento(), cb.MsgError);
            Assert.Equal(2, cb.Cols.IDAsiento);                 // MAX(ID) + 1 of the company
        }

        [Fact]
        public void InsertAsiento_rechaza_empresa_tipo_cuenta_y_centro_desconocidos()
        {
            var (empresa, cuenta, centro) = Empresa();
            // The second company supplies an account id that exists but belongs to another
            // company.
            var (_, cuentaOtra, _) = Empresa();
            var cb = new TCBAsiento(Db.Conexion());

            // The negated company number stands for a company that does not exist.
            cb.Cols = Asiento(-empresa, Linea(1, cuenta, centro, 10, 0));
            Assert.False(cb.InsertAsiento());
            Assert.Equal("La Empresa no es válida.", cb.MsgError);

            cb.Cols = Asiento(empresa, Linea(1, cuenta, centro, 10, 0));
            cb.Cols.Tipo = 6;
            Assert.False(cb.InsertAsiento());
            Assert.Equal("El tipo de asiento no es uno válido.", cb.MsgError);
            // Neither rejection leaves a header row, so company and type are checked before the
            // header is inserted.
            Assert.Equal(0L, Db.Valor("select count(*) from interfaz_auxiliares where empresa = $1", empresa));

            // An account of another company: the first line is written, the header stays unfinished.
            cb.Cols = Asiento(empresa, Linea(1, cuenta, centro, 10, 0), Linea(2, cuentaOtra, centro, 0, 10));
            Assert.False(cb.InsertAsiento());
            Assert.Equal("La cuenta contable no es uno válida. Línea : 2", cb.MsgError);
            Assert.Equal(false, Db.Valor("select terminado from interfaz_auxiliares where empresa = $1 and id = 1", empresa));
            Assert.Equal(1L, Db.Valor("select count(*) from detalle_interfaz_auxiliares where empresa = $1 and id = 1", empresa));

            // Linea 3 makes the line number visible in the message, and adding 100000 to a real id
            // gives a centre id outside the catalogue. This is the second failed attempt, and its
            // header still took interface number 2: failed headers keep their numbers.
            cb.Cols = Asiento(empresa, Linea(3, cuenta, centro + 100000, 10, 0));
            Assert.False(cb.InsertAsiento());
            Assert.Equal("El Centro de Costo no es uno válido. Línea : 3", cb.MsgError);
            Assert.Equal(false, Db.Valor("select terminado from interfaz_auxiliares where empresa = $1 and id = 2", empresa));

            // A line number repeated within the entry fails on the key, and the header stays unfinished.
            cb.Cols = Asiento(empresa, Linea(1, cuenta, centro, 10, 0), Linea(1, cuenta, centro, 0, 10));
            Assert.False(cb.InsertAsiento());
            // The message comes from the database's key error, so only that it is non-empty is
            // checked.
            Assert.NotEqual("", cb.MsgError);
            Assert.Equal(false, Db.Valor("select terminado from interfaz_auxiliares where empresa = $1 and id = 3", empresa));
        }

        [Fact]
        public void InterfazAuxiliares_guarda_lee_lista_modifica_y_elimina()
        {
            int empresa = Db.NuevaEmpresa();
            var enc = new TInterfazAuxiliares(Db.Conexion());
            // The ID of 99 passed in is not kept: Guardar stores the number it used back into
            // Cols.ID.
            enc.Cols = new TRegInterfazAuxiliares { Empresa = empresa, ID = 99, Tipo = 5, Fecha = new DateTime(2024, 3, 5), Descripcion = "Inventario", IdModulo = 7, MsgError = "", Asiento_ID = 12 };
            Assert.True(enc.Guardar(), enc.MsgError);
            int primero = enc.Cols.ID;
            Assert.True(primero > 0 && primero != 99);           // the ID comes from GEN_SigContadorAuxiliarWeb
            // No ID is given this time; the counter only moves up, so this header's number is
            // above the first.
            enc.Cols = new TRegInterfazAuxiliares { Empresa = empresa, Tipo = 5, Fecha = new DateTime(2024, 3, 20), Descripcion = "Ventas", MsgError = "" };
            Assert.True(enc.Guardar(), enc.MsgError);            // a second Guardar on the same instance
            int segundo = enc.Cols.ID;
            Assert.True(segundo > primero);

            var lista = new TInterfazAuxiliares(Db.Conexion());
            Assert.True(lista.Listar(new ParamFilter { Empresa = empresa }), lista.MsgError);
            Assert.Equal(new[] { primero, segundo }, lista.ColsList.Select(c => c.ID).OrderBy(i => i));
            lista.ColsList.Clear();
            // FechaDesde of March 20 keeps the header dated that day and drops the March 5 one, so
            // the lower bound includes its own date.
            Assert.True(lista.Listar(new ParamFilter { Empresa = empresa, FechaDesde = new DateTime(2024, 3, 20) }), lista.MsgError);
            Assert.Equal(segundo, Assert.Single(lista.ColsList).ID);
            lista.ColsList.Clear();
            // Tipo and Descripcion together narrow the list to the Inventario header.
            Assert.True(lista.Listar(new ParamFilter { Empresa = empresa, intTipo = 5, Descripcion = "Inventario" }), lista.MsgError);
            Assert.Equal(primero, Assert.Single(lista.ColsList).ID);
            // An empty result is reported as false with this message, not as true with an empty
            // list.
            Assert.False(lista.Listar(new ParamFilter { Empresa = empresa, intTipo = 6 }));
            Assert.Equal("No hay datos por mostrar", lista.MsgError);

            // Modificar rewrites every non-key column, including Terminado set to false and a
            // MsgError text.
            enc.Cols = new TRegInterfazAuxiliares { Empresa = empresa, ID = primero, Tipo = 8, Fecha = new DateTime(2024, 4, 1), Descripcion = "Compras", Terminado = false, IdModulo = 9, MsgError = "cuenta 4 inactiva", Asiento_ID = 40 };
            Assert.True(enc.Modificar(), enc.MsgError);
            // Only the key and Terminado are set; the other fields keep their defaults, and the
            // read-back shows they were not written.
            enc.Cols = new TRegInterfazAuxiliares { Empresa = empresa, ID = segundo, Terminado = true };
            Assert.True(enc.ModificarTerminado(), enc.MsgError);
            enc.Cols = new TRegInterfazAuxiliares { Empresa = empresa, ID = segundo };
            Assert.True(enc.ListKey(), enc.MsgError);
            Assert.Equal((true, "Ventas", 5), (enc.Cols.Terminado, enc.Cols.Descripcion, enc.Cols.Tipo));  // only Terminado changed
            enc.Cols = new TRegInterfazAuxiliares { Empresa = empresa, ID = primero };
            Assert.True(enc.ListKey(), enc.MsgError);
            Assert.Equal((8, new DateTime(2024, 4, 1), "Compras", 9, "cuenta 4 inactiva", 40),
                (enc.Cols.Tipo, enc.Cols.Fecha, enc.Cols.Descripcion, enc.Cols.IdModulo, enc.Cols.MsgError, enc.Cols.Asiento_ID));

            // Eliminar deletes the row whose key is still in Cols, that is, the first header.
            Assert.True(enc.Eliminar(), enc.MsgError);
            Assert.False(enc.ListKey());
            enc.Cols = new TRegInterfazAuxiliares { Empresa = empresa + 1, ID = segundo };
            Assert.False(enc.ListKey());                        // the key is Empresa and ID
        }

        [Fact]
        public void Next_Identity_de_la_interfaz_queda_sobre_los_numeros_de_TCBAsiento()
        {
            var (empresa, cuenta, centro) = Empresa();
            var enc = new TInterfazAuxiliares(Db.Conexion());
            // Next_Identity takes a number from the counter; the detail test shows a second call
            // returns a higher one.
            int previo = enc.Next_Identity();
            Assert.True(previo > 0, enc.MsgError);
            // TCBAsiento numbers the same table MAX(ID) + 1 per company; the counter must not hand out its numbers.
            Db.Valor("insert into interfaz_auxiliares (empresa, id, terminado) values ($1, $2, true)", empresa, previo + 40);
            var cb = new TCBAsiento(Db.Conexion());
            cb.Cols = Asiento(empresa, Linea(1, cuenta, centro, 10, 0));
            Assert.True(cb.InsertAsiento(), cb.MsgError);
            // With previo 500, the row 540 makes InsertAsiento choose 541.
            Assert.Equal(previo + 41, cb.Cols.IDAsiento);
            enc = new TInterfazAuxiliares(Db.Conexion());
            enc.Cols = new TRegInterfazAuxiliares { Empresa = empresa, Fecha = new DateTime(2024, 3, 5), Descripcion = "", MsgError = "" };
            Assert.True(enc.Guardar(), enc.MsgError);
            // Guardar must still pick a number above that 541, past what TCBAsiento has just used.
            Assert.True(enc.Cols.ID > previo + 41);
        }

        [Fact]
        public void ObtenerTotalAsientosInterfaz_cuenta_los_terminados_hasta_el_fin_del_mes()
        {
            int empresa = Db.NuevaEmpresa();
            // Four headers around March: Feb 10 finished, Mar 31 at 18:00 finished, Mar 15
            // unfinished, Apr 1 finished.
            Db.Valor("insert into interfaz_auxiliares (empresa, id, fecha, terminado) values " +
                     "($1, 1, '2024-02-10', true), ($1, 2, '2024-03-31 18:00', true), ($1, 3, '2024-03-15', false), ($1, 4, '2024-04-01', true)", empresa);
            var enc = new TInterfazAuxiliares(Db.Conexion());
            // For March, Feb 10 and Mar 31 18:00 count, while Mar 15 is unfinished and Apr 1 falls
            // after the month. The total is 2, and the evening time on the last day still counts.
            Assert.True(enc.ObtenerTotalAsientosInterfaz(empresa, new DateTime(2024, 3, 1)), enc.MsgError);
            Assert.Equal(2, enc.Cols.Total);
            Assert.True(enc.ObtenerTotalAsientosInterfaz(empresa, new DateTime(2024, 3, 15)), enc.MsgError);
            Assert.Equal(2, enc.Cols.Total);                    // a mid-month date still ends at the month's end
            // January ends before every row.
            Assert.True(enc.ObtenerTotalAsientosInterfaz(empresa, new DateTime(2024, 1, 1)), enc.MsgError);
            Assert.Equal(0, enc.Cols.Total);                    // a zero count is still a row
        }

        [Fact]
        public void DetalleInterfaz_guarda_lee_lista_modifica_y_elimina_lineas()
        {
            int empresa = Db.NuevaEmpresa();
            var det = new TDetalleInterfazAuxiliares(Db.Conexion());
            foreach (int linea in new[] { 1, 2 })
            {
                det.Cols = new TRegDetalleInterfazAuxiliares { Empresa = empresa, ID = 30, Linea = linea, Cuenta = 400 + linea, Monto = 12.5m * linea, Descripcion = "Salarios", Credito = linea == 2, fecha = new DateTime(2024, 3, 5), documento = "PL-" + linea, Centro_Costo = 3, TipoDoc = 1 };
                Assert.True(det.Guardar(), det.MsgError);
            }
            Assert.False(det.Guardar());                        // the same Empresa, ID and Linea again
            Assert.NotEqual("", det.MsgError);

            det.Cols = new TRegDetalleInterfazAuxiliares { Empresa = empresa, ID = 30, Linea = 2, Cuenta = 500, Monto = 99.95m, Descripcion = "Cargas", Credito = false, fecha = new DateTime(2024, 3, 6), documento = "PL-9", Centro_Costo = 4, TipoDoc = 2 };
            Assert.True(det.Modificar(), det.MsgError);
            det.Cols = new TRegDetalleInterfazAuxiliares { Empresa = empresa, ID = 30, Linea = 2 };
            Assert.True(det.ListKey(), det.MsgError);
            Assert.Equal((500, 99.95m, "Cargas", false, new DateTime(2024, 3, 6), "PL-9", 4, 2),
                (det.Cols.Cuenta, det.Cols.Monto, det.Cols.Descripcion, det.Cols.Credito, det.Cols.fecha, det.Cols.documento, det.Cols.Centro_Costo, det.Cols.TipoDoc));

            var lista = new TDetalleInterfazAuxiliares(Db.Conexion());
            Assert.True(lista.Listar(new ParamFilter { Empresa = empresa, Id = 30, Descripcion = "Salarios", Centro_Costo = 3, TipoDoc = 1 }), lista.MsgError);
            Assert.Equal(1, Assert.Single(lista.ColsList).Linea);
            Assert.True(lista.Listar(new ParamFilter { Empresa = empresa, CtaContable = 500 }), lista.MsgError);
            Assert.Equal(2, Assert.Single(lista.ColsList).Linea);
            Assert.False(lista.Listar(new ParamFilter { Empresa = empresa, Id = 31 }));
            Assert.Equal("No hay datos por mostrar", lista.MsgError);

            Assert.True(det.Eliminar(), det.MsgError);
            Assert.False(det.ListKey());
            det.Cols.Linea = 1;
            Assert.True(det.ListKey(), det.MsgError);           // only the one line was deleted

            int id = det.Next_Identity();
            Assert.True(id > 0, det.MsgError);
            Assert.True(det.Next_Identity() > id);              // a second call on the same instance
        }

        [Fact]
        public void GuardarMasivo_copia_las_lineas_de_la_planilla()
        {
            int empresa = Db.NuevaEmpresa();
            // The 300- and 60-character texts are longer than what the copied columns keep, so the
            // cut to 250 and 50 shows.
            string documento = new string('D', 300), descripcion = new string('x', 60);
            const string Planilla = "insert into pl_asientodeta (empresa, tipoplanilla, numnomina, mes, ano, ctacontable, monto, credito, documento, descripcion, centro_costo) values ";
            // The filter picks payroll type 2, number 14, March 2024; the zero amount, payroll 15
            // and the April row must be skipped.
            Db.Valor(Planilla + "($1, 2, 14, 3, 2024, 601, 1000.50, false, 'Salario', 'Bruto', 7)," +
                                "($1, 2, 14, 3, 2024, 602, -150.00, false, $2, $3, 8)," +
                                "($1, 2, 14, 3, 2024, 603, -40.00, true, 'CCSS', 'Patrono', 8)," +
                                "($1, 2, 14, 3, 2024, 604, 0, false, 'Cero', 'Cero', 8)," +
                                "($1, 2, 15, 3, 2024, 605, 10, false, 'Otra', 'Otra', 8)," +
                                "($1, 2, 14, 4, 2024, 606, 10, false, 'Otro mes', 'Otro', 8)", empresa, documento, descripcion);
            // Id 50 is the interface number the copied lines are stored under.
            var filtro = new ParamFilter { Empresa = empresa, Id = 50, TipoPlanilla = 2, NumNomina = 14, Mes = 3, Anno = 2024 };
            var det = new TDetalleInterfazAuxiliares(Db.Conexion());
            Assert.True(det.GuardarMasivo(filtro), det.MsgError);

            Assert.True(det.Listar(new ParamFilter { Empresa = empresa, Id = 50 }), det.MsgError);
            var lineas = det.ColsList.OrderBy(l => l.Cuenta).ToList();
            Assert.Equal(new[] { 601, 602, 603 }, lineas.Select(l => l.Cuenta));      // zero amounts and other payrolls left out
            // The copied lines are numbered 1 to 3 in no fixed order, so only the set is compared.
            Assert.Equal(new[] { 1, 2, 3 }, lineas.Select(l => l.Linea).OrderBy(l => l));
            // Account 601 keeps its amount, debit flag and cost centre 7, and gets TipoDoc 0.
            Assert.Equal((1000.50m, false, "Salario", "Bruto", 7, 0), (lineas[0].Monto, lineas[0].Credito, lineas[0].Descripcion, lineas[0].documento, lineas[0].Centro_Costo, lineas[0].TipoDoc));
            Assert.Equal((150.00m, true), (lineas[1].Monto, lineas[1].Credito));     // a negative debit becomes a credit
            Assert.Equal((40.00m, false), (lineas[2].Monto, lineas[2].Credito));     // a negative credit becomes a debit
            Assert.Equal((documento[..250], descripcion[..50]), (lineas[1].Descripcion, lineas[1].documento));
            // fecha is the day of the copy, not a date in the payroll's month.
            Assert.Equal(DateTime.Today, lineas[0].fecha.Date);

            Assert.False(det.GuardarMasivo(filtro));            // the lines of that ID are there already
            Assert.NotEqual("", det.MsgError);
            // A new interface number avoids the key clash of the repeated copy.
            filtro.Id = 51;
            filtro.NumNomina = 16;
            Assert.True(det.GuardarMasivo(filtro), det.MsgError);  // a payroll without lines copies nothing
            Assert.Equal(0L, Db.Valor("select count(*) from detalle_interfaz_auxiliares where empresa = $1 and id = 51", empresa));
        }
    }
}
