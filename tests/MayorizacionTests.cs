/*
 * Checks batch posting and unposting of journal entries against the database. The nested Empresa
 * builds a company with an entry type, two accounts and a linked cost centre, records entries with
 * their lines, runs TContabilidad.AplicarAsientoMasivo and compares monthly balances in both
 * catalogues. Each test empties the shared work list and fills it with entry ids, either by list
 * or by filter. It then runs the checks of TEncabezadoAsiento and TDetalleAsiento, posts or
 * unposts, and reads states and user stamps back from encabezado_asiento. Entries left out of the
 * list keep their state.
 */
using WELVAVEX.Contabilidad;
using Xunit;

namespace WELVAVEX.Contabilidad.Tests
{
    /// <summary>
    /// Batch posting and unposting of journal entries: the work list Encabezado_Asiento_Mayoriza,
    /// the checks before posting, AplicaAsientoMasivo and the user stamps. The work list has no
    /// company column and is shared, so each test empties it first (as the application does);
    /// the tests of this class run one after another.
    /// </summary>
    public class MayorizacionTests
    {
        /// <summary>
        /// March and April dates put amounts into Saldo_03 and Saldo_04.
        /// </summary>
        private static readonly DateTime Marzo = new DateTime(2024, 3, 5);
        private static readonly DateTime Abril = new DateTime(2024, 4, 20);

        /// <summary>A company with the entry type DIA, the accounts Caja and Ventas and the cost centre 01 linked to both.</summary>
        private sealed class Empresa
        {
            /// <summary>
            /// Numero is the company and Tipo the entry type Asiento uses, which a test may switch;
            /// Caja, Ventas and Centro are generated ids.
            /// </summary>
            public int Numero, Tipo, Caja, Ventas, Centro;
            public bool Utilizado;                                  // of the entries recorded next

            public Empresa()
            {
                Numero = Db.NuevaEmpresa();
                var tipo = new TTipoAsientos(Db.Conexion());
                tipo.Cols = new TRegTipoAsientos { ID = tipo.Next_Identity(), Empresa = Numero, Nombre = "DIA", Mensual = true, Usuario_Modifica = "ana" };
                Assert.True(tipo.Guardar(), tipo.MsgError);
                Tipo = tipo.Cols.ID;
                Caja = Cuenta("1-01", "Caja");
                Ventas = Cuenta("4-01", "Ventas");
                // The cost-centre catalogue belongs to another module: its row goes in directly.
                Centro = CentroNuevo("01");
                // Both accounts are linked to the centre, so their lines pass the association
                // check and have per-centre balances to read.
                Ligar(Caja, Centro);
                Ligar(Ventas, Centro);
            }

            public int CentroNuevo(string pCodigo) =>
                Convert.ToInt32(Db.Valor("insert into catalogo_centro_costo (empresa, centro_costo, nombre, estado) values ($1, $2, 'Centro', 1) returning id", Numero, pCodigo));

            public void Ligar(int pCuenta, int pCentro)
            {
                var cxcc = new TCatalogoXCentroCosto(Db.Conexion());
                cxcc.Cols = new TRegCatalogoXCentroCosto { Empresa = Numero, ID = pCuenta, Centro_Costo = pCentro };
                // GuardarSP creates the account–centre row whose Saldo columns Saldos reads.
                Assert.True(cxcc.GuardarSP(), cxcc.MsgError);
            }

            public int Cuenta(string pCuenta, string pNombre, int pEstado = 1)
            {
                var cat = new TCatalogo(Db.Conexion());
                cat.Cols = new TRegCatalogo { Empresa = Numero, Cuenta = pCuenta, Nombre = pNombre, Padres = "", Nivel = 2, Estado = pEstado, CuentaSAP = "", Usuario_Modifica = "ana" };
                Assert.True(cat.Guardar(), cat.MsgError);
                // ListKeyCuenta reloads the record by its code, filling the Cols.ID that is
                // returned.
                Assert.True(cat.ListKeyCuenta(), cat.MsgError);
                return cat.Cols.ID;
            }

