/*
 * Exercises the cost-centre data classes against the database: the cost-centre catalogue, SAP
 * dimensions, links between accounts and cost centres, cost and profit groupings with their detail
 * rows, and the budget with the balance table built from it. Each class is driven the same way:
 * fill Cols, call Guardar, ListKey, Modificar, Eliminar or Listar, check the returned bool, read
 * the failure text in MsgError and listed rows in ColsList. Each test takes its own company number
 * from Db.NuevaEmpresa and scopes its saves and listings with it. The helpers Cuenta and Centro
 * save one account or centre and read it back to learn its ID, which later steps use as a key.
 */
using WELVAVEX.Contabilidad;
using Xunit;

namespace WELVAVEX.Contabilidad.Tests
{
    /// <summary>Cost centres: the catalogue, SAP dimensions, accounts per cost centre, groupings and the budget.</summary>
    public class CentrosCostoTests
    {
        /// <summary>An account of the chart saved through TCatalogo.Guardar; returns its ID.</summary>
        private static int Cuenta(int pEmpresa, string pCuenta, decimal pSaldo00 = 0, decimal pSaldo03 = 0)
        {
            var cat = new TCatalogo(Db.Conexion());
            // Padres empty and Nivel 1 make a top-level account; the optional Saldo_00 and
            // Saldo_03 let the balance-table test seed the account's amounts (50 and 1000 there).
            cat.Cols = new TRegCatalogo { Empresa = pEmpresa, Cuenta = pCuenta, Nombre = "Cuenta " + pCuenta, Padres = "", Tipo = 6, Nivel = 1, Estado = 1, Saldo_00 = pSaldo00, Saldo_03 = pSaldo03 };
            Assert.True(cat.Guardar(), cat.MsgError);
            // The ID returned below is the one ListKeyCuenta loads into Cols after the save.
            Assert.True(cat.ListKeyCuenta(), cat.MsgError);
            return cat.Cols.ID;
        }

        /// <summary>A cost centre saved through TCentroCosto.Guardar; returns its ID.</summary>
        private static int Centro(int pEmpresa, string pCodigo, int pEstado = 1)
        {
            var cc = new TCentroCosto(Db.Conexion());
            cc.Cols = new TRegCentroCosto { Empresa = pEmpresa, Centro_Costo = pCodigo, Nombre = "Centro " + pCodigo, Padres = "", Nivel = 1, Estado = pEstado, Usuario_Modifica = "ana" };
            Assert.True(cc.Guardar(), cc.MsgError);
            // The centre is read back by company and code string so that Cols.ID holds the ID the
            // database gave it.
            Assert.True(cc.BuscarXCentroCostoStr(pEmpresa, pCodigo), cc.MsgError);
            return cc.Cols.ID;
        }

