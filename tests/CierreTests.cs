/*
 * Runs the year-end close against a live database. The helpers insert subtypes, accounts, cost
 * centres and per-centre balances directly, and Db.Valor reads tables back to check the figures.
 * The main path does these steps in order: copy the year into the history tables, compute each
 * income and expense account's closing amounts, fold monthly balances into the opening balance,
 * set income and expense to zero, and add the year's result to an equity account. Other tests
 * cover which accounts the close takes, manual edits, closed months, history upkeep and the
 * actual-versus-budget table. Each test works on companies it creates with Db.NuevaEmpresa.
 */
using System.Globalization;
using WELVAVEX.Contabilidad;
using Xunit;

namespace WELVAVEX.Contabilidad.Tests
{
    /// <summary>Fiscal year close, closed months and the history of prior periods.</summary>
    public class CierreTests
    {
        /// <summary>
        /// Start and end of the 2023 period. History rows and close rows are keyed on these dates,
        /// and a different end date finds no stored period.
        /// </summary>
        private static readonly DateTime Ini = new DateTime(2023, 1, 1);
        private static readonly DateTime Fin = new DateTime(2023, 12, 31);

        // The rows that the accounts and cost-centre modules keep, made directly.
        private static int Subtipo(int empresa, int tipo) =>
            (int)Db.Valor("insert into subtipos_cuentas (tipo, empresa, nombre) values ($1, $2, 'SUBTIPO') returning id", tipo, empresa);

        /// <summary>An account with its opening balance and its January and December balances.</summary>
        private static int Cuenta(int empresa, int subtipo, decimal saldo00, decimal enero, decimal diciembre, int estado = 1) =>
            (int)Db.Valor("insert into catalogo (empresa, cuenta, nombre, tipo, estado, saldo_00, saldo_01, saldo_12) " +
                          "values ($1, 'C' || $2::text, 'CUENTA', $2, $3, $4, $5, $6) returning id", empresa, subtipo, estado, saldo00, enero, diciembre);

        /// <summary>
        /// Every centre gets the code 'CC', so centres are told apart only by the returned id. A
        /// second call makes a second centre for the same company.
        /// </summary>
        private static int Centro(int empresa) =>
            (int)Db.Valor("insert into catalogo_centro_costo (empresa, centro_costo, nombre, estado) values ($1, 'CC', 'CENTRO', 1) returning id", empresa);

        /// <summary>
        /// Makes one account's row at one centre, holding only the opening balance and January.
        /// saldo_01 is the value InicializarCatalogo folds into saldo_00.
        /// </summary>
        private static void PorCentro(int empresa, int cuenta, int centro, decimal saldo00, decimal enero) =>
            Db.Valor("insert into catalogo_x_centro_costo (empresa, id, centro_costo, saldo_00, saldo_01, estado, eshijo) values ($1, $2, $3, $4, $5, '1', true)",
                     empresa, cuenta, centro, saldo00, enero);

        /// <summary>
        /// The table and column are joined into the SQL text, while the id and centre are passed as
        /// $1 and $2. With centro 0, both the centre filter and its parameter are left out, so
        /// callers pass 0 only where the id has a single row in that table.
        /// </summary>
        private static decimal Saldo(string tabla, int id, string columna = "saldo_00", int centro = 0) =>
            (decimal)Db.Valor("select " + columna + " from " + tabla + " where id = $1" + (centro > 0 ? " and centro_costo = $2" : ""),
                              centro > 0 ? new object[] { id, centro } : new object[] { id });

