/*
 * Exercises the account data classes against a live database. Most tests take a fresh company
 * number from Db.NuevaEmpresa and build rows through the Subtipo and Cuenta helpers. They then
 * check saving, reading by key, listing with ParamFilter, modifying and deleting. Each class
 * instance keeps one current record in Cols, which key reads overwrite, and a list in ColsList
 * that the listing calls fill. A call that fails returns false and leaves a message in MsgError,
 * and an empty result gives "No hay datos por mostrar". Where a second company is needed the test
 * uses its number plus one, which the step of two in Db keeps apart from other tests.
 */
using WELVAVEX.Contabilidad;
using Xunit;

namespace WELVAVEX.Contabilidad.Tests
{
    /// <summary>Accounts: subtypes, the chart and its balances, entry types and their parameters, restrictions, reconciliation modules.</summary>
    public class CuentasTests
    {
        /// <summary>Saves a subtype through TSubTiposCuentas and returns the ID that the database gave it.</summary>
        private static int Subtipo(int empresa, int tipo, string nombre)
        {
            var sub = new TSubTiposCuentas(Db.Conexion());
            // OrdenadoX copies the type and OrdenFiscal is 10 plus the type, so a subtype of type
            // 4 reads back with 4 and 14.
            sub.Cols = new TRegSubTiposCuentas { Tipo = tipo, Empresa = empresa, Nombre = nombre, OrdenadoX = tipo, OrdenFiscal = 10 + tipo, Usuario_Modifica = "ana" };
            Assert.True(sub.Guardar(), sub.MsgError);
            // The new ID is found again by listing on company and name. Assert.Single makes the
            // helper fail if a test gives two subtypes of one company the same name.
            Assert.True(sub.Listar(new ParamFilter { Empresa = empresa, Nombre = nombre }), sub.MsgError);
            return Assert.Single(sub.ColsList).ID;
        }

        /// <summary>Saves an account through TCatalogo and reads it back by its code.</summary>
        private static TRegCatalogo Cuenta(int empresa, string cuenta, int tipo, string padres = "", int estado = 1)
        {
            var cat = new TCatalogo(Db.Conexion());
            // Nivel is the number of dash-separated parts of the code, so "1-01-001" gives 3.
            // CuentaSAP is "SAP" plus the code, so account "1" reads back as "SAP1".
            cat.Cols = new TRegCatalogo { Empresa = empresa, Cuenta = cuenta, Nombre = "Cuenta " + cuenta, Padres = padres, Tipo = tipo, Nivel = cuenta.Split('-').Length, Estado = estado, CuentaSAP = "SAP" + cuenta, Usuario_Modifica = "ana" };
            Assert.True(cat.Guardar(), cat.MsgError);
            // ListKeyCuenta looks the account up by the company and code in Cols and fills Cols
            // with the stored row, including the ID that callers use to build paths.
            Assert.True(cat.ListKeyCuenta(), cat.MsgError);
            return cat.Cols;
        }

        /// <summary>
        /// Pads an ID to six digits for Padres paths, so 42 becomes "000042". A child's path is its
        /// parent's path followed by its own six digits.
        /// </summary>
        private static string Seis(int id) => id.ToString().PadLeft(6, '0');

        [Fact]
        public void Los_subtipos_se_guardan_leen_listan_modifican_y_eliminan()
        {
            int empresa = Db.NuevaEmpresa();
            int id = Subtipo(empresa, 4, "Ingresos");
            var sub = new TSubTiposCuentas(Db.Conexion());
            // A fresh instance already has a Cols record, so only the ID needs setting before
            // ListKey.
            sub.Cols.ID = id;
            Assert.True(sub.ListKey(), sub.MsgError);
            Assert.Equal((4, empresa, "Ingresos", 4, 14, "ana"), (sub.Cols.Tipo, sub.Cols.Empresa, sub.Cols.Nombre, sub.Cols.OrdenadoX, sub.Cols.OrdenFiscal, sub.Cols.Usuario_Modifica));

            sub.Cols.Nombre = "Ingresos operativos";
            sub.Cols.OrdenFiscal = 40;
            sub.Cols.Usuario_Modifica = "luis";
            Assert.True(sub.Modificar(), sub.MsgError);
            // Cols is replaced so that ListKeyEmpresa works from ID and company alone, and the
            // checked values come from the database rather than from the edited record.
            sub.Cols = new TRegSubTiposCuentas { ID = id, Empresa = empresa };
            Assert.True(sub.ListKeyEmpresa(), sub.MsgError);
            Assert.Equal(("Ingresos operativos", 40, "luis"), (sub.Cols.Nombre, sub.Cols.OrdenFiscal, sub.Cols.Usuario_Modifica));
            sub.Cols.Empresa = empresa + 1;                      // the ID of another company is not found
            Assert.False(sub.ListKeyEmpresa());

            // Eliminar runs on whatever Cols holds after the failed lookup. The subtype is gone
            // afterwards, so reading by ID and listing the company both fail.
            Assert.True(sub.Eliminar(), sub.MsgError);
            Assert.False(sub.ListKey());
            Assert.False(sub.Listar(new ParamFilter { Empresa = empresa }));
            Assert.Equal("No hay datos por mostrar", sub.MsgError);
            // Next_Identity needs no record in Cols and gives a positive number that rises from
            // one call to the next.
            int n = sub.Next_Identity();
            Assert.True(n > 0);
            Assert.True(sub.Next_Identity() > n);               // a second call on the same instance
        }