        [Fact]
        public void Centros_de_costo_se_guardan_buscan_listan_modifican_y_eliminan()
        {
            int empresa = Db.NuevaEmpresa();
            var cc = new TCentroCosto(Db.Conexion());
            cc.Cols = new TRegCentroCosto { Empresa = empresa, Centro_Costo = "100", Nombre = "Ventas", Padres = "", Nivel = 1, Estado = 1, Usuario_Modifica = "ana" };
            Assert.True(cc.Guardar(), cc.MsgError);
            // Cols is replaced by a record with only the key fields, so every value checked next
            // comes from the database and not from the record just saved.
            cc.Cols = new TRegCentroCosto { Empresa = empresa, Centro_Costo = "100" };
            Assert.True(cc.ListKeyCentroCosto(), cc.MsgError);
            int id = cc.Cols.ID;
            Assert.Equal(("Ventas", 1, -1), (cc.Cols.Nombre, cc.Cols.Estado, cc.Cols.Estado_CXCC));  // catalogue rows carry Estado_CXCC -1
            // Usuario_Fecha_Actualiza was never set in Cols yet reads as a recent time, so the
            // save stamps it.
            Assert.True(cc.Cols.Usuario_Fecha_Actualiza > DateTime.Now.AddHours(-1));

            // This lookup uses the ID alone (with the company) instead of the code.
            cc.Cols = new TRegCentroCosto { Empresa = empresa, ID = id };
            Assert.True(cc.ListKey(), cc.MsgError);
            Assert.Equal("100", cc.Cols.Centro_Costo);

            cc.Cols.Nombre = "Ventas norte";
            cc.Cols.Estado = 0;
            // The explicit date is read back unchanged below, so Modificar writes
            // Fecha_Actualizacion as given.
            cc.Cols.Fecha_Actualizacion = new DateTime(2024, 3, 5);
            Assert.True(cc.Modificar(), cc.MsgError);
            Assert.True(cc.BuscarXCentroCostoStr(empresa, "100"), cc.MsgError);
            Assert.Equal(("Ventas norte", 0, new DateTime(2024, 3, 5)), (cc.Cols.Nombre, cc.Cols.Estado, cc.Cols.Fecha_Actualizacion));

            Centro(empresa, "200");
            Assert.True(cc.Listar(new ParamFilter { Empresa = empresa }), cc.MsgError);
            // The listing order is not relied on, so the codes are sorted before comparing.
            Assert.Equal(new[] { "100", "200" }, cc.ColsList.Select(c => c.Centro_Costo).OrderBy(c => c));
            Assert.True(cc.Listar(new ParamFilter { Empresa = empresa, Estado = 0 }), cc.MsgError);  // Estado 0 is a real filter
            Assert.Equal(id, Assert.Single(cc.ColsList).ID);
            // Centro_Costo is an int filter matched against the code "200", here combined with the
            // name.
            Assert.True(cc.Listar(new ParamFilter { Empresa = empresa, Centro_Costo = 200, Nombre = "Centro 200" }), cc.MsgError);
            Assert.Equal("200", Assert.Single(cc.ColsList).Centro_Costo);
            // The ID of centre "100" with code 200 matches no row, so the filters combine and a
            // listing with no rows returns false.
            Assert.False(cc.Listar(new ParamFilter { Empresa = empresa, Id = id, Centro_Costo = 200 }));
            Assert.Equal("No hay datos por mostrar", cc.MsgError);

            // An unknown code returns false with the same message as an empty listing.
            Assert.False(cc.BuscarXCentroCostoStr(empresa, "999"));
            Assert.Equal("No hay datos por mostrar", cc.MsgError);

            cc.Cols = new TRegCentroCosto { Empresa = empresa, ID = id };
            Assert.True(cc.Eliminar(), cc.MsgError);
            // After Eliminar the ID no longer resolves.
            Assert.False(cc.ListKey());
            Assert.Equal("No hay datos por mostrar", cc.MsgError);
            Assert.True(cc.Listar(new ParamFilter { Empresa = empresa }), cc.MsgError);
            Assert.True(cc.EliminarEmpresa(), cc.MsgError);  // Cols holds the last listed row of the company
            // EliminarEmpresa also removed centre "200", the last one left, so the company now
            // lists nothing.
            Assert.False(cc.Listar(new ParamFilter { Empresa = empresa }));

            var otro = new TCentroCosto(Db.Conexion());
            // A fresh instance yields a positive value, and a second call returns a larger one.
            int n = otro.Next_Identity();
            Assert.True(n > 0, otro.MsgError);
            Assert.True(otro.Next_Identity() > n);              // a second call on the same instance
        }

        [Fact]
        public void Dimensiones_SAP_se_guardan_leen_listan_modifican_y_eliminan()
        {
            int empresa = Db.NuevaEmpresa();
            var dim = new TSAPDimensiones(Db.Conexion());
            // The key is company plus Dimension_ID, as the refused repeat on the next save shows.
            dim.Cols = new TRegSAPDimensiones { Empresa = empresa, Dimension_ID = 1, Dimension_Nombre = "Departamento", Dimension_Activa = true };
            Assert.True(dim.Guardar(), dim.MsgError);
            Assert.False(dim.Guardar());  // the same key again is refused
            // Only a non-empty message is required on refusal; its wording is not checked.
            Assert.NotEqual("", dim.MsgError);
            dim.Cols = new TRegSAPDimensiones { Empresa = empresa, Dimension_ID = 2, Dimension_Nombre = "Proyecto", Dimension_Activa = false };
            Assert.True(dim.Guardar(), dim.MsgError);

            // Only the key is set, so the name and flag asserted next come from the stored row.
            dim.Cols = new TRegSAPDimensiones { Empresa = empresa, Dimension_ID = 1 };
            Assert.True(dim.ListKey(), dim.MsgError);
            Assert.Equal(("Departamento", true), (dim.Cols.Dimension_Nombre, dim.Cols.Dimension_Activa));
            dim.Cols.Dimension_Nombre = "Depto";
            dim.Cols.Dimension_Activa = false;
            // Modificar writes both the name and the active flag, as the filtered listing
            // confirms.
            Assert.True(dim.Modificar(), dim.MsgError);

            Assert.True(dim.Listar(new ParamFilter { Empresa = empresa }), dim.MsgError);
            Assert.Equal(2, dim.ColsList.Count);
            // Here the Id filter selects by Dimension_ID, leaving dimension 2 out.
            Assert.True(dim.Listar(new ParamFilter { Empresa = empresa, Id = 1 }), dim.MsgError);
            Assert.Equal(("Depto", false), (Assert.Single(dim.ColsList).Dimension_Nombre, dim.ColsList[0].Dimension_Activa));

            dim.Cols = new TRegSAPDimensiones { Empresa = empresa, Dimension_ID = 1 };
            Assert.True(dim.Eliminar(), dim.MsgError);
            Assert.False(dim.ListKey());
            Assert.False(dim.Listar(new ParamFilter { Empresa = empresa, Id = 1 }));
            Assert.Equal("No hay datos por mostrar", dim.MsgError);
            // Only positivity is checked here, not that successive values grow.
            Assert.True(dim.Next_Identity() > 0, dim.MsgError);
            Assert.True(dim.Next_Identity() > 0, dim.MsgError);   // a second call on the same instance
        }