        [Fact]
        public void El_cierre_fotografia_el_anno_cierra_ingresos_y_gastos_y_traslada_la_utilidad()
        {
            int empresa = Db.NuevaEmpresa();
            // ventas is type 4 income. Its year is January -1000.25 plus December -500, which
            // gives -1500.25 for the close; the opening 20 is not part of it.
            int ventas = Cuenta(empresa, Subtipo(empresa, 4), 20, -1000.25m, -500);
            int gastos = Cuenta(empresa, Subtipo(empresa, 6), 0, 400, 0);
            int caja = Cuenta(empresa, Subtipo(empresa, 1), 50, 1100.25m, 0);
            // utilidades is the type 2 account that receives the result. It opens at -200 in both
            // the catalogue and its centre row.
            int utilidades = Cuenta(empresa, Subtipo(empresa, 2), -200, 0, 0);
            int centro = Centro(empresa);
            // At the centre, ventas opens at 30 with January -1500.25. Folding the month in gives
            // -1470.25, which the income reset then replaces with 0.
            PorCentro(empresa, ventas, centro, 30, -1500.25m);
            PorCentro(empresa, caja, centro, 50, 1100.25m);
            PorCentro(empresa, utilidades, centro, -200, 0);
            Db.Valor("insert into presupuesto (empresa, cuenta, centro_costo, saldo_01) values ($1, $2, $3, -1200)", empresa, ventas, centro);

            // The year as it stands, kept for the period.
            var hist = new TCatalogoHist(Db.Conexion()) { Cols = new TRegCatalogoHist { Empresa = empresa, InicioPeriodo = Ini, FinPeriodo = Fin } };
            // Copies every account of the company, whatever its type, for the Ini–Fin period,
            // which is why the count below is 4.
            Assert.True(hist.GuardarDesdeCatalogo(), hist.MsgError);
            Assert.False(hist.GuardarDesdeCatalogo());                                             // a period is kept once
            var histCentro = new TCatalogoxCentroCostoHist(Db.Conexion()) { Cols = new TRegCatalogoxCentroCostoHist { Empresa = empresa, InicioPeriodo = Ini, FinPeriodo = Fin } };
            Assert.True(histCentro.GuardarDesdeCentroCosto(), histCentro.MsgError);
            var histPres = new TPresupuestoHist(Db.Conexion()) { Cols = new TRegPresupuestoHist { Empresa = empresa, InicioPeriodo = Ini, FinPeriodo = Fin } };
            Assert.True(histPres.GuardarDesdePresupuesto(), histPres.MsgError);
            Assert.Equal(4L, Db.Valor("select count(*) from catalogo_hist where empresa = $1 and inicioperiodo = $2 and finperiodo = $3", empresa, Ini, Fin));
            // The snapshot keeps the monthly columns as well as the opening balance.
            Assert.Equal(-500m, Db.Valor("select saldo_12 from catalogo_hist where cuenta = $1", ventas));
            Assert.Equal(1100.25m, Db.Valor("select saldo_01 from catalogo_x_centro_costo_hist where id = $1 and finperiodo = $2", caja, Fin));
            Assert.Equal(-1200m, Db.Valor("select saldo_01 from presupuesto_hist where cuenta = $1 and centro_costo = $2 and inicioperiodo = $3", ventas, centro, Ini));

            // The closing amounts of the income and expense accounts.
            var cierre = new TCierreFiscal(Db.Conexion()) { Cols = new TRegCierreFiscal { Empresa = empresa, PeriodoIni = Ini } };
            // Writes the close rows for PeriodoIni, taking the amounts from the catalogue's
            // monthly balances.
            Assert.True(cierre.GuardarDesdeCatalogo(), cierre.MsgError);
            Assert.True(cierre.Listar(new ParamFilter { Empresa = empresa, Fecha = Ini }), cierre.MsgError);
            // Monto1 is the year's balance and Monto2 is its negation: ventas -1000.25 + -500 =
            // -1500.25, and gastos 400 + 0 = 400. caja and utilidades are left out because types 1
            // and 2 are not income or expense.
            Assert.Equal(new[] { (ventas, -1500.25m, 1500.25m), (gastos, 400m, -400m) },
                         cierre.ColsList.OrderBy(c => c.cuenta).Select(c => (c.cuenta, c.Monto1, c.Monto2)));
            // The year's result is the sum of Monto1: -1500.25 + 400 = -1100.25. This amount is
            // added later to the equity account's opening.
            decimal utilidad = cierre.ColsList.Sum(c => c.Monto1);
            Assert.True(cierre.Listar(new ParamFilter { Empresa = empresa, CtaContable = ventas }), cierre.MsgError);
            Assert.Equal(ventas, Assert.Single(cierre.ColsList).cuenta);                            // a second listing replaces the first

            // The new year: months into the opening balance, income and expense to zero, the profit to equity.
            var porCentro = new TCatalogoXCentroCosto(Db.Conexion());
            // Only the company is needed. Every centre row of that company gets saldo_01 added
            // into saldo_00 and then has saldo_01 cleared; for example, caja becomes 50 + 1100.25
            // = 1150.25.
            porCentro.Cols.Empresa = empresa;
            Assert.True(porCentro.InicializarCatalogo(), porCentro.MsgError);
            // This is the opening value that ActualizaCuentasIngresosGastos writes to the income
            // and expense rows. With 0, they start the new year from nothing.
            porCentro.Cols.Saldo_00 = 0;
            // This has to come after InicializarCatalogo. In the other order, the fold would add
            // January back, leaving ventas at -1500.25 instead of 0.
            Assert.True(porCentro.ActualizaCuentasIngresosGastos(), porCentro.MsgError);
            // ActualizaUtilidad reads ID, Centro_Costo and Monto and adds Monto to that one centre
            // row's opening: -200 + -1100.25 = -1300.25.
            porCentro.Cols = new TRegCatalogoXCentroCosto { ID = utilidades, Centro_Costo = centro, Monto = utilidad };
            Assert.True(porCentro.ActualizaUtilidad(), porCentro.MsgError);
            // Nothing is folded on the catalogue side here, so caja keeps its opening of 50 there,
            // while its centre row shows 1150.25.
            var cat = new TCatalogo(Db.Conexion());
            cat.Cols = new TRegCatalogo { Empresa = empresa, Saldo_00 = 0 };
            Assert.True(cat.ActualizaCuentasIngresosGastos(), cat.MsgError);
            // For the catalogue account, Total plays the part that Monto plays per centre.
            cat.Cols = new TRegCatalogo { ID = utilidades, Total = utilidad };
            Assert.True(cat.ActualizaUtilidad(), cat.MsgError);

            // Catalogue openings after the close: income and expense are 0, caja is untouched at
            // 50, and utilidades is -200 - 1100.25.
            Assert.Equal(new[] { 0m, 0m, 50m, -1300.25m }, new[] { ventas, gastos, caja, utilidades }.Select(id => Saldo("catalogo", id)));
            Assert.Equal(new[] { 0m, 1150.25m, -1300.25m }, new[] { ventas, caja, utilidades }.Select(id => Saldo("catalogo_x_centro_costo", id, "saldo_00", centro)));
            // After the fold, no centre row of the company keeps a January balance.
            Assert.Equal(0L, Db.Valor("select count(*) from catalogo_x_centro_costo where empresa = $1 and saldo_01 <> 0", empresa));
        }