            /// <summary>Records an entry with its lines (cuenta, debe, haber, centro) and returns its id.</summary>
            public int Asiento(int pNumero, DateTime pFecha, ELD_EstadoAsiento pEstado, params (int Cuenta, decimal Debe, decimal Haber, int Centro)[] pLineas)
            {
                var asiento = new TEncabezadoAsiento(Db.Conexion());
                // Debitos and Creditos are the sums of the lines, so an unbalanced entry also
                // carries unequal totals; Utilizado comes from the field as set before the call.
                asiento.Cols = new TRegEncabezadoAsiento { empresa = Numero, Tipo = Tipo, Numero = pNumero, Descripcion = "Asiento " + pNumero, Fecha = pFecha, Estado = (int)pEstado, Debitos = pLineas.Sum(l => l.Debe), Creditos = pLineas.Sum(l => l.Haber), DigitadoX = "ana", Usuario_Modifica = "ana", Utilizado = Utilizado };
                Assert.True(asiento.Guardar(), asiento.MsgError);
                var detalle = new TDetalleAsiento(Db.Conexion());
                int linea = 0;
                foreach (var l in pLineas)
                {
                    // Lines point to the header by its database id, not by its Numero, and are
                    // numbered from 1 in the order given.
                    detalle.Cols = new TRegDetalleAsiento { Asiento = asiento.Cols.id, Linea = ++linea, Cuenta = l.Cuenta, Debe = l.Debe, Haber = l.Haber, Centro_Costo = l.Centro, Referencia = "R", Documento = "D", Fecha = pFecha };
                    Assert.True(detalle.Guardar(), detalle.MsgError);
                }
                return asiento.Cols.id;
            }

            /// <summary>Runs AplicaAsientoMasivo on the listed entries of this company.</summary>
            public void Aplicar(bool pAplica)
            {
                var conta = new TContabilidad(Db.Conexion());
                // Aplica true posts and false unposts; the company limits which listed entries are
                // touched, as the second test shows with two companies.
                conta.Cols = new TRegContabilidad { Empresa = Numero, Fecha = DateTime.Today, Aplica = pAplica, Usuario = "ana" };
                Assert.True(conta.AplicarAsientoMasivo(), conta.MsgError);
            }

            /// <summary>
            /// Saldo_01..Saldo_12 of an account, read from Catalogo and from Catalogo_x_Centro_Costo
            /// for the centre 01: both hold pMarzo in March, pAbril in April and 0 in the rest.
            /// </summary>
            public void Saldos(int pCuenta, decimal pMarzo, decimal pAbril)
            {
                // Index 2 is March and index 3 April; a debit of 100 to Caja in March reads as
                // 100, a credit of 100 to Ventas as -100.
                var esperados = new decimal[] { 0, 0, pMarzo, pAbril, 0, 0, 0, 0, 0, 0, 0, 0 };
                var cat = new TCatalogo(Db.Conexion());
                cat.Cols.Empresa = Numero;
                cat.Cols.ID = pCuenta;
                Assert.True(cat.ListKey(), cat.MsgError);
                var c = cat.Cols;
                Assert.Equal(esperados, new[] { c.Saldo_01, c.Saldo_02, c.Saldo_03, c.Saldo_04, c.Saldo_05, c.Saldo_06, c.Saldo_07, c.Saldo_08, c.Saldo_09, c.Saldo_10, c.Saldo_11, c.Saldo_12 });
                var cxcc = new TCatalogoXCentroCosto(Db.Conexion());
                cxcc.Cols = new TRegCatalogoXCentroCosto { Empresa = Numero, ID = pCuenta, Centro_Costo = Centro };
                Assert.True(cxcc.ListKey(), cxcc.MsgError);
                var x = cxcc.Cols;
                Assert.Equal(esperados, new[] { x.Saldo_01, x.Saldo_02, x.Saldo_03, x.Saldo_04, x.Saldo_05, x.Saldo_06, x.Saldo_07, x.Saldo_08, x.Saldo_09, x.Saldo_10, x.Saldo_11, x.Saldo_12 });
            }
        }

        /// <summary>The database's date: the work list's Fecha defaults to it.</summary>
        private static DateTime Hoy() => Convert.ToDateTime(Db.Valor("select current_date::timestamp"));

        private static TEncabezadoAsientoMayoriza ListaVacia()
        {
            var lista = new TEncabezadoAsientoMayoriza(Db.Conexion());
            // Eliminar with no key set empties the whole work list.
            Assert.True(lista.Eliminar(), lista.MsgError);
            return lista;
        }

        private static int Estado(int pAsiento) => Convert.ToInt32(Db.Valor("select estado from encabezado_asiento where id = $1", pAsiento));

        /// <summary>
        /// Each entry becomes estado:aplicadox:digitadox:reversado:modificado with nulls as empty
        /// strings, and entries are joined by commas in numero order; '3:luis:ana::luis' is a
        /// posted entry with no reversal user.
        /// </summary>
        private static string Estados(int pEmpresa) =>
            Convert.ToString(Db.Valor("select string_agg(estado || ':' || coalesce(aplicadox, '') || ':' || coalesce(digitadox, '') || ':' || coalesce(reversado, '') || ':' || coalesce(modificado, ''), ',' order by numero) from encabezado_asiento where empresa = $1", pEmpresa));