        [Fact]
        public void Cuentas_por_centro_de_costo_con_el_procedimiento_y_sus_consultas()
        {
            int empresa = Db.NuevaEmpresa();
            // Account "5" with sub-account "5-01" gives a parent and a child for the EsHijo
            // checks.
            int padre = Cuenta(empresa, "5");
            int hija = Cuenta(empresa, "5-01");
            int centro = Centro(empresa, "100");
            int centro2 = Centro(empresa, "200");

            var cxc = new TCatalogoXCentroCosto(Db.Conexion());
            // Three links: the child to both centres and the parent to centre "100"; Saldo_01 99
            // and Estado "0" are set to show that GuardarSP ignores them.
            foreach (var (cuenta, cc) in new[] { (hija, centro), (hija, centro2), (padre, centro) })
            {
                cxc.Cols = new TRegCatalogoXCentroCosto { Empresa = empresa, ID = cuenta, Centro_Costo = cc, Saldo_01 = 99, Estado = "0" };
                Assert.True(cxc.GuardarSP(), cxc.MsgError);
            }
            // Cols still holds the parent and centre "100" link; the call succeeds and the count
            // of three below shows no duplicate was made.
            Assert.True(cxc.GuardarSP(), cxc.MsgError);  // the row exists: nothing is added
            cxc.Cols = new TRegCatalogoXCentroCosto { Empresa = empresa, ID = hija, Centro_Costo = centro };
            // ListKey finds a link by company, account ID and centre ID.
            Assert.True(cxc.ListKey(), cxc.MsgError);
            Assert.Equal(("1", true, 0m), (cxc.Cols.Estado, cxc.Cols.EsHijo, cxc.Cols.Saldo_01));  // zero balances, Cols' values not sent
            cxc.Cols = new TRegCatalogoXCentroCosto { Empresa = empresa, ID = padre, Centro_Costo = centro };
            Assert.True(cxc.ListKey(), cxc.MsgError);
            Assert.False(cxc.Cols.EsHijo);  // the account has sub-accounts

            Assert.True(cxc.Listar(new ParamFilter { Empresa = empresa }), cxc.MsgError);
            Assert.Equal(3, cxc.ColsList.Count);
            // Account, centre and EstadoDoc "1" together narrow the three links to the child's
            // link with centre "200".
            Assert.True(cxc.Listar(new ParamFilter { Empresa = empresa, Id = hija, Centro_Costo = centro2, EstadoDoc = "1" }), cxc.MsgError);
            Assert.Single(cxc.ColsList);
            // GuardarSP stored every link as Estado "1", so EstadoDoc "0" finds nothing.
            Assert.False(cxc.Listar(new ParamFilter { Empresa = empresa, EstadoDoc = "0" }));
            Assert.Equal("No hay datos por mostrar", cxc.MsgError);

            // The account and cost-centre link as TCentroCosto reads it: active child rows only.
            var cc1 = new TCentroCosto(Db.Conexion());
            // In this record Cuenta carries the account ID and ID the centre ID.
            cc1.Cols = new TRegCentroCosto { Empresa = empresa, Cuenta = hija, ID = centro };
            Assert.True(cc1.ListKey_CXCC(), cc1.MsgError);
            // A link row reads Estado_CXCC 1, unlike the -1 carried by plain catalogue rows.
            Assert.Equal(("100", 1), (cc1.Cols.Centro_Costo, cc1.Cols.Estado_CXCC));
            cc1.Cols = new TRegCentroCosto { Empresa = empresa, Cuenta = padre, ID = centro };
            Assert.False(cc1.ListKey_CXCC());  // not a child account
            Assert.Equal("No hay datos por mostrar", cc1.MsgError);
            Assert.True(cc1.Listar_CXCC(new ParamFilter { Empresa = empresa, Id = hija }), cc1.MsgError);
            // The order "100" then "200" is asserted without sorting.
            Assert.Equal(new[] { "100", "200" }, cc1.ColsList.Select(c => c.Centro_Costo));

            // Modificar rewrites balances, status and flag of one row; the link drops out of the lists.
            cxc.Cols = new TRegCatalogoXCentroCosto { Empresa = empresa, ID = hija, Centro_Costo = centro2, Saldo_00 = 10, Saldo_12 = 2.5m, Estado = "0", EsHijo = true };
            // The row is found by company, account and centre; its balances, Estado "0" and EsHijo
            // are rewritten.
            Assert.True(cxc.Modificar(), cxc.MsgError);
            Assert.True(cxc.ListKey(), cxc.MsgError);
            Assert.Equal((10m, 2.5m, "0"), (cxc.Cols.Saldo_00, cxc.Cols.Saldo_12, cxc.Cols.Estado));
            Assert.True(cc1.Listar_CXCC(new ParamFilter { Empresa = empresa, Id = hija }), cc1.MsgError);
            // With Estado "0" on the centre "200" link, only centre "100" is left in Listar_CXCC.
            Assert.Equal(centro, Assert.Single(cc1.ColsList).ID);

            // Every link row of the company, shaped as cost-centre records (the mended Estado cast).
            Assert.True(cc1.Listar_CXCCXE(new ParamFilter { Empresa = empresa }), cc1.MsgError);
            // All three links come back, the inactive one included, unlike Listar_CXCC.
            Assert.Equal(3, cc1.ColsList.Count);
            // In this listing ID holds the account ID and Centro_Costo the centre ID as text.
            var fila = cc1.ColsList.Single(c => c.ID == hija && c.Centro_Costo == centro2.ToString());
            // The inactive link reads Estado 0, Estado_CXCC 0 and an empty name.
            Assert.Equal((0, 0, ""), (fila.Estado, fila.Estado_CXCC, fila.Nombre));
            Assert.Equal(2, cc1.ColsList.Count(c => c.Estado == 1 && c.Estado_CXCC == 1));
            // A company number with no links makes the listing return false.
            Assert.False(cc1.Listar_CXCCXE(new ParamFilter { Empresa = empresa + 500000 }));

            // ModificarEsHijo sets the flag on every centre of the account.
            cxc.Cols = new TRegCatalogoXCentroCosto { Empresa = empresa, ID = hija, EsHijo = false };
            Assert.True(cxc.ModificarEsHijo(), cxc.MsgError);
            // The parent's link already had EsHijo false, so a count of zero proves both of the
            // child's links were cleared.
            Assert.Equal(0L, Convert.ToInt64(Db.Valor("select count(*) from catalogo_x_centro_costo where empresa = $1 and eshijo", empresa)));

            cxc.Cols = new TRegCatalogoXCentroCosto { Empresa = empresa, ID = hija, Centro_Costo = centro };
            // Eliminar removes a single link by company, account and centre.
            Assert.True(cxc.Eliminar(), cxc.MsgError);
            Assert.False(cxc.ListKey());
            cxc.Cols = new TRegCatalogoXCentroCosto { Empresa = empresa, ID = padre, Centro_Costo = centro2 };
            // This gives the parent a second centre, so EliminarXCuenta has two rows to remove.
            Assert.True(cxc.GuardarSP(), cxc.MsgError);
            Assert.True(cxc.EliminarXCuenta(), cxc.MsgError);  // both centres of the parent account
            Assert.True(cxc.Listar(new ParamFilter { Empresa = empresa }), cxc.MsgError);
            // Only the child's link with centre "200" remains; here Centro_Costo is the int centre
            // ID.
            Assert.Equal((hija, centro2), (Assert.Single(cxc.ColsList).ID, cxc.ColsList[0].Centro_Costo));
        }