        [Fact]
        public void El_cierre_toma_solo_las_cuentas_activas_de_ingresos_y_gastos_con_movimiento()
        {
            // otra is a second company whose accounts and subtypes must stay out of the first
            // company's close.
            int empresa = Db.NuevaEmpresa(), otra = Db.NuevaEmpresa();
            // Types 3, 4, 6, 7 and 8 are taken. January is set to the type number and December to
            // 1, so every year sum here is nonzero.
            var tomadas = new[] { 3, 4, 6, 7, 8 }.Select(tipo => Cuenta(empresa, Subtipo(empresa, tipo), 0, tipo, 1)).ToList();
            int conApertura = Cuenta(empresa, Subtipo(empresa, 4), 999, 10, 0);             // Saldo_00 is not part of the year
            tomadas.Add(conApertura);
            // Types 1, 2 and 5 are left out even though they have movement.
            foreach (int tipo in new[] { 1, 2, 5 }) Cuenta(empresa, Subtipo(empresa, tipo), 0, 100, 0);
            Cuenta(empresa, Subtipo(empresa, 4), 0, 100, 0, estado: 0);                       // inactive
            Cuenta(empresa, Subtipo(empresa, 6), 999, 100, -100);                             // the year adds to zero
            Cuenta(empresa, Subtipo(otra, 4), 0, 100, 0);                                     // a subtype of another company
            Cuenta(otra, Subtipo(otra, 4), 0, 100, 0);

            var cierre = new TCierreFiscal(Db.Conexion()) { Cols = new TRegCierreFiscal { Empresa = empresa, PeriodoIni = Ini } };
            Assert.True(cierre.GuardarDesdeCatalogo(), cierre.MsgError);
            Assert.True(cierre.Listar(new ParamFilter { Empresa = empresa }), cierre.MsgError);
            Assert.Equal(tomadas.OrderBy(id => id), cierre.ColsList.Select(c => c.cuenta).OrderBy(id => id));
            // Every listed row carries the PeriodoIni given in Cols.
            Assert.All(cierre.ColsList, c => Assert.Equal(Ini, c.PeriodoIni));
            // The amount is 10 from January plus 0 from December.
            Assert.Equal(10m, cierre.ColsList.Single(c => c.cuenta == conApertura).Monto1);
            Assert.False(cierre.GuardarDesdeCatalogo());                                        // the same year again is refused
            Assert.NotEqual("", cierre.MsgError);
            // The other company gets no close rows even though its account has movement.
            Assert.Equal(0L, Db.Valor("select count(*) from cierrefiscal where empresa = $1", otra));
        }