        [Fact]
        public void Listar_subtipos_filtra_por_intTipo_y_los_demas_filtros_se_suman()
        {
            int empresa = Db.NuevaEmpresa();
            int activo = Subtipo(empresa, 1, "Activo");
            int ingreso = Subtipo(empresa, 4, "Ingresos");
            Subtipo(empresa, 4, "Otros ingresos");
            // The same name in the neighbouring company must not show up in this company's
            // listings.
            Subtipo(empresa + 1, 4, "Ingresos");                 // another company

            var sub = new TSubTiposCuentas(Db.Conexion());
            // intTipo keeps only subtypes of type 4: two of the three rows in the company, since
            // "Activo" is type 1.
            Assert.True(sub.Listar(new ParamFilter { Empresa = empresa, intTipo = 4 }), sub.MsgError);
            Assert.Equal(new[] { "Ingresos", "Otros ingresos" }, sub.ColsList.Select(s => s.Nombre).OrderBy(s => s));
            Assert.All(sub.ColsList, s => Assert.Equal(4, s.Tipo));

            Assert.True(sub.Listar(new ParamFilter { Empresa = empresa }), sub.MsgError);
            Assert.Equal(3, sub.ColsList.Count);
            // With Id and intTipo but no company, the row is still found, and it belongs to the
            // test's company.
            Assert.True(sub.Listar(new ParamFilter { Id = ingreso, intTipo = 4 }), sub.MsgError);
            Assert.Equal(empresa, Assert.Single(sub.ColsList).Empresa);
            // The Id of the type-1 subtype combined with intTipo 4 matches nothing, because both
            // filters apply at once.
            Assert.False(sub.Listar(new ParamFilter { Id = activo, intTipo = 4 }));
            // "Activo" exists in the company, but only as type 1, so the name and type filters
            // together find nothing.
            Assert.False(sub.Listar(new ParamFilter { Empresa = empresa, intTipo = 4, Nombre = "Activo" }));
        }