        [Fact]
        public void Guardar_de_cuentas_por_centro_escribe_la_fila_de_la_cuenta_dada()
        {
            int empresa = Db.NuevaEmpresa();
            int cuenta = Cuenta(empresa, "7");
            int centro = Centro(empresa, "300");
            var cxc = new TCatalogoXCentroCosto(Db.Conexion());
            foreach (int cc in new[] { centro, 0 })  // a second save on the same instance
            {
                // Unlike GuardarSP, Guardar stores the balances, Estado and EsHijo given in Cols,
                // as the reads below confirm; centre 0 is also accepted as a key.
                cxc.Cols = new TRegCatalogoXCentroCosto { Empresa = empresa, ID = cuenta, Centro_Costo = cc, Saldo_00 = 5, Saldo_06 = 1.25m, Estado = "1", EsHijo = true };
                Assert.True(cxc.Guardar(), cxc.MsgError);
            }
            // Cols still holds the centre 0 row, so this save repeats an existing key.
            Assert.False(cxc.Guardar());  // the same key again is refused
            Assert.NotEqual("", cxc.MsgError);

            cxc.Cols = new TRegCatalogoXCentroCosto { Empresa = empresa, ID = cuenta, Centro_Costo = centro };
            Assert.True(cxc.ListKey(), cxc.MsgError);
            Assert.Equal((5m, 1.25m, true), (cxc.Cols.Saldo_00, cxc.Cols.Saldo_06, cxc.Cols.EsHijo));
            // The save stamps Fecha_Actualizacion, which Cols never set.
            Assert.True(cxc.Cols.Fecha_Actualizacion > DateTime.Now.AddHours(-1));
            var cc1 = new TCentroCosto(Db.Conexion());
            cc1.Cols = new TRegCentroCosto { Empresa = empresa, Cuenta = cuenta, ID = centro };
            // The row saved with Estado "1" is visible to ListKey_CXCC.
            Assert.True(cc1.ListKey_CXCC(), cc1.MsgError);
        }