        [Fact]
        public void Dos_asientos_aprobados_se_mayorizan_y_se_desaplican()
        {
            var emp = new Empresa();
            int a1 = emp.Asiento(1, Marzo, ELD_EstadoAsiento.Aprobado, (emp.Caja, 100m, 0m, emp.Centro), (emp.Ventas, 0m, 100m, emp.Centro));
            int a2 = emp.Asiento(2, Abril, ELD_EstadoAsiento.Aprobado, (emp.Caja, 40.5m, 0m, emp.Centro), (emp.Ventas, 0m, 40.5m, emp.Centro));

            // The work list: both entries by their ids, read back.
            var lista = ListaVacia();
            // The string form takes a comma-separated list of entry ids.
            Assert.True(lista.GuardarMasivo(a1 + "," + a2), lista.MsgError);
            Assert.True(lista.Listar(new ParamFilter()), lista.MsgError);
            Assert.Equal(new[] { a1, a2 }, lista.ColsList.Select(r => r.Id).OrderBy(i => i));
            Assert.Equal(Hoy(), lista.ColsList[0].Fecha);

            // The checks find nothing wrong.
            var enc = new TEncabezadoAsiento(Db.Conexion());
            // False with this message means no listed entry is marked Utilizado.
            Assert.False(enc.VerificarAsientoUtilizado());
            Assert.Equal("No hay datos por mostrar", enc.MsgError);
            // With true the state check looks for listed entries that are not Aprobado; there are
            // none here.
            Assert.False(enc.VerificarEstadoAsientoMasivo(true));
            Assert.Equal("No hay datos por mostrar", enc.MsgError);
            enc.Cols.empresa = emp.Numero;
            Assert.True(enc.VerificaDetalleMasivo(), enc.MsgError);          // every line comes back, with an empty reason
            Assert.Equal(4, enc.ColsList.Count);
            Assert.All(enc.ColsList, r => Assert.Equal("", r.Descripcion));
            // pNumero joins the type name and the number padded to two digits: DIA and 2 give
            // DIA-02.
            Assert.Contains(enc.ColsList, r => r.id == a2 && r.pNumero == "DIA-02");
            var det = new TDetalleAsiento(Db.Conexion());
            // False means every listed entry balances.
            Assert.False(det.AsientoCuadrado());
            Assert.Equal("No hay datos por mostrar", det.MsgError);

            // Posting, then the user stamps.
            emp.Aplicar(true);
            // After posting, AplicadoX and Modificado are stamped and DigitadoX keeps ana; state 3
            // is Aplicado.
            enc.Cols = new TRegEncabezadoAsiento { AplicadoX = "luis", Modificado = "luis" };
            Assert.True(enc.ModificarAsientoDesaplicar(true), enc.MsgError);
            Assert.Equal("3:luis:ana::luis,3:luis:ana::luis", Estados(emp.Numero));
            emp.Saldos(emp.Caja, 100, 40.5m);
            emp.Saldos(emp.Ventas, -100, -40.5m);
            Assert.False(enc.VerificarEstadoAsientoMasivo(false));           // all Aplicado: ready to unpost
            Assert.True(lista.Eliminar(), lista.MsgError);
            Assert.False(lista.Listar(new ParamFilter()));
            Assert.Equal("No hay datos por mostrar", lista.MsgError);

            // Unposting: the Aplicado entries of the company, queued by filter.
            Assert.True(lista.GuardarMasivo(new ParamFilter { Empresa = emp.Numero, Estado = (int)ELD_EstadoAsiento.Aplicado }), lista.MsgError);
            Assert.False(enc.VerificarEstadoAsientoMasivo(false));
            emp.Aplicar(false);
            // On unposting, DigitadoX, Reversado and Modificado are stamped, AplicadoX keeps luis,
            // and the state returns to 1.
            enc.Cols = new TRegEncabezadoAsiento { DigitadoX = "eva", Reversado = "eva", Modificado = "eva" };
            Assert.True(enc.ModificarAsientoDesaplicar(false), enc.MsgError);
            Assert.Equal("1:luis:eva:eva:eva,1:luis:eva:eva:eva", Estados(emp.Numero));
            // Unposting takes the amounts out again, leaving every month at zero.
            emp.Saldos(emp.Caja, 0, 0);
            emp.Saldos(emp.Ventas, 0, 0);
            Assert.True(lista.Eliminar(), lista.MsgError);
        }