        [Fact]
        public void El_catalogo_guarda_lee_lista_modifica_y_elimina_cuentas()
        {
            int empresa = Db.NuevaEmpresa();
            var cat = new TCatalogo(Db.Conexion());
            // Next_Identity is called before any row exists for the company.
            int siguiente = cat.Next_Identity();
            Assert.True(siguiente > 0, cat.MsgError);
            Assert.True(cat.Next_Identity() > siguiente);        // a second call on the same instance

            // The parent, then its path (Padres: the ids of the branch, six digits each) once its ID is known.
            var padre = Cuenta(empresa, "1", 5);
            // The parent's path is its own ID in six digits. It can only be built once Cuenta has
            // read that ID back, which is why Modificar follows the save.
            string ruta = Seis(padre.ID);
            cat.Cols = padre;
            cat.Cols.Padres = ruta;
            // Modificar writes the whole record: the path, the opening balance in Saldo_00 and the
            // update date, all of which are read back later.
            cat.Cols.Saldo_00 = 1500m;
            cat.Cols.Fecha_Actualizacion = new DateTime(2024, 3, 5);
            Assert.True(cat.Modificar(), cat.MsgError);

            // The child: its parent's code, then its own path, which must be free.
            Assert.Equal("1", cat.PadreCta("1-01"));
            // The child is saved with only the parent's path. Its own six digits are appended once
            // its ID is known.
            var hijo = Cuenta(empresa, "1-01", 5, ruta);
            // CuentaDetalle is true while the child's stored path is just ruta, and false once its
            // own digits have been added.
            Assert.True(cat.CuentaDetalle(empresa, hijo.ID, ruta));
            cat.Cols = hijo;
            cat.Cols.Padres = ruta + Seis(hijo.ID);
            Assert.True(cat.Modificar(), cat.MsgError);
            Assert.False(cat.CuentaDetalle(empresa, hijo.ID, ruta));
            // MsgError stays empty on this false, so it is a plain answer and not a failure.
            Assert.Equal("", cat.MsgError);

            // TieneHijosCuenta finds the child, whose path starts with ruta. Once the child is
            // deleted it is false, even though the parent's own path is still ruta.
            Assert.True(cat.TieneHijosCuenta(empresa, ruta), cat.MsgError);
            // ListarHijosCuenta by code returns the account itself together with its descendants.
            Assert.True(cat.ListarHijosCuenta(empresa, "1"), cat.MsgError);
            Assert.Equal(new[] { "1", "1-01" }, cat.ColsList.Select(c => c.Cuenta).OrderBy(c => c));

            // A new Cols with only company and ID, so every asserted value comes from the stored
            // row.
            cat.Cols = new TRegCatalogo { Empresa = empresa, ID = padre.ID };
            Assert.True(cat.ListKey(), cat.MsgError);
            // The values written by Modificar come back, together with the SAP code from the
            // original save.
            Assert.Equal(("1", ruta, 1500m, new DateTime(2024, 3, 5), "SAP1"), (cat.Cols.Cuenta, cat.Cols.Padres, cat.Cols.Saldo_00, cat.Cols.Fecha_Actualizacion, cat.Cols.CuentaSAP));

            // ModificarCatTipo: the type of the whole branch, or name, state and SAP code of one account.
            cat.Cols = new TRegCatalogo { Empresa = empresa, Cuenta = "1", Tipo = 7, CambiaTipo = true, Usuario_Modifica = "eva" };
            // With CambiaTipo set and a code given, the type goes to the account and its whole
            // branch, so both accounts end up as type 7.
            Assert.True(cat.ModificarCatTipo(), cat.MsgError);
            cat.Cols = new TRegCatalogo { Empresa = empresa, ID = hijo.ID, Nombre = "Caja", Estado = 0, CuentaSAP = "SAP-CAJA", Tipo = 9, Usuario_Modifica = "eva" };
            // Without CambiaTipo, ModificarCatTipo changes the name, state, SAP code and user of
            // one account by ID. The Tipo of 9 passed here is not stored, and the account still
            // reads type 7.
            Assert.True(cat.ModificarCatTipo(), cat.MsgError);
            // In the chart listing, TipoDoc filters on the account type.
            Assert.True(cat.Listar(new ParamFilter { Empresa = empresa, TipoDoc = 7 }), cat.MsgError);
            Assert.Equal(2, cat.ColsList.Count);
            var caja = cat.ColsList.Single(c => c.ID == hijo.ID);
            Assert.Equal(("Caja", 0, "SAP-CAJA", 7, "eva"), (caja.Nombre, caja.Estado, caja.CuentaSAP, caja.Tipo, caja.Usuario_Modifica));

            cat.Cols = new TRegCatalogo { Empresa = empresa, ID = padre.ID, Usuario_Modifica = "leo" };
            // ModificarUsuario changes only the modifying user. The name and the opening balance
            // of 1500 stay as they were.
            Assert.True(cat.ModificarUsuario(), cat.MsgError);
            Assert.True(cat.Listar(new ParamFilter { Empresa = empresa, Cuenta = "1" }), cat.MsgError);
            Assert.Equal(("leo", "Cuenta 1", 1500m), (cat.ColsList[0].Usuario_Modifica, cat.ColsList[0].Nombre, cat.ColsList[0].Saldo_00));

            cat.Cols = new TRegCatalogo { Empresa = empresa, ID = hijo.ID };
            // The child is deleted first. Afterwards the branch check on ruta is false.
            Assert.True(cat.Eliminar(), cat.MsgError);
            Assert.False(cat.TieneHijosCuenta(empresa, ruta));   // the parent's own row alone is no child
            // Cols is reused with the parent's ID to delete the parent.
            cat.Cols.ID = padre.ID;
            Assert.True(cat.Eliminar(), cat.MsgError);
            // After deletion, ListKey fails with the no-data message rather than an error text.
            Assert.False(cat.ListKey());
            Assert.Equal("No hay datos por mostrar", cat.MsgError);
        }

