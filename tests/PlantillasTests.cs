/*
 * Integration tests for the entry-template classes run each scenario against the database.
 * TEncaPlantillas holds one header in Cols or a filtered list in ColsList, and TDetallePlantillas
 * does the same for the numbered lines of a template. Each test first saves a header through
 * NuevaPlantilla, whose Guardar fills Cols.ID, and then saves lines keyed by that ID and a line
 * number. Reads go through ListKey or the _Listar methods, which return false and set MsgError to
 * "No hay datos por mostrar" when nothing matches. Deleting a header removes its lines only when
 * Eliminar gets true.
 */
using WELVAVEX.Contabilidad;
using Xunit;

namespace WELVAVEX.Contabilidad.Tests
{
    /// <summary>Entry templates: their headers (TEncaPlantillas) and lines (TDetallePlantillas).</summary>
    public class PlantillasTests
    {
        /// <summary>
        /// Saves a header with a fixed Tipo 1, Aprobado true and a description of "de " plus the
        /// name, and fails the test unless Guardar succeeds, so callers get an object whose Cols.ID
        /// was filled by the save; dates not passed stay null.
        /// </summary>
        private static TEncaPlantillas NuevaPlantilla(int empresa, string nombre, int tipoAsiento, bool recurrente,
            DateTime? ini = null, DateTime? fin = null, DateTime? act = null)
        {
            var enca = new TEncaPlantillas(Db.Conexion());
            enca.Cols = new TRegEncaPlantillas { Empresa = empresa, Tipo = 1, Nombre = nombre, Descripcion = "de " + nombre, Tipo_Asiento = tipoAsiento, Aprobado = true, Comentario = "ok", Recurrencia = recurrente, FechaIni = ini, FechaFin = fin, FechaAct = act, Usuario_Modifica = "ana" };
            Assert.True(enca.Guardar(), enca.MsgError);
            return enca;
        }

        /// <summary>
        /// Loads one header by ID through ListKey and fails the test when the row is missing, so a
        /// bare call works as an existence check.
        /// </summary>
        private static TEncaPlantillas Leer(int id)
        {
            var enca = new TEncaPlantillas(Db.Conexion());
            enca.Cols.ID = id;
            Assert.True(enca.ListKey(), enca.MsgError);
            return enca;
        }