        [Fact]
        public void El_cierre_se_ajusta_a_mano()
        {
            int empresa = Db.NuevaEmpresa();
            var cierre = new TCierreFiscal(Db.Conexion());
            // The key is company, period and account. A second Guardar with the same three fails
            // and sets MsgError, while changing only the account succeeds.
            cierre.Cols = new TRegCierreFiscal { Empresa = empresa, PeriodoIni = Ini, cuenta = 77, Monto1 = 10.5m, Monto2 = -10.5m, Fecha_Actualizacion = new DateTime(2024, 1, 15) };
            Assert.True(cierre.Guardar(), cierre.MsgError);
            Assert.False(cierre.Guardar());
            Assert.NotEqual("", cierre.MsgError);
            cierre.Cols.cuenta = 78;
            Assert.True(cierre.Guardar(), cierre.MsgError);

            // Modificar finds the row by company, period and account and overwrites both amounts
            // and the date.
            cierre.Cols = new TRegCierreFiscal { Empresa = empresa, PeriodoIni = Ini, cuenta = 77, Monto1 = 12, Monto2 = -12, Fecha_Actualizacion = new DateTime(2024, 2, 1) };
            Assert.True(cierre.Modificar(), cierre.MsgError);
            // ListKey needs only the key fields and fills the rest of Cols from the stored row.
            cierre.Cols = new TRegCierreFiscal { Empresa = empresa, PeriodoIni = Ini, cuenta = 77 };
            Assert.True(cierre.ListKey(), cierre.MsgError);
            Assert.Equal((12m, -12m, new DateTime(2024, 2, 1)), (cierre.Cols.Monto1, cierre.Cols.Monto2, cierre.Cols.Fecha_Actualizacion));

            Assert.True(cierre.Listar(new ParamFilter { Empresa = empresa, CtaContable = 78 }), cierre.MsgError);
            Assert.Equal(10.5m, Assert.Single(cierre.ColsList).Monto1);
            // Listar returns false for a period that has no close rows.
            Assert.False(new TCierreFiscal(Db.Conexion()).Listar(new ParamFilter { Empresa = empresa, Fecha = new DateTime(2024, 1, 1) }));

            cierre.Cols = new TRegCierreFiscal { Empresa = empresa, PeriodoIni = Ini, cuenta = 77 };
            Assert.True(cierre.Eliminar(), cierre.MsgError);
            Assert.False(cierre.ListKey());
            Assert.True(cierre.Eliminar(), cierre.MsgError);                                     // nothing left to delete is no error
            // Next_Identity gives a positive number and can be called again on the same instance.
            Assert.True(cierre.Next_Identity() > 0, cierre.MsgError);
            Assert.True(cierre.Next_Identity() > 0, cierre.MsgError);   // a second call on the same instance
        }

        [Fact]
        public void La_utilidad_se_suma_a_la_apertura_de_una_sola_cuenta_en_cualquier_cultura()
        {
            int empresa = Db.NuevaEmpresa();
            // Two equity accounts and two centres all open at 1500, so an update that touches more
            // than one row would show up in the checks below.
            int utilidades = Cuenta(empresa, Subtipo(empresa, 2), 1500, 0, 0), otra = Cuenta(empresa, Subtipo(empresa, 2), 1500, 0, 0);
            int centro = Centro(empresa), otroCentro = Centro(empresa);
            PorCentro(empresa, utilidades, centro, 1500, 0);
            PorCentro(empresa, utilidades, otroCentro, 1500, 0);
            // The culture is switched to one that writes 250,50. The updates must still add
            // 250.50, and the finally block restores the previous culture.
            var cultura = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("es-CR");                               // a decimal comma
            try
            {
                // Additions build on each other: 1500 + 250.50 = 1750.50, then -1000 leaves
                // 750.50.
                var cat = new TCatalogo(Db.Conexion()) { Cols = new TRegCatalogo { ID = utilidades, Total = 250.50m } };
                Assert.True(cat.ActualizaUtilidad(), cat.MsgError);
                cat.Cols.Total = -1000;
                Assert.True(cat.ActualizaUtilidad(), cat.MsgError);
                var porCentro = new TCatalogoXCentroCosto(Db.Conexion()) { Cols = new TRegCatalogoXCentroCosto { ID = utilidades, Centro_Costo = centro, Monto = 250.50m } };
                // Only the (utilidades, centro) row changes: 1500 + 250.50 = 1750.50. The row at
                // the other centre stays at 1500.
                Assert.True(porCentro.ActualizaUtilidad(), porCentro.MsgError);
            }
            finally
            {
                CultureInfo.CurrentCulture = cultura;
            }
            Assert.Equal(750.50m, Saldo("catalogo", utilidades));
            Assert.Equal(1500m, Saldo("catalogo", otra));
            Assert.Equal(1750.50m, Saldo("catalogo_x_centro_costo", utilidades, "saldo_00", centro));
            Assert.Equal(1500m, Saldo("catalogo_x_centro_costo", utilidades, "saldo_00", otroCentro));
        }