        [Fact]
        public void El_catalogo_respeta_ramas_codigos_y_filtros()
        {
            var cat = new TCatalogo(Db.Conexion());
            // PadreCta drops the last dash-separated part, so "1-01-003" gives "1-01". A code
            // without a dash, or an empty code, has no parent and gives "".
            Assert.Equal(("1-01", "", ""), (cat.PadreCta("1-01-003"), cat.PadreCta("4"), cat.PadreCta("")));

            int empresa = Db.NuevaEmpresa();
            Cuenta(empresa, "1", 1);
            Cuenta(empresa, "1-01", 1);
            Cuenta(empresa, "1-01-001", 1);
            Cuenta(empresa, "2-01", 1);
            // The same code in the neighbouring company must stay out of every result below.
            Cuenta(empresa + 1, "1-01", 1);                      // the same code in another company

            // These accounts were saved with empty paths, yet the branch of "1-01" is still found.
            // It holds "1-01" and "1-01-001", but not "1" or "2-01".
            Assert.True(cat.ListarHijosCuenta(empresa, "1-01"), cat.MsgError);
            Assert.Equal(new[] { "1-01", "1-01-001" }, cat.ColsList.Select(c => c.Cuenta).OrderBy(c => c));

            // Changing the type of branch 1-01 leaves its parent, branch 2 and the other company alone.
            cat.Cols = new TRegCatalogo { Empresa = empresa, Cuenta = "1-01", Tipo = 3, CambiaTipo = true };
            // The branch change reaches only "1-01" and "1-01-001". The type-3 listing shows
            // exactly those two.
            Assert.True(cat.ModificarCatTipo(), cat.MsgError);
            Assert.True(cat.Listar(new ParamFilter { Empresa = empresa, TipoDoc = 3 }), cat.MsgError);
            Assert.Equal(new[] { "1-01", "1-01-001" }, cat.ColsList.Select(c => c.Cuenta).OrderBy(c => c));
            cat.Cols = new TRegCatalogo { Empresa = empresa + 1, Cuenta = "1-01" };
            // The neighbouring company's "1-01" keeps type 1.
            Assert.True(cat.ListKeyCuenta(), cat.MsgError);
            Assert.Equal(1, cat.Cols.Tipo);

            // A code filter and a type filter together: "1-01" is now type 3, so TipoDoc 1 finds
            // nothing.
            Assert.False(cat.Listar(new ParamFilter { Empresa = empresa, Cuenta = "1-01", TipoDoc = 1 }));
            Assert.Equal("No hay datos por mostrar", cat.MsgError);
            // There is no account "3" in the company, so its branch is empty.
            Assert.False(cat.ListarHijosCuenta(empresa, "3"));
            cat.Cols = new TRegCatalogo { Empresa = empresa, Cuenta = "9" };
            Assert.False(cat.ListKeyCuenta());
        }

        [Fact]
        public void Los_saldos_del_mes_se_reemplazan_y_se_listan_las_cuentas_de_ingresos_y_gastos()
        {
            int empresa = Db.NuevaEmpresa();
            int ingresos = Subtipo(empresa, 4, "Ingresos");
            // Here the account's Tipo holds a subtype ID. That is how CuentasIngresosGastos tells
            // income and expense accounts apart, as the next test shows.
            var venta = Cuenta(empresa, "4-01", ingresos);
            var cat = new TCatalogo(Db.Conexion());
            cat.Cols = venta;
            // ModificarMontoCuenta sets one month column of the account in Cols: month 1 goes to
            // Saldo_01 and month 12 to Saldo_12.
            Assert.True(cat.ModificarMontoCuenta(1, 100m), cat.MsgError);
            Assert.True(cat.ModificarMontoCuenta(3, 250.50m), cat.MsgError);
            // Month 3 ends at 300.25, not 250.50 + 300.25 = 550.75.
            Assert.True(cat.ModificarMontoCuenta(3, 300.25m), cat.MsgError);   // replaced, not added
            Assert.True(cat.ModificarMontoCuenta(12, -40m), cat.MsgError);
            // Month 13 has no column, so the call fails and leaves a message.
            Assert.False(cat.ModificarMontoCuenta(13, 5m));                   // no month column: nothing to set
            Assert.NotEqual("", cat.MsgError);

            // Cols still holds the account's ID and company, so ListKey reads the row back.
            // Saldo_00 and the untouched months read 0.
            Assert.True(cat.ListKey(), cat.MsgError);
            Assert.Equal((0m, 100m, 0m, 300.25m, -40m), (cat.Cols.Saldo_00, cat.Cols.Saldo_01, cat.Cols.Saldo_02, cat.Cols.Saldo_03, cat.Cols.Saldo_12));

            cat.Cols = new TRegCatalogo { Empresa = empresa };
            // Only the company is set. The one income account comes back with its month balances.
            Assert.True(cat.CuentasIngresosGastos(), cat.MsgError);
            var fila = Assert.Single(cat.ColsList);
            Assert.Equal(("4-01", 300.25m), (fila.Cuenta, fila.Saldo_03));
        }