        [Fact]
        public void Las_verificaciones_senalan_bloqueados_estados_descuadres_y_cuentas_invalidas_y_no_se_mayorizan()
        {
            var emp = new Empresa();
            int padre = emp.Cuenta("1", "Activo");                  // has the sub-account 1-01: not a detail account
            emp.Ligar(padre, emp.Centro);
            // Estado 0 makes the account inactive.
            int inactiva = emp.Cuenta("5-01", "Vieja", 0);
            emp.Ligar(inactiva, emp.Centro);
            int baja = emp.Cuenta("4-02", "Otros");
            emp.Ligar(baja, emp.Centro);
            // The account itself stays active; only its link to the centre is switched off.
            Db.Valor("update catalogo_x_centro_costo set estado = '0' where empresa = $1 and id = $2", emp.Numero, baja);
            // A second centre that no account is linked to.
            int otroCentro = emp.CentroNuevo("02");

            // Debits of 100 against credits of 90.
            int descuadrado = emp.Asiento(3, Marzo, ELD_EstadoAsiento.Aprobado, (emp.Caja, 100m, 0m, emp.Centro), (emp.Ventas, 0m, 90m, emp.Centro));
            // Only the entries recorded from here on are marked Utilizado.
            emp.Utilizado = true;
            // One line per case: a valid Caja line, Ventas on the unlinked centre, the inactive
            // account, the parent account, the account whose centre link is off, and the account
            // id 0 that does not exist.
            int digitado = emp.Asiento(4, Marzo, ELD_EstadoAsiento.Digitado, (emp.Caja, 10m, 0m, emp.Centro), (emp.Ventas, 0m, 1m, otroCentro),
                (inactiva, 0m, 1m, emp.Centro), (padre, 0m, 1m, emp.Centro), (baja, 0m, 1m, emp.Centro), (0, 0m, 6m, emp.Centro));
            var otra = new Empresa();
            // A second company with its own balanced, approved entry.
            int ajeno = otra.Asiento(5, Marzo, ELD_EstadoAsiento.Aprobado, (otra.Caja, 8m, 0m, otra.Centro), (otra.Ventas, 0m, 8m, otra.Centro));

            var lista = ListaVacia();
            foreach (int id in new[] { descuadrado, digitado, ajeno })
            {
                // Guardar adds one id at a time, reusing the same Cols.
                lista.Cols.Id = id;
                Assert.True(lista.Guardar(), lista.MsgError);
            }

            var enc = new TEncabezadoAsiento(Db.Conexion());
            Assert.True(enc.VerificarAsientoUtilizado(), enc.MsgError);
            var bloqueado = Assert.Single(enc.ColsList);
            Assert.Equal((digitado, true, "DIA-04"), (bloqueado.id, bloqueado.Utilizado, bloqueado.pNumero));
            Assert.True(enc.VerificarEstadoAsientoMasivo(true), enc.MsgError);
            Assert.Equal((digitado, 1), (Assert.Single(enc.ColsList).id, enc.ColsList[0].Estado));
            // With false all three are flagged, since none is Aplicado yet.
            Assert.True(enc.VerificarEstadoAsientoMasivo(false), enc.MsgError);
            Assert.Equal(3, enc.ColsList.Count);

            enc.Cols.empresa = emp.Numero;                          // the other company's lines stay out
            Assert.True(enc.VerificaDetalleMasivo(), enc.MsgError);
            // The unbalanced entry's lines pass the line checks; its imbalance is left to
            // AsientoCuadrado.
            Assert.Equal(new[] { "", "" }, enc.ColsList.Where(r => r.id == descuadrado).Select(r => r.Descripcion));
            Assert.Equal(new[] { "", "La cuenta está inactiva", "La cuenta está inactiva en el centro de costo", "La cuenta no es de detalle", "La cuenta no está asociada al centro de costo", "La cuenta no existe" },
                         enc.ColsList.Where(r => r.id == digitado).Select(r => r.Descripcion).OrderBy(d => d));
            // Two lines of the unbalanced entry plus six of the other give 8.
            Assert.Equal(8, enc.ColsList.Count);

            var det = new TDetalleAsiento(Db.Conexion());
            // Only DIA-03 is unbalanced; DIA-04 has 10 in debits against 1+1+1+1+6 = 10 in
            // credits.
            Assert.True(det.AsientoCuadrado(), det.MsgError);
            Assert.Equal("DIA-03", Assert.Single(det.ColsList).pNumero);

            // Posting leaves out the unbalanced entry, the one not Aprobado and the other company's;
            // unposting finds nothing Aplicado.
            emp.Aplicar(true);
            emp.Aplicar(false);
            // States 2, 1 and 2 show that none of the three moved.
            Assert.Equal((2, 1, 2), (Estado(descuadrado), Estado(digitado), Estado(ajeno)));
            emp.Saldos(emp.Caja, 0, 0);
            // Run for the other company, its entry posts and its Ventas March balance becomes -8.
            otra.Aplicar(true);
            Assert.Equal(3, Estado(ajeno));
            otra.Saldos(otra.Ventas, -8, 0);
            Assert.True(lista.Eliminar(), lista.MsgError);
        }