        [Fact]
        public void Por_centro_solo_ingresos_y_gastos_de_la_empresa_vuelven_a_la_apertura_dada()
        {
            int empresa = Db.NuevaEmpresa(), otra = Db.NuevaEmpresa();
            int centro = Centro(empresa);
            // ventas gets rows at two centres (80 and 90), and caja is a type 1 account.
            // ventasOtra belongs to the second company but uses the first company's centre id.
            int ventas = Cuenta(empresa, Subtipo(empresa, 4), 0, 0, 0), caja = Cuenta(empresa, Subtipo(empresa, 1), 0, 0, 0);
            int ventasOtra = Cuenta(otra, Subtipo(otra, 4), 0, 0, 0);
            PorCentro(empresa, ventas, centro, 80, 5);
            PorCentro(empresa, ventas, Centro(empresa), 90, 0);
            PorCentro(empresa, caja, centro, 70, 5);
            PorCentro(otra, ventasOtra, centro, 60, 5);

            // Sets the opening of this company's income and expense centre rows to 3 and leaves
            // the monthly columns alone.
            var porCentro = new TCatalogoXCentroCosto(Db.Conexion()) { Cols = new TRegCatalogoXCentroCosto { Empresa = empresa, Saldo_00 = 3 } };
            Assert.True(porCentro.ActualizaCuentasIngresosGastos(), porCentro.MsgError);
            // Both ventas rows, one at each centre, become 3. array_agg returns the values as a
            // decimal array.
            Assert.Equal(new[] { 3m, 3m }, (decimal[])Db.Valor("select array_agg(saldo_00) from catalogo_x_centro_costo where id = $1", ventas));
            Assert.Equal(5m, Saldo("catalogo_x_centro_costo", ventas, "saldo_01", centro));
            Assert.Equal(70m, Saldo("catalogo_x_centro_costo", caja));
            Assert.Equal(60m, Saldo("catalogo_x_centro_costo", ventasOtra));

            porCentro.Cols.Empresa = otra;                                                         // the yearly roll-over, one company only
            Assert.True(porCentro.InicializarCatalogo(), porCentro.MsgError);
            // 60 + 5 = 65 with January cleared, on the second company's row only.
            Assert.Equal((65m, 0m), (Saldo("catalogo_x_centro_costo", ventasOtra), Saldo("catalogo_x_centro_costo", ventasOtra, "saldo_01")));
            Assert.Equal(70m, Saldo("catalogo_x_centro_costo", caja));
        }