        [Fact]
        public void Ingresos_y_gastos_solo_cuentas_activas_de_esos_subtipos_con_movimiento()
        {
            int empresa = Db.NuevaEmpresa();
            var cat = new TCatalogo(Db.Conexion());
            cat.Cols = new TRegCatalogo { Empresa = empresa };
            // A company with no accounts gives false with the no-data message.
            Assert.False(cat.CuentasIngresosGastos());
            Assert.Equal("No hay datos por mostrar", cat.MsgError);

            int activo = Subtipo(empresa, 1, "Activo");
            int gastos = Subtipo(empresa, 6, "Gastos");
            int costos = Subtipo(empresa, 8, "Costos");
            int ajeno = Subtipo(empresa + 1, 7, "Gastos");     // a subtype of another company
            // Uses a new instance for each write, so the Cols of cat is never touched. Each call
            // writes one month of one account.
            void Mueve(TRegCatalogo c, int mes, decimal monto)
            {
                var m = new TCatalogo(Db.Conexion()) { Cols = c };
                Assert.True(m.ModificarMontoCuenta(mes, monto), m.MsgError);
            }
            Mueve(Cuenta(empresa, "8-02", costos), 5, 10m);
            Mueve(Cuenta(empresa, "6-01", gastos), 2, 75m);
            // Its subtype is type 1, so despite the movement it must not be listed.
            Mueve(Cuenta(empresa, "1-01", activo), 2, 75m);      // an asset subtype
            // State 0 keeps it out of the listing although it has movement.
            Mueve(Cuenta(empresa, "6-02", gastos, estado: 0), 2, 75m);   // inactive
            // Its subtype belongs to the neighbouring company, and the account is left out.
            Mueve(Cuenta(empresa, "7-01", ajeno), 2, 75m);
            // 50 in January plus -50 in February sums to 0, and the account is left out. What
            // counts is the sum of the months, not whether any single month is non-zero.
            var cero = Cuenta(empresa, "6-03", gastos);           // the months add up to zero
            Mueve(cero, 1, 50m);
            Mueve(cero, 2, -50m);
            // Only Saldo_00 is set, to 900. The account is left out, so the opening balance does
            // not count as movement.
            var apertura = Cuenta(empresa, "6-04", gastos);       // only an opening balance
            apertura.Saldo_00 = 900m;
            Assert.True(new TCatalogo(Db.Conexion()) { Cols = apertura }.Modificar());

            Assert.True(cat.CuentasIngresosGastos(), cat.MsgError);
            // "8-02" was saved before "6-01" but is listed after it, so the result is in code
            // order.
            Assert.Equal(new[] { "6-01", "8-02" }, cat.ColsList.Select(c => c.Cuenta));
        }