        [Fact]
        public void La_lista_se_llena_por_filtro_o_por_ids_y_un_asiento_repetido_se_mayoriza_una_vez()
        {
            var emp = new Empresa();
            // Keeps the DIA type id before Tipo is switched to the new type.
            int dia = emp.Tipo;
            int Asiento(int pNumero, DateTime pFecha, ELD_EstadoAsiento pEstado, decimal pMonto) =>
                emp.Asiento(pNumero, pFecha, pEstado, (emp.Caja, pMonto, 0m, emp.Centro), (emp.Ventas, 0m, pMonto, emp.Centro));
            int a10 = Asiento(10, Marzo, ELD_EstadoAsiento.Aprobado, 7m);
            int a11 = Asiento(11, Marzo, ELD_EstadoAsiento.Digitado, 1m);
            int a15 = Asiento(15, Abril, ELD_EstadoAsiento.Aprobado, 1m);
            int a20 = Asiento(20, Marzo, ELD_EstadoAsiento.Aprobado, 5m);
            int a30 = Asiento(30, Marzo, ELD_EstadoAsiento.Aprobado, 1m);
            var tipo = new TTipoAsientos(Db.Conexion());
            tipo.Cols = new TRegTipoAsientos { ID = tipo.Next_Identity(), Empresa = emp.Numero, Nombre = "CXC", Usuario_Modifica = "ana" };
            Assert.True(tipo.Guardar(), tipo.MsgError);
            // a12 is recorded under the second type, so the type filter leaves it out.
            emp.Tipo = tipo.Cols.ID;
            int a12 = Asiento(12, Marzo, ELD_EstadoAsiento.Aprobado, 1m);

            // Company, state, date, type and the number range 10..20, both ends included.
            var lista = ListaVacia();
            // Only a10 and a20 match: a11 is Digitado, a15 is dated April, a30 lies above 20 and
            // a12 has the other type.
            Assert.True(lista.GuardarMasivo(new ParamFilter { Empresa = emp.Numero, Estado = (int)ELD_EstadoAsiento.Aprobado, Fecha = Marzo, intTipo = dia, NumeroInt = 10, NumeroHastaInt = 20 }), lista.MsgError);
            // By ids: an id that is no entry is left out, a listed one is listed again.
            Assert.True(lista.GuardarMasivo(a10 + ",999999999"), lista.MsgError);
            Assert.False(lista.GuardarMasivo(""));                  // an empty IN list is refused by the database
            Assert.NotEqual("", lista.MsgError);

            // Filtering by today's date returns every queued row: a10 twice and a20.
            Assert.True(lista.Listar(new ParamFilter { Fecha = Hoy() }), lista.MsgError);
            Assert.Equal(new[] { a10, a10, a20 }, lista.ColsList.Select(r => r.Id).OrderBy(i => i));
            Assert.True(lista.Listar(new ParamFilter { Id = a20 }), lista.MsgError);
            Assert.Equal(a20, Assert.Single(lista.ColsList).Id);
            // Fecha is matched against the list's own date, not the entry's, so March finds
            // nothing.
            Assert.False(lista.Listar(new ParamFilter { Id = a10, Fecha = Marzo }));
            Assert.Equal("No hay datos por mostrar", lista.MsgError);

            emp.Aplicar(true);
            // Posting a10 and a20 gives Caja 7 + 5 = 12 in March; with a10 listed twice, 19 would
            // have meant a double posting.
            emp.Saldos(emp.Caja, 12, 0);
            // a10 and a20 become 3, a11 keeps 1, and a15, a30 and a12 stay at 2.
            Assert.Equal(new[] { 3, 1, 2, 3, 2, 2 }, new[] { a10, a11, a15, a20, a30, a12 }.Select(Estado));
            Assert.True(lista.Eliminar(), lista.MsgError);
        }
    }
}