        [Fact]
        public void Listar_CXCC_exporta_los_centros_de_una_dimension()
        {
            int empresa = Db.NuevaEmpresa();
            // "B20" is saved before "A10", so the sorted result below cannot come from save order.
            int a = Centro(empresa, "B20"), b = Centro(empresa, "A10");
            Centro(empresa, "C30");
            Db.Valor("update catalogo_centro_costo set dimension_id = 4 where id in ($1, $2)", a, b);  // set by the SAP interface
            var cc = new TCentroCosto(Db.Conexion());
            // In export mode only centres of dimension 4 return; "C30" has none, and the Id 12345
            // excluding nothing shows the account filter is not applied here.
            Assert.True(cc.Listar_CXCC(new ParamFilter { Empresa = empresa, Exporta = true, Dimension = 4, Id = 12345 }), cc.MsgError);
            // The rows come back ordered by code.
            Assert.Equal(new[] { "A10", "B20" }, cc.ColsList.Select(c => c.Centro_Costo));
            // Exported rows carry -1 like plain catalogue rows.
            Assert.All(cc.ColsList, c => Assert.Equal(-1, c.Estado_CXCC));
            // A dimension with no centres makes the listing return false.
            Assert.False(cc.Listar_CXCC(new ParamFilter { Empresa = empresa, Exporta = true, Dimension = 5 }));
            Assert.Equal("No hay datos por mostrar", cc.MsgError);
        }