        [Fact]
        public void Tipos_de_asiento_y_sus_parametros_se_guardan_leen_listan_modifican_y_eliminan()
        {
            int empresa = Db.NuevaEmpresa();
            var tipos = new TTipoAsientos(Db.Conexion());
            // TTipoAsientos takes its ID from the caller, and Next_Identity supplies it.
            int id = tipos.Next_Identity();
            Assert.True(id > 0, tipos.MsgError);
            tipos.Cols = new TRegTipoAsientos { ID = id, Empresa = empresa, Nombre = "DIA", Mensual = true, Auxiliar = false, Fecha_Actualizacion = new DateTime(2024, 3, 5), Usuario_Modifica = "ana" };
            Assert.True(tipos.Guardar(), tipos.MsgError);
            // Cols still holds the saved ID, so a second save is refused and leaves a message.
            Assert.False(tipos.Guardar());                      // the same ID again is refused
            Assert.NotEqual("", tipos.MsgError);
            int otro = tipos.Next_Identity();                   // a second call on the same instance
            var consecutivos = new TParametros(Db.Conexion());
            // Each of the two calls on the TParametros instance gives a number above the one last
            // given to the entry types.
            Assert.True(consecutivos.Next_Identity() > otro && consecutivos.Next_Identity() > otro + 1);
            tipos.Cols = new TRegTipoAsientos { ID = otro, Empresa = empresa, Nombre = "AJU", Auxiliar = true, Fecha_Actualizacion = new DateTime(2024, 3, 6), Usuario_Modifica = "ana" };
            Assert.True(tipos.Guardar(), tipos.MsgError);

            var par = new TParametros(Db.Conexion());
            // TipoAsiento points to the entry type's ID. The report fields are plain text that is
            // read back unchanged.
            par.Cols = new TRegParametros { Empresa = empresa, TipoAsiento = id, EstadAsienInterface = 2, CaractReport = "#", RepAsientos = "asientos.rpt", Fecha_Actualizacion = new DateTime(2024, 3, 5), Rep_BalanceSit = "balance.rpt", Rep_DiarioGral = "diario.rpt", Usuario_Modifica = "ana", Rep_AsientoDiario = "asiento.rpt", Rep_EstadoResult = "resultados.rpt" };
            Assert.True(par.Guardar(), par.MsgError);
            Assert.False(par.Guardar());                        // one row per company and entry type
            par.Cols.TipoAsiento = otro;
            par.Cols.EstadAsienInterface = 1;
            // Changing only the entry type makes a new key, so the second row is accepted.
            Assert.True(par.Guardar(), par.MsgError);

            tipos.Cols = new TRegTipoAsientos { ID = id, Empresa = empresa };
            Assert.True(tipos.ListKey(), tipos.MsgError);
            Assert.Equal(("DIA", true, false, new DateTime(2024, 3, 5), "ana"), (tipos.Cols.Nombre, tipos.Cols.Mensual, tipos.Cols.Auxiliar, tipos.Cols.Fecha_Actualizacion, tipos.Cols.Usuario_Modifica));
            Assert.True(tipos.Listar(new ParamFilter { Empresa = empresa }), tipos.MsgError);
            // The listing is ordered by name: "AJU" comes before "DIA" although "DIA" was saved
            // first.
            Assert.Equal(new[] { "AJU", "DIA" }, tipos.ColsList.Select(t => t.Nombre));   // ordered by name
            // In the parameters listing, TipoDoc filters on the entry type.
            Assert.True(par.Listar(new ParamFilter { Empresa = empresa, TipoDoc = otro }), par.MsgError);
            Assert.Equal(1, Assert.Single(par.ColsList).EstadAsienInterface);
            // ListKey reads by company and entry type.
            par.Cols = new TRegParametros { Empresa = empresa, TipoAsiento = id };
            Assert.True(par.ListKey(), par.MsgError);
            Assert.Equal((2, "#", "asientos.rpt", "balance.rpt", "diario.rpt", "asiento.rpt", "resultados.rpt"), (par.Cols.EstadAsienInterface, par.Cols.CaractReport, par.Cols.RepAsientos, par.Cols.Rep_BalanceSit, par.Cols.Rep_DiarioGral, par.Cols.Rep_AsientoDiario, par.Cols.Rep_EstadoResult));

            tipos.Cols.Nombre = "DIARIO";
            tipos.Cols.Mensual = false;
            tipos.Cols.Usuario_Modifica = "luis";
            Assert.True(tipos.Modificar(), tipos.MsgError);
            par.Cols.RepAsientos = "asientos2.rpt";
            par.Cols.EstadAsienInterface = 3;
            Assert.True(par.Modificar(), par.MsgError);
            // Listing entry types by Id alone finds the updated row.
            Assert.True(tipos.Listar(new ParamFilter { Id = id }), tipos.MsgError);
            Assert.Equal(("DIARIO", false, "luis"), (tipos.ColsList[0].Nombre, tipos.ColsList[0].Mensual, tipos.ColsList[0].Usuario_Modifica));
            Assert.True(par.Listar(new ParamFilter { Empresa = empresa, TipoDoc = id }), par.MsgError);
            Assert.Equal((3, "asientos2.rpt"), (par.ColsList[0].EstadAsienInterface, par.ColsList[0].RepAsientos));

            // Eliminar removes the row for the company and entry type in Cols, which is id here.
            Assert.True(par.Eliminar(), par.MsgError);
            Assert.False(par.ListKey());
            par.Cols = new TRegParametros { Empresa = empresa };   // TipoAsiento 0: any type of the company
            // With TipoAsiento 0 the read matches any entry type of the company. Only the row for
            // otro is left, so that is what comes back.
            Assert.True(par.ListKey(), par.MsgError);
            Assert.Equal(otro, par.Cols.TipoAsiento);
            // tipos.Cols still holds id and the company, so this deletes "DIARIO". A new instance
            // then confirms it is gone.
            Assert.True(tipos.Eliminar(), tipos.MsgError);
            Assert.False(tipos.ListKey());
            Assert.False(new TTipoAsientos(Db.Conexion()).Listar(new ParamFilter { Id = id }));
        }