        [Fact]
        public void Una_plantilla_se_guarda_con_sus_lineas_se_lista_y_se_elimina_con_ellas()
        {
            int empresa = Db.NuevaEmpresa();
            var tipo = new TTipoAsientos(Db.Conexion());
            // The entry type is stored with ID 3, the same number later passed as Tipo_Asiento to
            // the first template.
            tipo.Cols = new TRegTipoAsientos { ID = 3, Empresa = empresa, Nombre = "Diario", Fecha_Actualizacion = DateTime.Today, Usuario_Modifica = "ana" };
            Assert.True(tipo.Guardar(), tipo.MsgError);
            var cat = new TCatalogo(Db.Conexion());
            cat.Cols = new TRegCatalogo { Empresa = empresa, Cuenta = "1-01", Nombre = "Caja", Padres = "1", Tipo = 1, Nivel = 2, Estado = 1, CuentaSAP = "", Usuario_Modifica = "ana" };
            Assert.True(cat.Guardar(), cat.MsgError);
            // A template line stores the catalogue row's numeric id in Cuenta, not the code
            // "1-01"; the listing later shows the code and name for that id again.
            int cuenta = Convert.ToInt32(Db.Valor("select id from catalogo where empresa = $1 and cuenta = '1-01'", empresa));
            var cc = new TCentroCosto(Db.Conexion());
            cc.Cols = new TRegCentroCosto { Empresa = empresa, Centro_Costo = "01-02", Nombre = "Ventas", Padres = "01", Nivel = 2, Estado = 1, Usuario_Modifica = "ana" };
            Assert.True(cc.Guardar(), cc.MsgError);
            // The query filters only by company, which is enough because this company has a single
            // cost centre.
            int centro = Convert.ToInt32(Db.Valor("select id from catalogo_centro_costo where empresa = $1", empresa));

            // The ID comes from the PLANTILLAS counter; a null FechaFin and a 1900 FechaAct are left out.
            var enca = NuevaPlantilla(empresa, "Planilla mensual", 3, false, new DateTime(2024, 1, 1), null, new DateTime(1900, 1, 1));
            int id = enca.Cols.ID;
            Assert.True(id > 0);
            // The counter row sits under company 0 and holds the next free number, so right after
            // this save it reads id + 1.
            Assert.Equal(id + 1, Convert.ToInt32(Db.Valor("select value from contadores where empresa = 0 and nombre = 'PLANTILLAS'")));

            var det = new TDetallePlantillas(Db.Conexion());
            det.Cols = new TRegDetallePlantillas { Plantilla = id, Linea = 1, Cuenta = cuenta, Fecha = new DateTime(2024, 3, 5), Documento = "F-1", Descripcion = "Salarios", Debito = 1500.25m, Centro_Costo = centro };
            Assert.True(det.Guardar(), det.MsgError);
            det.Cols = new TRegDetallePlantillas { Plantilla = id, Linea = 2, Cuenta = cuenta, Fecha = new DateTime(1900, 1, 1), Documento = "F-1", Descripcion = "Bancos", Credito = 1500.25m };
            Assert.True(det.Guardar(), det.MsgError);
            Assert.False(det.Guardar());                        // the same line again is refused
            Assert.NotEqual("", det.MsgError);

            Assert.True(det.PlantillasDetalle_Listar(id), det.MsgError);
            Assert.Equal(2, det.ColsList.Count);
            var l1 = det.ColsList.Single(l => l.Linea == 1);
            Assert.Equal((id, cuenta, "1-01", "Caja", 1500.25m, 0m), (l1.Plantilla, l1.Cuenta, l1.CuentaStr, l1.NombreCuenta, l1.Debito, l1.Credito));
            Assert.Equal((centro, "01-02", new DateTime(2024, 3, 5), "F-1"), (l1.Centro_Costo, l1.Centro_CostoStr, l1.Fecha, l1.Documento));
            var l2 = det.ColsList.Single(l => l.Linea == 2);
            Assert.Equal(("Caja", 1500.25m, "Bancos"), (l2.NombreCuenta, l2.Credito, l2.Descripcion));
            Assert.Null(l2.Centro_CostoStr);                    // no cost centre 0: the left join keeps the line
            Assert.Null(l2.Fecha);

            // With only Plantilla set, ListKey loads one of the template's lines, either 1 or 2,
            // and its Fecha_Actualizacion, which the test never set, must be recent.
            det.Cols = new TRegDetallePlantillas { Plantilla = id };
            Assert.True(det.ListKey(), det.MsgError);
            Assert.Equal(id, det.Cols.Plantilla);
            Assert.Contains(det.Cols.Linea, new[] { 1, 2 });
            Assert.True(det.Cols.Fecha_Actualizacion > DateTime.Today.AddDays(-1));

            var leida = Leer(id);
            // Recurrencia false and Tipo 1 come back as saved, while Aprobado and Comentario carry
            // NuevaPlantilla's fixed values.
            Assert.Equal((empresa, 1, "Planilla mensual", "de Planilla mensual", 3, true, "ok", false),
                (leida.Cols.Empresa, leida.Cols.Tipo, leida.Cols.Nombre, leida.Cols.Descripcion, leida.Cols.Tipo_Asiento, leida.Cols.Aprobado, leida.Cols.Comentario, leida.Cols.Recurrencia));
            Assert.Equal(new DateTime(2024, 1, 1), leida.Cols.FechaIni);
            Assert.Null(leida.Cols.FechaFin);
            Assert.Null(leida.Cols.FechaAct);

            // A second template in the same company lets the filters be told apart: type 4 selects
            // only it, and the name "Plan" selects only the first.
            int otra = NuevaPlantilla(empresa, "Cierre", 4, false).Cols.ID;
            var lista = new TEncaPlantillas(Db.Conexion());
            Assert.True(lista.EncaPlantillas_Listar(new ParamFilter { Empresa = empresa }), lista.MsgError);
            Assert.Equal(new[] { id, otra }, lista.ColsList.Select(p => p.ID).OrderBy(x => x));
            Assert.True(lista.EncaPlantillas_Listar(new ParamFilter { Empresa = empresa, intTipo = 4 }), lista.MsgError);
            Assert.Equal(otra, Assert.Single(lista.ColsList).ID);
            Assert.True(lista.EncaPlantillas_Listar(new ParamFilter { Empresa = empresa, Nombre = "Plan" }), lista.MsgError);
            Assert.Equal(id, Assert.Single(lista.ColsList).ID);
            Assert.False(lista.EncaPlantillas_Listar(new ParamFilter { Empresa = empresa, Nombre = "mensual" }));  // a prefix, not a part
            Assert.Equal("No hay datos por mostrar", lista.MsgError);

            // Eliminar(true) deletes the header and its lines, so both reads below fail, while
            // Leer(otra) confirms that the company's other template survives.
            Assert.True(leida.Eliminar(true), leida.MsgError);
            Assert.False(leida.ListKey());
            Assert.Equal("No hay datos por mostrar", leida.MsgError);
            Assert.False(det.PlantillasDetalle_Listar(id));
            Assert.False(det.ListKey());
            Assert.Equal("No hay datos por mostrar", det.MsgError);
            Leer(otra);
        }