        [Fact]
        public void Los_meses_cerrados_se_registran_consultan_modifican_y_reabren()
        {
            int empresa = Db.NuevaEmpresa();
            var marzo = new DateTime(2024, 3, 1);
            var meses = new TMesesCerrados(Db.Conexion());
            // The key is company and month. The other fields hold the close date, the user and two
            // timestamps.
            meses.Cols = new TRegMesesCerrados { Empresa = empresa, Periodo = marzo, Fecha_Cierre = new DateTime(2024, 4, 2), Usuario = "ana", Ultima_Modificacion = new DateTime(2024, 4, 2, 10, 30, 0), Fecha_Actualizacion = new DateTime(2024, 4, 2) };
            Assert.True(meses.Guardar(), meses.MsgError);
            Assert.False(meses.Guardar());                                                          // a month is closed once
            Assert.NotEqual("", meses.MsgError);
            // April is a new key, so this save succeeds.
            meses.Cols.Periodo = marzo.AddMonths(1);
            Assert.True(meses.Guardar(), meses.MsgError);

            // Modificar overwrites the March row's user and dates.
            meses.Cols = new TRegMesesCerrados { Empresa = empresa, Periodo = marzo, Fecha_Cierre = new DateTime(2024, 4, 5), Usuario = "luis", Ultima_Modificacion = new DateTime(2024, 4, 5, 8, 0, 0), Fecha_Actualizacion = new DateTime(2024, 4, 5) };
            Assert.True(meses.Modificar(), meses.MsgError);
            meses.Cols = new TRegMesesCerrados { Empresa = empresa, Periodo = marzo };
            Assert.True(meses.ListKey(), meses.MsgError);
            Assert.Equal(("luis", new DateTime(2024, 4, 5), new DateTime(2024, 4, 5, 8, 0, 0)), (meses.Cols.Usuario, meses.Cols.Fecha_Cierre, meses.Cols.Ultima_Modificacion));

            // Without Fecha, every closed month of the company is listed; with Fecha, only that
            // month.
            Assert.True(meses.MesesCerrados_Listar(new ParamFilter { Empresa = empresa }), meses.MsgError);
            Assert.Equal(2, meses.ColsList.Count);
            Assert.True(meses.MesesCerrados_Listar(new ParamFilter { Empresa = empresa, Fecha = marzo }), meses.MsgError);
            Assert.Equal(marzo, Assert.Single(meses.ColsList).Periodo);                              // the list is replaced, not added to

            meses.Cols = new TRegMesesCerrados { Empresa = empresa, Periodo = marzo };
            Assert.True(meses.Eliminar(), meses.MsgError);
            Assert.False(meses.ListKey());
            // Once the month is deleted, MesesCerrados_Listar finds nothing, returns false and
            // sets the fixed message checked below.
            Assert.False(meses.MesesCerrados_Listar(new ParamFilter { Empresa = empresa, Fecha = marzo }));
            Assert.Equal("No hay datos por mostrar", meses.MsgError);
        }