        [Fact]
        public void Un_tipo_de_asiento_solo_se_lee_modifica_y_elimina_en_su_empresa()
        {
            int empresa = Db.NuevaEmpresa();
            var tipos = new TTipoAsientos(Db.Conexion());
            int id = tipos.Next_Identity();
            tipos.Cols = new TRegTipoAsientos { ID = id, Empresa = empresa, Nombre = "DIA", Mensual = true, Fecha_Actualizacion = new DateTime(2024, 3, 5) };
            Assert.True(tipos.Guardar(), tipos.MsgError);

            var ajeno = new TTipoAsientos(Db.Conexion());
            ajeno.Cols = new TRegTipoAsientos { ID = id, Empresa = empresa + 1, Nombre = "OTRO", Fecha_Actualizacion = new DateTime(2024, 3, 5) };
            // The same ID under another company is not found.
            Assert.False(ajeno.ListKey());
            Assert.True(ajeno.Modificar(), ajeno.MsgError);     // runs, but matches no row
            Assert.True(ajeno.Eliminar(), ajeno.MsgError);
            // The original is unchanged after the other company's update and delete: it still
            // reads "DIA" with Mensual set.
            Assert.True(tipos.ListKey(), tipos.MsgError);
            Assert.Equal(("DIA", true), (tipos.Cols.Nombre, tipos.Cols.Mensual));

            var par = new TParametros(Db.Conexion());
            par.Cols = new TRegParametros { Empresa = empresa, TipoAsiento = id, EstadAsienInterface = 1, Fecha_Actualizacion = new DateTime(2024, 3, 5) };
            Assert.True(par.Guardar(), par.MsgError);
            par.Cols = new TRegParametros { Empresa = empresa + 1, TipoAsiento = id };
            // A delete under another company succeeds but removes nothing. The original row is
            // found again once the right company is set.
            Assert.True(par.Eliminar(), par.MsgError);
            Assert.False(par.ListKey());
            Assert.False(par.Listar(new ParamFilter { Empresa = empresa + 1 }));
            Assert.Equal("No hay datos por mostrar", par.MsgError);
            par.Cols.Empresa = empresa;
            Assert.True(par.ListKey(), par.MsgError);
        }

        [Fact]
        public void Las_restricciones_de_cuentas_se_guardan_leen_listan_y_eliminan()
        {
            int empresa = Db.NuevaEmpresa();
            var caja = Cuenta(empresa, "1-01", 1);
            var banco = Cuenta(empresa, "1-02", 1);
            var res = new TCatalogoRestriccionFAS(Db.Conexion());
            // Five rows keyed by company, user, role and account. 999999 has no account row, which
            // the Nombre check below relies on.
            foreach (var (usuario, rol, cuenta) in new (short, short, int)[] { (5, 1, caja.ID), (5, 2, caja.ID), (5, 1, banco.ID), (6, 1, caja.ID), (5, 1, 999999) })
            {
                res.Cols = new TRegCatalogoRestriccionFAS { Empresa = empresa, Usuario_Id = usuario, Rol_Id = rol, Cuenta = cuenta };
                Assert.True(res.Guardar(), res.MsgError);
            }
            // Cols still holds the last row, so saving it again is refused with a message.
            Assert.False(res.Guardar());                        // the same key again is refused
            Assert.NotEqual("", res.MsgError);

            res.Cols = new TRegCatalogoRestriccionFAS { Empresa = empresa, Usuario_Id = 5, Rol_Id = 2, Cuenta = caja.ID };
            Assert.True(res.ListKey(), res.MsgError);
            // A key read leaves Nombre empty.
            Assert.Equal((empresa, (short)5, (short)2, caja.ID, ""), (res.Cols.Empresa, res.Cols.Usuario_Id, res.Cols.Rol_Id, res.Cols.Cuenta, res.Cols.Nombre));

            // User 5 with role 1 has three rows: caja, banco and 999999.
            Assert.True(res.Listar(new ParamFilter { Empresa = empresa, Usuario_Id = 5, Rol_Id = 1 }), res.MsgError);
            Assert.Equal(3, res.ColsList.Count);
            // The Cuenta filter is read as an account ID. Three rows use caja's ID: user 5 with
            // roles 1 and 2, and user 6 with role 1.
            Assert.True(res.Listar(new ParamFilter { Empresa = empresa, Cuenta = caja.ID.ToString() }), res.MsgError);
            Assert.Equal(3, res.ColsList.Count);
            // A code instead of an ID makes the listing fail with a message.
            Assert.False(res.Listar(new ParamFilter { Empresa = empresa, Cuenta = "1-01" }));   // Cuenta is an account ID here
            Assert.NotEqual("", res.MsgError);

            // One row per role, with the account's code under Nombre; an ID without an account gives none.
            Assert.True(res.ListarRestricciones(empresa, 5, caja.ID), res.MsgError);
            // User 5 holds roles 1 and 2 on caja, and every row carries the chart code "1-01" in
            // Nombre.
            Assert.Equal(new short[] { 1, 2 }, res.ColsList.Select(r => r.Rol_Id).OrderBy(r => r));
            Assert.All(res.ColsList, r => Assert.Equal("1-01", r.Nombre));
            Assert.True(res.ListarRestricciones(empresa, 5, 999999), res.MsgError);
            // An account ID with no chart row gives one row whose Nombre is null, not the "" that
            // ListKey gives.
            Assert.Null(Assert.Single(res.ColsList).Nombre);
            // User 7 has no restrictions, so nothing comes back.
            Assert.False(res.ListarRestricciones(empresa, 7, caja.ID));

            res.Cols = new TRegCatalogoRestriccionFAS { Empresa = empresa, Usuario_Id = 5, Rol_Id = 2, Cuenta = caja.ID };
            // After role 2 is deleted, only role 1 remains for user 5 on caja.
            Assert.True(res.Eliminar(), res.MsgError);
            Assert.False(res.ListKey());
            Assert.True(res.ListarRestricciones(empresa, 5, caja.ID), res.MsgError);
            Assert.Equal(1, Assert.Single(res.ColsList).Rol_Id);
        }