        [Fact]
        public void Eliminar_sin_detalle_deja_las_lineas_y_el_detalle_se_borra_entero()
        {
            int empresa = Db.NuevaEmpresa();
            var enca = NuevaPlantilla(empresa, "Provision", 3, false);
            int id = enca.Cols.ID;
            var det = new TDetallePlantillas(Db.Conexion());
            foreach (int linea in new[] { 1, 2, 3 })
            {
                // Account 999999 has no catalogue row, and each debit equals the line number,
                // giving 1, 2 and 3.
                det.Cols = new TRegDetallePlantillas { Plantilla = id, Linea = linea, Cuenta = 999999, Descripcion = "L" + linea, Debito = linea };
                Assert.True(det.Guardar(), det.MsgError);
            }
            Assert.True(det.PlantillasDetalle_Listar(id), det.MsgError);
            Assert.All(det.ColsList, l => Assert.Null(l.CuentaStr));   // an account with no match still lists

            // Without the flag only the header goes, and the three lines stay listable under the
            // old ID.
            Assert.True(enca.Eliminar(), enca.MsgError);
            Assert.False(enca.ListKey());
            Assert.True(det.PlantillasDetalle_Listar(id), det.MsgError);
            Assert.Equal(3, det.ColsList.Count);

            det.Cols = new TRegDetallePlantillas { Plantilla = id, Linea = 2 };
            Assert.True(det.Eliminar(), det.MsgError);            // every line of the template, not line 2 alone
            Assert.False(det.PlantillasDetalle_Listar(id));
            Assert.True(enca.Eliminar(true), enca.MsgError);     // nothing left to delete is not an error
        }

        [Fact]
        public void Modificar_reescribe_la_plantilla_y_ModificarFechaAct_solo_las_recurrentes_de_su_empresa()
        {
            int empresa = Db.NuevaEmpresa();
            var enca = NuevaPlantilla(empresa, "Alquiler", 3, true, new DateTime(2024, 1, 1), new DateTime(2024, 12, 31), new DateTime(2024, 1, 31));
            int id = enca.Cols.ID;
            // The negated company is written to Cols, but the read-back expects the original
            // company, so Modificar keeps the stored Empresa while it rewrites the name, entry
            // type, approval, dates and user.
            enca.Cols.Empresa = -empresa;
            enca.Cols.Nombre = "Alquiler oficina";
            enca.Cols.Tipo_Asiento = 5;
            enca.Cols.Aprobado = false;
            enca.Cols.FechaFin = null;                           // clears the stored date
            enca.Cols.Usuario_Modifica = "luis";
            Assert.True(enca.Modificar(), enca.MsgError);
            var leida = Leer(id);
            Assert.Equal((empresa, "Alquiler oficina", 5, false, true), (leida.Cols.Empresa, leida.Cols.Nombre, leida.Cols.Tipo_Asiento, leida.Cols.Aprobado, leida.Cols.Recurrencia));
            Assert.Null(leida.Cols.FechaFin);
            // FechaIni and FechaAct were not changed in Cols and keep their saved values.
            Assert.Equal((new DateTime(2024, 1, 1), new DateTime(2024, 1, 31)), (leida.Cols.FechaIni.Value, leida.Cols.FechaAct.Value));
            Assert.Equal("luis", Db.Valor("select usuario_modifica from enca_plantillas where id = $1", id));

            var fa = new TEncaPlantillas(Db.Conexion());
            // ModificarFechaAct matches on both ID and company; with the negated company it still
            // returns true and leaves the stored date alone.
            fa.Cols = new TRegEncaPlantillas { ID = id, Empresa = -empresa, FechaAct = new DateTime(2024, 2, 29) };
            Assert.True(fa.ModificarFechaAct(), fa.MsgError);    // another company's ID: no row changes
            Assert.Equal(new DateTime(2024, 1, 31), Leer(id).Cols.FechaAct);
            fa.Cols.Empresa = empresa;
            Assert.True(fa.ModificarFechaAct(), fa.MsgError);
            Assert.Equal(new DateTime(2024, 2, 29), Leer(id).Cols.FechaAct);

            // A non-recurring template of the right company shows that the update also requires
            // Recurrencia.
            int unica = NuevaPlantilla(empresa, "Unica", 3, false, act: new DateTime(2024, 1, 31)).Cols.ID;
            fa.Cols.ID = unica;
            Assert.True(fa.ModificarFechaAct(), fa.MsgError);    // not recurring: no row changes
            Assert.Equal(new DateTime(2024, 1, 31), Leer(unica).Cols.FechaAct);
        }