        [Fact]
        public void El_historico_se_guarda_consulta_ajusta_y_borra()
        {
            int empresa = Db.NuevaEmpresa();
            var ajuste = new DateTime(2024, 2, 1);

            var hist = new TCatalogoHist(Db.Conexion());
            // History rows are keyed by company, period start and end, and account.
            hist.Cols = new TRegCatalogoHist { Empresa = empresa, InicioPeriodo = Ini, FinPeriodo = Fin, Cuenta = 501, Saldo_00 = 5, Saldo_01 = 100, Saldo_12 = 12, Fecha_Actualizacion = ajuste };
            Assert.True(hist.Guardar(), hist.MsgError);
            Assert.False(hist.Guardar());
            hist.Cols.Cuenta = 502;
            Assert.True(hist.Guardar(), hist.MsgError);
            // Modificar writes every balance column from Cols, so Saldo_12, left unset here, goes
            // from 12 to 0.
            hist.Cols = new TRegCatalogoHist { Empresa = empresa, InicioPeriodo = Ini, FinPeriodo = Fin, Cuenta = 501, Saldo_00 = 6, Saldo_01 = 110, Fecha_Actualizacion = ajuste };
            Assert.True(hist.Modificar(), hist.MsgError);
            hist.Cols = new TRegCatalogoHist { Empresa = empresa, InicioPeriodo = Ini, FinPeriodo = Fin, Cuenta = 501 };
            Assert.True(hist.ListKey(), hist.MsgError);
            Assert.Equal((6m, 110m, 0m, ajuste), (hist.Cols.Saldo_00, hist.Cols.Saldo_01, hist.Cols.Saldo_12, hist.Cols.Fecha_Actualizacion));
            Assert.True(hist.Listar(new ParamFilter { Empresa = empresa }), hist.MsgError);
            Assert.Equal(2, hist.ColsList.Count);
            // The account filter here is Cuenta as text, unlike the numeric CtaContable used for
            // the close and the budget.
            Assert.True(hist.Listar(new ParamFilter { Empresa = empresa, Cuenta = "502" }), hist.MsgError);
            Assert.Equal(502, Assert.Single(hist.ColsList).Cuenta);                                  // a second listing replaces the first
            // Eliminar works on the key still held in Cols, and the ListKey that follows no longer
            // finds it.
            Assert.True(hist.Eliminar(), hist.MsgError);
            Assert.False(hist.ListKey());
            Assert.True(hist.Next_Identity() > 0, hist.MsgError);
            Assert.True(hist.Next_Identity() > 0, hist.MsgError);   // a second call on the same instance

            var histCentro = new TCatalogoxCentroCostoHist(Db.Conexion());
            // Centre history is keyed by company, period, account ID and centre. The second
            // Guardar differs only in the centre.
            histCentro.Cols = new TRegCatalogoxCentroCostoHist { Empresa = empresa, InicioPeriodo = Ini, FinPeriodo = Fin, ID = 501, Centro_Costo = 9, Saldo_00 = 5, Saldo_06 = 60, Fecha_Actualizacion = ajuste };
            Assert.True(histCentro.Guardar(), histCentro.MsgError);
            Assert.False(histCentro.Guardar());
            histCentro.Cols.Centro_Costo = 10;
            Assert.True(histCentro.Guardar(), histCentro.MsgError);
            // Saldo_00 is left unset, so Modificar stores 0 there, and Saldo_06 becomes 66.
            histCentro.Cols = new TRegCatalogoxCentroCostoHist { Empresa = empresa, InicioPeriodo = Ini, FinPeriodo = Fin, ID = 501, Centro_Costo = 9, Saldo_06 = 66, Fecha_Actualizacion = ajuste };
            Assert.True(histCentro.Modificar(), histCentro.MsgError);
            histCentro.Cols = new TRegCatalogoxCentroCostoHist { Empresa = empresa, InicioPeriodo = Ini.AddHours(9), FinPeriodo = Fin, ID = 501, Centro_Costo = 9 };
            Assert.True(histCentro.ListKey(), histCentro.MsgError);                                  // the period is matched by its date
            Assert.Equal((0m, 66m), (histCentro.Cols.Saldo_00, histCentro.Cols.Saldo_06));
            // Listing by centre returns only that centre's rows.
            Assert.True(histCentro.Listar(new ParamFilter { Empresa = empresa, Centro_Costo = 10 }), histCentro.MsgError);
            Assert.Equal(10, Assert.Single(histCentro.ColsList).Centro_Costo);
            Assert.True(histCentro.Listar(new ParamFilter { Empresa = empresa, Centro_Costo = 9 }), histCentro.MsgError);
            Assert.Equal(9, Assert.Single(histCentro.ColsList).Centro_Costo);
            // Before Eliminar, the key is set back to centre 9 and the plain start date with no
            // hours.
            histCentro.Cols.Centro_Costo = 9;
            histCentro.Cols.InicioPeriodo = Ini;
            Assert.True(histCentro.Eliminar(), histCentro.MsgError);
            Assert.False(histCentro.ListKey());
            // After the delete, a fresh instance finds nothing at centre 9.
            Assert.False(new TCatalogoxCentroCostoHist(Db.Conexion()).Listar(new ParamFilter { Empresa = empresa, Centro_Costo = 9 }));
            Assert.True(histCentro.Next_Identity() > 0, histCentro.MsgError);
            Assert.True(histCentro.Next_Identity() > 0, histCentro.MsgError);   // a second call on the same instance

            var histPres = new TPresupuestoHist(Db.Conexion());
            // Budget history is keyed by company, period, account and centre.
            histPres.Cols = new TRegPresupuestoHist { Empresa = empresa, InicioPeriodo = Ini, FinPeriodo = Fin, Cuenta = 501, Centro_Costo = 9, Saldo_01 = 1200, Fecha_Actualizacion = ajuste };
            Assert.True(histPres.Guardar(), histPres.MsgError);
            Assert.False(histPres.Guardar());
            histPres.Cols.Cuenta = 502;
            Assert.True(histPres.Guardar(), histPres.MsgError);
            // Saldo_01 changes from 1200 to 1300 and Saldo_12 from unset to 7.
            histPres.Cols = new TRegPresupuestoHist { Empresa = empresa, InicioPeriodo = Ini, FinPeriodo = Fin, Cuenta = 501, Centro_Costo = 9, Saldo_01 = 1300, Saldo_12 = 7, Fecha_Actualizacion = ajuste };
            Assert.True(histPres.Modificar(), histPres.MsgError);
            histPres.Cols = new TRegPresupuestoHist { Empresa = empresa, InicioPeriodo = Ini.AddHours(9), FinPeriodo = Fin, Cuenta = 501, Centro_Costo = 9 };
            Assert.True(histPres.ListKey(), histPres.MsgError);
            Assert.Equal((1300m, 7m), (histPres.Cols.Saldo_01, histPres.Cols.Saldo_12));
            // CtaContable, alone or together with Centro_Costo, narrows the list. Each account has
            // one centre here, so both calls return a single row.
            Assert.True(histPres.Listar(new ParamFilter { Empresa = empresa, CtaContable = 502, Centro_Costo = 9 }), histPres.MsgError);
            Assert.Equal(1200m, Assert.Single(histPres.ColsList).Saldo_01);
            Assert.True(histPres.Listar(new ParamFilter { Empresa = empresa, CtaContable = 501 }), histPres.MsgError);
            Assert.Equal(1300m, Assert.Single(histPres.ColsList).Saldo_01);
            histPres.Cols = new TRegPresupuestoHist { Empresa = empresa, InicioPeriodo = Ini, FinPeriodo = Fin, Cuenta = 501, Centro_Costo = 9 };
            Assert.True(histPres.Eliminar(), histPres.MsgError);
            Assert.False(histPres.ListKey());
            Assert.False(new TPresupuestoHist(Db.Conexion()).Listar(new ParamFilter { Empresa = empresa, CtaContable = 501 }));
            Assert.True(histPres.Next_Identity() > 0, histPres.MsgError);
            Assert.True(histPres.Next_Identity() > 0, histPres.MsgError);   // a second call on the same instance
        }