        [Fact]
        public void Los_modulos_de_conciliacion_se_guardan_leen_listan_modifican_y_eliminan()
        {
            // The company number serves as the module constant, and the name is built from it so
            // that it is unique.
            int constante = Db.NuevaEmpresa();
            string nombre = "BANCOS" + constante;
            var mod = new TModulosConcilia(Db.Conexion());
            mod.Cols = new TRegModulosConcilia { Modulo_Nombre = nombre, Modulo_Constante = constante, Modulo_Despliegue = "Bancos" };
            Assert.True(mod.Guardar(), mod.MsgError);
            Assert.False(mod.Guardar());                        // the same key again is refused
            Assert.NotEqual("", mod.MsgError);
            // The same name with another constant is a different key, so it is accepted.
            mod.Cols = new TRegModulosConcilia { Modulo_Nombre = nombre, Modulo_Constante = constante + 1, Modulo_Despliegue = "Bancos 2" };
            Assert.True(mod.Guardar(), mod.MsgError);

            mod.Cols = new TRegModulosConcilia { Modulo_Nombre = nombre, Modulo_Constante = constante };
            Assert.True(mod.ListKey(), mod.MsgError);
            Assert.Equal("Bancos", mod.Cols.Modulo_Despliegue);
            // Listing by name returns both constants.
            Assert.True(mod.Listar(new ParamFilter { Nombre = nombre }), mod.MsgError);
            Assert.Equal(2, mod.ColsList.Count);
            // The list is emptied before the next listing, so the single row checked comes from
            // that listing alone.
            mod.ColsList.Clear();
            // NumeroInt filters on the module constant.
            Assert.True(mod.Listar(new ParamFilter { NumeroInt = constante + 1 }), mod.MsgError);
            Assert.Equal("Bancos 2", Assert.Single(mod.ColsList).Modulo_Despliegue);

            mod.Cols = new TRegModulosConcilia { Modulo_Nombre = nombre, Modulo_Constante = constante, Modulo_Despliegue = "Conciliación bancaria" };
            // Modificar finds the row by name and constant and replaces its display text.
            Assert.True(mod.Modificar(), mod.MsgError);
            mod.Cols = new TRegModulosConcilia { Modulo_Nombre = nombre, Modulo_Constante = constante };
            Assert.True(mod.ListKey(), mod.MsgError);
            Assert.Equal("Conciliación bancaria", mod.Cols.Modulo_Despliegue);

            Assert.True(mod.Eliminar(), mod.MsgError);
            Assert.False(mod.ListKey());
            // Once the row is deleted, the name and constant filters together find nothing.
            Assert.False(mod.Listar(new ParamFilter { Nombre = nombre, NumeroInt = constante }));
            Assert.Equal("No hay datos por mostrar", mod.MsgError);
            // Next_Identity is positive and rises from one call to the next, even on the same
            // instance.
            int n = mod.Next_Identity();
            Assert.True(n > 0, mod.MsgError);
            Assert.True(mod.Next_Identity() > n);               // a second call on the same instance
        }
    }
}