        [Fact]
        public void Las_recurrentes_no_usadas_son_las_vigentes_en_la_fecha_con_su_ultimo_uso_en_su_rango()
        {
            int empresa = Db.NuevaEmpresa();
            var ene = new DateTime(2024, 1, 1);
            var dic = new DateTime(2024, 12, 31);
            // Eight templates belong to this company and one to the negated company. On 15 March
            // 2024 every one except "Vigente" fails one condition: the date lies outside FechaIni
            // to FechaFin, FechaAct is null, the template is not recurring, the last use falls
            // before FechaIni or after FechaFin, or the template was already used on the query
            // date.
            int vigente = NuevaPlantilla(empresa, "Vigente", 3, true, ene, dic, new DateTime(2024, 2, 29)).Cols.ID;
            NuevaPlantilla(empresa, "Hasta el 15", 3, true, ene, new DateTime(2024, 3, 15), new DateTime(2024, 3, 15));
            NuevaPlantilla(empresa, "Sin uso", 3, true, ene, dic);                                   // FechaAct NULL
            NuevaPlantilla(empresa, "No recurrente", 3, false, ene, dic, new DateTime(2024, 2, 29));
            NuevaPlantilla(empresa, "Desde abril", 3, true, new DateTime(2024, 4, 1), dic, new DateTime(2024, 4, 30));
            NuevaPlantilla(empresa, "Hasta febrero", 3, true, ene, new DateTime(2024, 2, 29), new DateTime(2024, 2, 1));
            NuevaPlantilla(empresa, "Uso previo", 3, true, ene, dic, new DateTime(2023, 12, 31));
            NuevaPlantilla(empresa, "Uso posterior", 3, true, ene, new DateTime(2024, 6, 30), new DateTime(2024, 7, 1));
            NuevaPlantilla(-empresa, "Otra empresa", 3, true, ene, dic, new DateTime(2024, 2, 29));

            var enca = new TEncaPlantillas(Db.Conexion());
            // The argument carries a time of 18:00, and the expected result still counts the 15
            // March FechaAct of "Hasta el 15" as a use on this date.
            Assert.True(enca.EncaPlantillas_ListarPlantillasRecurentesNoUsadas(empresa, new DateTime(2024, 3, 15, 18, 0, 0)), enca.MsgError);
            Assert.Equal(vigente, Assert.Single(enca.ColsList).ID);   // "Hasta el 15" was already used on the 15th
            Assert.All(enca.ColsList, p => Assert.True(p.Recurrencia));

            // On 1 January 2025 every FechaFin has passed, so no template qualifies.
            Assert.False(enca.EncaPlantillas_ListarPlantillasRecurentesNoUsadas(empresa, new DateTime(2025, 1, 1)));
            Assert.Equal("No hay datos por mostrar", enca.MsgError);
            Assert.Single(enca.ColsList);                       // an empty result keeps the earlier list
        }

        [Fact]
        public void Un_alta_rechazada_gasta_su_numero_y_devuelve_el_error()
        {
            int empresa = Db.NuevaEmpresa();
            var enca = new TEncaPlantillas(Db.Conexion());
            // Only the company, an over-long name and the user are set; the other fields keep
            // their defaults.
            enca.Cols = new TRegEncaPlantillas { Empresa = empresa, Nombre = new string('x', 151), Usuario_Modifica = "ana" };
            Assert.False(enca.Guardar());                        // longer than the column
            Assert.NotEqual("", enca.MsgError);
            // The failed insert still leaves a positive ID in Cols, yet no row with that ID
            // exists, so the number is taken from the counter before the insert and is not given
            // back.
            int gastado = enca.Cols.ID;
            Assert.True(gastado > 0);
            Assert.Null(Db.Valor("select id from enca_plantillas where id = $1", gastado));

            // The next successful save gets a larger ID, and the spent number never becomes
            // readable through ListKey.
            Assert.True(NuevaPlantilla(empresa, "Despues", 3, false).Cols.ID > gastado);
            var rota = new TEncaPlantillas(Db.Conexion());
            rota.Cols.ID = gastado;
            Assert.False(rota.ListKey());
            Assert.Equal("No hay datos por mostrar", rota.MsgError);
        }
    }
}