        [Fact]
        public void La_tabla_de_saldos_compara_lo_real_del_periodo_con_su_presupuesto()
        {
            int empresa = Db.NuevaEmpresa();
            var hist = new TCatalogoHist(Db.Conexion());
            // Actual figures: opening 100, January 1500, February 200. The account history row has
            // no centre, so the same actual figures apply to any centre.
            hist.Cols = new TRegCatalogoHist { Empresa = empresa, InicioPeriodo = Ini, FinPeriodo = Fin, Cuenta = 501, Saldo_00 = 100, Saldo_01 = 1500, Saldo_02 = 200, Fecha_Actualizacion = DateTime.Today };
            Assert.True(hist.Guardar(), hist.MsgError);
            var pres = new TPresupuestoHist(Db.Conexion());
            // Budget at centre 9 is 1200 and 250. A second row at centre 10 then changes January
            // to 999 and keeps 250.
            pres.Cols = new TRegPresupuestoHist { Empresa = empresa, InicioPeriodo = Ini, FinPeriodo = Fin, Cuenta = 501, Centro_Costo = 9, Saldo_01 = 1200, Saldo_02 = 250, Fecha_Actualizacion = DateTime.Today };
            Assert.True(pres.Guardar(), pres.MsgError);
            pres.Cols.Centro_Costo = 10;
            pres.Cols.Saldo_01 = 999;
            Assert.True(pres.Guardar(), pres.MsgError);

            var filtro = new ParamFilter { Empresa = empresa, CtaContable = 501, Centro_Costo = 9, FechaDesde = Ini, FechaHasta = Fin };
            // Produces three rows in order: actual, budget, and actual minus budget. Each row has
            // a Total over its columns.
            Assert.True(hist.ListarTablaSaldos(filtro), hist.MsgError);
            // Actual total is 100 + 1500 + 200 = 1800. The budget has no opening, so its total is
            // 1200 + 250 = 1450. The differences are 100, 1500 - 1200 = 300 and 200 - 250 = -50,
            // for a total of 350. The 999 budgeted at centre 10 is not mixed in.
            Assert.Equal(new[] { ("Monto", 100m, 1500m, 200m, 1800m), ("Presupuesto", 0m, 1200m, 250m, 1450m), ("Diferencia", 100m, 300m, -50m, 350m) },
                         hist.ColsList.Select(c => (c.ColumnaNombre, c.Saldo_00, c.Saldo_01, c.Saldo_02, c.Total)));

            var sinPresupuesto = new TCatalogoHist(Db.Conexion());                                  // a cost centre with no budget
            filtro.Centro_Costo = 11;
            // Centre 11 has no budget, so the budget row is all zero and the difference equals the
            // actual 1800.
            Assert.True(sinPresupuesto.ListarTablaSaldos(filtro), sinPresupuesto.MsgError);
            Assert.Equal(new[] { 1800m, 0m, 1800m }, sinPresupuesto.ColsList.Select(c => c.Total));

            filtro.FechaHasta = new DateTime(2023, 6, 30);                                         // another period
            // No stored period ends on this date, and the call returns false.
            Assert.False(new TCatalogoHist(Db.Conexion()).ListarTablaSaldos(filtro));
        }
    }
}