        [Fact]
        public void Agrupacion_de_centros_de_costo_con_sus_cuentas()
        {
            int empresa = Db.NuevaEmpresa();
            var grupo = new TCentrosCost(Db.Conexion());
            // The ID comes from Next_Identity before the save and is set in Cols by hand.
            int id = grupo.Next_Identity();
            Assert.True(id > 0, grupo.MsgError);
            grupo.Cols = new TRegCentrosCost { ID = id, Empresa = empresa, Numero = 3, Nombre = "Planta", Titulo = "Costos de planta", Descripcion = "Centros de la planta", Fecha_Actualizacion = new DateTime(2024, 3, 5), Usuario_Modifica = "ana" };
            Assert.True(grupo.Guardar(), grupo.MsgError);
            Assert.False(grupo.Guardar());  // the same ID again is refused
            int oficina = grupo.Next_Identity();
            Assert.True(oficina > id);                          // a second call on the same instance
            // Titulo and Descripcion are left unset for this second grouping.
            grupo.Cols = new TRegCentrosCost { ID = oficina, Empresa = empresa, Numero = 4, Nombre = "Oficina", Fecha_Actualizacion = DateTime.Today };
            Assert.True(grupo.Guardar(), grupo.MsgError);

            // ListKey needs only the ID, no company.
            grupo.Cols = new TRegCentrosCost { ID = id };
            Assert.True(grupo.ListKey(), grupo.MsgError);
            Assert.Equal(("Planta", 3, new DateTime(2024, 3, 5)), (grupo.Cols.Nombre, grupo.Cols.Numero, grupo.Cols.Fecha_Actualizacion));
            grupo.Cols.Titulo = "Planta principal";
            Assert.True(grupo.Modificar(), grupo.MsgError);
            Assert.True(grupo.Listar(new ParamFilter { Empresa = empresa }), grupo.MsgError);
            Assert.Equal(2, grupo.ColsList.Count);
            // NumeroInt and Nombre both match "Planta", which still carries the title changed by
            // Modificar.
            Assert.True(grupo.Listar(new ParamFilter { Empresa = empresa, NumeroInt = 3, Nombre = "Planta" }), grupo.MsgError);
            Assert.Equal("Planta principal", Assert.Single(grupo.ColsList).Titulo);
            // The ID of "Planta" with the name "Oficina" matches no row, so these filters combine.
            Assert.False(grupo.Listar(new ParamFilter { Id = id, Nombre = "Oficina" }));

            int c1 = Cuenta(empresa, "6"), c2 = Cuenta(empresa, "6-01");
            var det = new TDetalleCentroCostos(Db.Conexion());
            foreach (int c in new[] { c1, c2 })
            {
                // A detail row is keyed by grouping ID and account ID.
                det.Cols = new TRegDetalleCentroCostos { Centro = id, Cuenta = c, Fecha_Actualizacion = new DateTime(2024, 3, 5) };
                Assert.True(det.Guardar(), det.MsgError);
            }
            // Cols still holds the second account's row, so the repeat is refused.
            Assert.False(det.Guardar());
            // Modificar here changes only the date.
            det.Cols = new TRegDetalleCentroCostos { Centro = id, Cuenta = c1, Fecha_Actualizacion = new DateTime(2024, 4, 1) };
            Assert.True(det.Modificar(), det.MsgError);
            det.Cols = new TRegDetalleCentroCostos { Centro = id, Cuenta = c1 };
            Assert.True(det.ListKey(), det.MsgError);
            Assert.Equal(new DateTime(2024, 4, 1), det.Cols.Fecha_Actualizacion);
            // For the detail listing Centro_Costo carries the grouping ID.
            Assert.True(det.Listar(new ParamFilter { Centro_Costo = id }), det.MsgError);
            Assert.Equal(new[] { c1, c2 }, det.ColsList.Select(d => d.Cuenta).OrderBy(c => c));
            // CtaContable narrows the grouping's rows to one account.
            Assert.True(det.Listar(new ParamFilter { Centro_Costo = id, CtaContable = c2 }), det.MsgError);
            Assert.Single(det.ColsList);

            det.Cols = new TRegDetalleCentroCostos { Centro = id, Cuenta = c2 };
            Assert.True(det.Eliminar(), det.MsgError);
            Assert.False(det.ListKey());
            Assert.True(det.Next_Identity() > 0, det.MsgError);
            Assert.True(det.Next_Identity() > 0, det.MsgError);   // a second call on the same instance
            grupo.Cols = new TRegCentrosCost { ID = id };
            // The grouping is removed by ID alone.
            Assert.True(grupo.Eliminar(), grupo.MsgError);
            Assert.False(grupo.ListKey());
        }

        [Fact]
        public void Agrupacion_de_centros_de_utilidad_con_sus_porcentajes()
        {
            int empresa = Db.NuevaEmpresa();
            var grupo = new TCentrosUtilidad(Db.Conexion());
            int id = grupo.Next_Identity();
            Assert.True(id > 0, grupo.MsgError);
            // An empty Descripcion is accepted.
            grupo.Cols = new TRegCentrosUtilidad { ID = id, Empresa = empresa, Numero = 1, Nombre = "Tienda", Titulo = "Utilidad de la tienda", Descripcion = "", Fecha_Actualizacion = new DateTime(2024, 3, 5), Usuario_Modifica = "ana" };
            Assert.True(grupo.Guardar(), grupo.MsgError);
            // Next_Identity called after the save still returns a value above the saved ID.
            Assert.True(grupo.Next_Identity() > id);            // a second call on the same instance
            // Cols is unchanged, so this repeats the ID just saved.
            Assert.False(grupo.Guardar());
            grupo.Cols = new TRegCentrosUtilidad { ID = id };
            Assert.True(grupo.ListKey(), grupo.MsgError);
            // Usuario_Modifica is stored as given.
            Assert.Equal(("Tienda", "ana"), (grupo.Cols.Nombre, grupo.Cols.Usuario_Modifica));
            grupo.Cols.Numero = 2;
            Assert.True(grupo.Modificar(), grupo.MsgError);
            // The Nombre value matches no grouping yet the row returns, so this listing ignores
            // Nombre and filters by company and NumeroInt.
            Assert.True(grupo.Listar(new ParamFilter { Empresa = empresa, NumeroInt = 2, Nombre = "no filtra" }), grupo.MsgError);
            Assert.Equal(id, Assert.Single(grupo.ColsList).ID);
            // The old number 1 no longer matches after Modificar set 2.
            Assert.False(grupo.Listar(new ParamFilter { Empresa = empresa, NumeroInt = 1 }));
            Assert.True(grupo.Listar(new ParamFilter { Empresa = empresa }), grupo.MsgError);
            Assert.Single(grupo.ColsList);                      // a second listing replaces the first

            int centro = Centro(empresa, "100");
            var det = new TDetalleCentroUtilidad(Db.Conexion());
            // TipoRef 1 takes a cost-centre ID as Referencia, TipoRef 2 an account ID; the key is
            // grouping, TipoRef and Referencia.
            det.Cols = new TRegDetalleCentroUtilidad { Centro = id, TipoRef = 1, Referencia = centro, Porcentaje = 60, Fecha_Actualizacion = new DateTime(2024, 3, 5) };
            Assert.True(det.Guardar(), det.MsgError);
            // The same grouping, type and reference again is refused.
            Assert.False(det.Guardar());
            det.Cols = new TRegDetalleCentroUtilidad { Centro = id, TipoRef = 2, Referencia = Cuenta(empresa, "4"), Porcentaje = 40, Fecha_Actualizacion = new DateTime(2024, 3, 5) };
            Assert.True(det.Guardar(), det.MsgError);
            // Modificar finds the row by its key and changes the share from 60 to 55 and the date.
            det.Cols = new TRegDetalleCentroUtilidad { Centro = id, TipoRef = 1, Referencia = centro, Porcentaje = 55, Fecha_Actualizacion = new DateTime(2024, 4, 1) };
            Assert.True(det.Modificar(), det.MsgError);
            det.Cols = new TRegDetalleCentroUtilidad { Centro = id, TipoRef = 1, Referencia = centro };
            Assert.True(det.ListKey(), det.MsgError);
            Assert.Equal(55, det.Cols.Porcentaje);
            Assert.True(det.Listar(new ParamFilter { Centro_Costo = id }), det.MsgError);
            // 55 + 40 = 95: the saves accepted shares that do not add up to 100.
            Assert.Equal(95, det.ColsList.Sum(d => d.Porcentaje));
            // intTipo filters on TipoRef, leaving only the account row with 40.
            Assert.True(det.Listar(new ParamFilter { Centro_Costo = id, intTipo = 2 }), det.MsgError);
            Assert.Equal(40, Assert.Single(det.ColsList).Porcentaje);

            Assert.True(det.Eliminar(), det.MsgError);  // Cols holds the listed row
            // With the type 2 row gone the filtered listing is empty.
            Assert.False(det.Listar(new ParamFilter { Centro_Costo = id, intTipo = 2 }));
            Assert.True(det.Next_Identity() > 0, det.MsgError);
            Assert.True(det.Next_Identity() > 0, det.MsgError);   // a second call on the same instance
            grupo.Cols = new TRegCentrosUtilidad { ID = id };
            // The grouping is removed by ID alone.
            Assert.True(grupo.Eliminar(), grupo.MsgError);
            Assert.False(grupo.ListKey());
        }

        [Fact]
        public void Presupuesto_por_cuenta_y_centro()
        {
            int empresa = Db.NuevaEmpresa();
            int cuenta = Cuenta(empresa, "8");
            int centro = Centro(empresa, "100");
            var pre = new TPresupuesto(Db.Conexion());
            // A budget row is keyed by company, account and centre.
            pre.Cols = new TRegPresupuesto { Empresa = empresa, Cuenta = cuenta, Centro_Costo = centro, Saldo_01 = 100, Saldo_12 = 1200.75m, Cargado = true, Fecha_Actualizacion = new DateTime(2024, 1, 2) };
            Assert.True(pre.Guardar(), pre.MsgError);
            Assert.False(pre.Guardar());  // the same key again is refused
            pre.Cols = new TRegPresupuesto { Empresa = empresa, Cuenta = cuenta, Centro_Costo = 0, Saldo_01 = 7, Fecha_Actualizacion = DateTime.Today };
            // Centre 0 is a separate key, giving the account a second budget row.
            Assert.True(pre.Guardar(), pre.MsgError);
            pre.Cols = new TRegPresupuesto { Empresa = -empresa, Cuenta = cuenta, Centro_Costo = centro, Saldo_02 = 5, Fecha_Actualizacion = DateTime.Today };
            // A negated company number serves as a second company with the same account and
            // centre.
            Assert.True(pre.Guardar(), pre.MsgError);            // the same account and centre in another company

            pre.Cols = new TRegPresupuesto { Empresa = empresa, Cuenta = cuenta, Centro_Costo = centro };
            Assert.True(pre.ListKey(), pre.MsgError);
            Assert.Equal((100m, 1200.75m, true), (pre.Cols.Saldo_01, pre.Cols.Saldo_12, pre.Cols.Cargado));
            pre.Cols.Saldo_02 = 200;
            pre.Cols.Cargado = false;
            // Modificar writes Saldo_02 and Cargado for this company's row only.
            Assert.True(pre.Modificar(), pre.MsgError);
            Assert.True(pre.Listar(new ParamFilter { Empresa = empresa, CtaContable = cuenta }), pre.MsgError);
            // The account filter returns both centres of the account, centre 0 included.
            Assert.Equal(2, pre.ColsList.Count);
            Assert.True(pre.Listar(new ParamFilter { Empresa = empresa, Centro_Costo = centro }), pre.MsgError);
            // The centre filter leaves one row, showing the values written by Modificar.
            Assert.Equal((200m, false), (Assert.Single(pre.ColsList).Saldo_02, pre.ColsList[0].Cargado));
            pre.Cols = new TRegPresupuesto { Empresa = -empresa, Cuenta = cuenta, Centro_Costo = centro };
            Assert.True(pre.ListKey(), pre.MsgError);
            Assert.Equal(5m, pre.Cols.Saldo_02);                // Modificar left the other company's row alone

            pre.Cols = new TRegPresupuesto { Empresa = empresa, Cuenta = cuenta, Centro_Costo = centro };
            // Eliminar removes the row by company, account and centre.
            Assert.True(pre.Eliminar(), pre.MsgError);
            Assert.False(pre.ListKey());
            Assert.False(pre.Listar(new ParamFilter { Empresa = empresa, Centro_Costo = centro }));
            Assert.Equal("No hay datos por mostrar", pre.MsgError);
            // Only positivity is checked for successive values.
            Assert.True(pre.Next_Identity() > 0, pre.MsgError);
            Assert.True(pre.Next_Identity() > 0, pre.MsgError);   // a second call on the same instance
        }

        [Fact]
        public void Tabla_de_saldos_monto_presupuesto_y_diferencia()
        {
            int empresa = Db.NuevaEmpresa();
            // The account holds 50 in period 00 and 1000 in period 03.
            int cuenta = Cuenta(empresa, "9", pSaldo00: 50, pSaldo03: 1000);
            int centro = Centro(empresa, "100");
            var pre = new TPresupuesto(Db.Conexion());
            // The budget for this centre holds 800 in period 03 and 300 in period 04.
            pre.Cols = new TRegPresupuesto { Empresa = empresa, Cuenta = cuenta, Centro_Costo = centro, Saldo_03 = 800, Saldo_04 = 300, Fecha_Actualizacion = DateTime.Today };
            Assert.True(pre.Guardar(), pre.MsgError);

            var cat = new TCatalogo(Db.Conexion());
            Assert.True(cat.ListarTablaSaldos(new ParamFilter { Empresa = empresa, CtaContable = cuenta, Centro_Costo = centro }), cat.MsgError);
            // Three rows come back in this fixed order.
            Assert.Equal(new[] { "Monto", "Presupuesto", "Diferencia" }, cat.ColsList.Select(c => c.ColumnaNombre));
            // Amount row from the account: Total 50 + 1000 = 1050.
            Assert.Equal((50m, 1000m, 1050m), (cat.ColsList[0].Saldo_00, cat.ColsList[0].Saldo_03, cat.ColsList[0].Total));
            // Budget row: 0 + 800 + 300 = 1100, with period 00 zero since the budget has none
            // there.
            Assert.Equal((0m, 800m, 300m, 1100m), (cat.ColsList[1].Saldo_00, cat.ColsList[1].Saldo_03, cat.ColsList[1].Saldo_04, cat.ColsList[1].Total));
            // Difference is amount minus budget per column: 50 - 0 = 50, 1000 - 800 = 200, 0 - 300
            // = -300, and 1050 - 1100 = -50.
            Assert.Equal((50m, 200m, -300m, -50m), (cat.ColsList[2].Saldo_00, cat.ColsList[2].Saldo_03, cat.ColsList[2].Saldo_04, cat.ColsList[2].Total));
            // Every row carries the account ID.
            Assert.All(cat.ColsList, c => Assert.Equal(cuenta, c.ID));

            // Another cost centre has no budget: the budget row reads zero and the difference is the amount.
            Assert.True(cat.ListarTablaSaldos(new ParamFilter { Empresa = empresa, CtaContable = cuenta, Centro_Costo = centro + 1 }), cat.MsgError);
            // Budget total 0, so the difference equals the amount total 1050.
            Assert.Equal((0m, 1050m), (cat.ColsList[1].Total, cat.ColsList[2].Total));

            // An account ID that does not exist yields false and the empty-listing message.
            Assert.False(cat.ListarTablaSaldos(new ParamFilter { Empresa = empresa, CtaContable = cuenta + 100000, Centro_Costo = centro }));
            Assert.Equal("No hay datos por mostrar", cat.MsgError);
        }
    }
}
