/*
 * Reads and writes rows of the Catalogo_Hist table, each located by company, period start, period
 * end and account, with thirteen balance columns Saldo_00 to Saldo_12 and an update date. The
 * update, delete, keyed read and insert operations take both their key and their values from the
 * single record in Cols. The listing methods fill ColsList instead. Each read first adds its
 * result table to the inherited _Data set, then maps rows through Record_Col. Two other operations
 * work differently: one copies every account of one company from Catalogo into a chosen period
 * with a single INSERT ... SELECT, and another builds raw SQL that compares actual balances to
 * Presupuesto_Hist budgets. The data methods catch their own exceptions and report failure by
 * returning false, or -1 for the consecutive number, leaving the reason in MsgError.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using WELVAVEX.AccesoTablas;

using WELVAVEX.Mensajes;


namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// MsgError, _Transaccion, _Data, _Eof and Clear are not declared here and are used as
    /// inherited from TManagerTable. Every SQL builder below is constructed with
    /// _Transaccion.Conexion.
    /// </summary>
    public class TCatalogoHist : TManagerTable
    {
        #region "Miembros de la clase"
        // Variables que se manejaran como propiedades
        public List<TRegCatalogoHist> ColsList { get; set; }
        /// <summary>
        /// Holds the key and values for Modificar, Eliminar, ListKey and Guardar, and the period
        /// for GuardarDesdeCatalogo. Record_Col also writes into this property, so every read
        /// replaces it.
        /// </summary>
        public TRegCatalogoHist Cols { get; set; }

        // Constructor publico
        public TCatalogoHist(Acceso_Generico pConexion) : base(pConexion)
        {
            // Both holders start non-null, so callers can read Cols and ColsList before any query
            // has run.
            Cols = new TRegCatalogoHist();
            ColsList = new List<TRegCatalogoHist>();
            // An empty MsgError means no failure has been recorded since construction; each
            // failing method overwrites it.
            MsgError = "";
        }
        /// <summary>
        /// Updates the balances and update date of one row. The four key fields of Cols choose the
        /// row, and the remaining fields of Cols supply the new values. Returns true if the
        /// statement executes, whether or not a row matched.
        /// </summary>
        public Boolean Modificar()
        {
            try
            {
                Boolean result = true;

                // Tabla a la que se le harán los cambios
                TUpdate sqlTable = new TUpdate(this._Transaccion.Conexion);
                // The key columns are not in the SET list, so this method cannot move a row to
                // another company, period or account; that takes Eliminar followed by Guardar.
                sqlTable.Table = "Catalogo_Hist";

                // Campos a modificar
                sqlTable.SetValue("Saldo_00", new TValue(Cols.Saldo_00));
                // Every month column is written on each call, so Cols must carry the full set of
                // balances. A field left at its default overwrites the stored value with 0.
                sqlTable.SetValue("Saldo_01", new TValue(Cols.Saldo_01));
                sqlTable.SetValue("Saldo_02", new TValue(Cols.Saldo_02));
                sqlTable.SetValue("Saldo_03", new TValue(Cols.Saldo_03));
                sqlTable.SetValue("Saldo_04", new TValue(Cols.Saldo_04));
                sqlTable.SetValue("Saldo_05", new TValue(Cols.Saldo_05));
                sqlTable.SetValue("Saldo_06", new TValue(Cols.Saldo_06));
                sqlTable.SetValue("Saldo_07", new TValue(Cols.Saldo_07));
                sqlTable.SetValue("Saldo_08", new TValue(Cols.Saldo_08));
                sqlTable.SetValue("Saldo_09", new TValue(Cols.Saldo_09));
                sqlTable.SetValue("Saldo_10", new TValue(Cols.Saldo_10));
                sqlTable.SetValue("Saldo_11", new TValue(Cols.Saldo_11));
                sqlTable.SetValue("Saldo_12", new TValue(Cols.Saldo_12));
                // Fecha_Actualizacion comes from Cols as given; this method does not stamp the
                // current time itself.
                sqlTable.SetValue("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));

                // Busco el registro a modificar
                sqlTable.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                // All four conditions are ANDed, so only a row matching company, both period
                // bounds and account is touched. Period dates must match exactly as stored.
                sqlTable.Where(new TField("InicioPeriodo"), OperadoresFiltros.Igual, new TValue(Cols.InicioPeriodo));
                sqlTable.Where(new TField("FinPeriodo"), OperadoresFiltros.Igual, new TValue(Cols.FinPeriodo));
                sqlTable.Where(new TField("Cuenta"), OperadoresFiltros.Igual, new TValue(Cols.Cuenta));
                // Execute reporting failure is a separate path from an exception; both end with
                // false and MsgError set.
                if (!sqlTable.Execute())
                {
                    // Logs the builder's error text under the method name before copying it into
                    // MsgError for the caller.
                    Metodos.Save_Msg(this, sqlTable.MSG_Error, "Modificar");
                    MsgError = sqlTable.MSG_Error;
                    result = false;
                }
                // result stays true unless Execute failed, so true means the statement ran, not
                // that a row changed.
                return result;
            }
            catch (Exception ex)
            {
                // Any exception while building or running the statement, including a null Cols or
                // connection, ends here and is turned into a false return.
                Metodos.Save_Msg(this, ex.Message, "Modificar");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Deletes the row whose company, period bounds and account equal those in Cols. Only the
        /// key fields of Cols are read.
        /// </summary>
        public Boolean Eliminar()
        {
            try
            {
                Boolean result = true;
                // Tabla a la que se le harán los cambios
                TDelete sqlTable = new TDelete(this._Transaccion.Conexion);
                sqlTable.Table = "Catalogo_Hist";
                // Uses the same four-column filter as Modificar. A caller that sets only some key
                // fields still sends the rest with their defaults, which normally matches nothing.
                sqlTable.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                sqlTable.Where(new TField("InicioPeriodo"), OperadoresFiltros.Igual, new TValue(Cols.InicioPeriodo));
                sqlTable.Where(new TField("FinPeriodo"), OperadoresFiltros.Igual, new TValue(Cols.FinPeriodo));
                sqlTable.Where(new TField("Cuenta"), OperadoresFiltros.Igual, new TValue(Cols.Cuenta));
                // Si la ejecución no es correcta, informo del error
                if (!sqlTable.Execute())
                {
                    // Failure is logged under the tag "Eliminar" and mirrored in MsgError; the
                    // method returns false without throwing.
                    Metodos.Save_Msg(this, sqlTable.MSG_Error, "Eliminar");
                    MsgError = sqlTable.MSG_Error;
                    result = false;
                }
                return result;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Eliminar");
                MsgError = ex.Message;
                return false;
            }
        } 
        /// <summary>
        /// Reads the single row matching the four key fields in Cols and, on success, replaces Cols
        /// with the loaded values taken from the first returned row.
        /// </summary>
        public Boolean ListKey()
        {
            try
            {
                // Selects every stored column explicitly, so Record_Col finds each one and uses
                // none of its defaults except Columna and Total, which this table does not have.
                TQuery sqlQuery = new TQuery(this._Transaccion.Conexion);
                sqlQuery.Selected(new TField("A", "Empresa"));
                sqlQuery.Selected(new TField("A", "InicioPeriodo"));
                sqlQuery.Selected(new TField("A", "FinPeriodo"));
                sqlQuery.Selected(new TField("A", "Cuenta"));
                sqlQuery.Selected(new TField("A", "Saldo_00"));
                sqlQuery.Selected(new TField("A", "Saldo_01"));
                sqlQuery.Selected(new TField("A", "Saldo_02"));
                sqlQuery.Selected(new TField("A", "Saldo_03"));
                sqlQuery.Selected(new TField("A", "Saldo_04"));
                sqlQuery.Selected(new TField("A", "Saldo_05"));
                sqlQuery.Selected(new TField("A", "Saldo_06"));
                sqlQuery.Selected(new TField("A", "Saldo_07"));
                sqlQuery.Selected(new TField("A", "Saldo_08"));
                sqlQuery.Selected(new TField("A", "Saldo_09"));
                sqlQuery.Selected(new TField("A", "Saldo_10"));
                sqlQuery.Selected(new TField("A", "Saldo_11"));
                sqlQuery.Selected(new TField("A", "Saldo_12"));
                sqlQuery.Selected(new TField("A", "Fecha_Actualizacion"));
                // The table is aliased A, and all selected and filtered fields are qualified with
                // that alias to match.
                sqlQuery.From(new TFrom("Catalogo_Hist", "A", true));

                // The filter values are read from Cols before Record_Load replaces it, so the key
                // used is the one the caller set.
                sqlQuery.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                sqlQuery.Where(new TField("A", "InicioPeriodo"), OperadoresFiltros.Igual, new TValue(Cols.InicioPeriodo));
                sqlQuery.Where(new TField("A", "FinPeriodo"), OperadoresFiltros.Igual, new TValue(Cols.FinPeriodo));
                sqlQuery.Where(new TField("A", "Cuenta"), OperadoresFiltros.Igual, new TValue(Cols.Cuenta));
                // Open returning true with zero rows means the query ran but found nothing; that
                // case is handled separately from a query error.
                if (sqlQuery.Open())
                {
                    if (sqlQuery.RowCount > 0)
                    {
                        // _Eof is set false only when at least one row was found; the not-found
                        // and error paths leave it as it was.
                        _Eof = false;
                        // Clear runs before the new table is added, which matters because
                        // Record_Load reads _Data.Tables[0].
                        this.Clear();
                        _Data.Tables.Add(sqlQuery.Data);
                        // Only the first row is mapped. With the full key in the filter, the
                        // result is expected to hold at most one row.
                        Record_Load();
                        
                        return true;
                    }

                    // The logged text and the MsgError text differ: the log says the record was
                    // not found, and the caller sees the no-data message.
                    Metodos.Save_Msg(this, "No se encontró el registro", "ListKey");
                    MsgError = "No hay datos por mostrar";
                    return false;
                }

                // Reached only when Open itself fails; the builder's own error text goes to both
                // the log and MsgError.
                Metodos.Save_Msg(this, sqlQuery.MSG_Error, "ListKey");
                MsgError = sqlQuery.MSG_Error;
                return false;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "ListKey");
                MsgError = ex.Message;
                return false;
            }
        }        
        /// <summary>
        /// Inserts one row built entirely from Cols: key fields, all thirteen balances and the
        /// update date. Returns true when the insert executes.
        /// </summary>
        public Boolean Guardar()
        {
            try
            {
                Boolean result = true;
                // Tabla a la que se le harán los cambios
                TInsert sqlTable = new TInsert(this._Transaccion.Conexion);
                sqlTable.Table = "Catalogo_Hist";             
                // Key columns come straight from Cols. If a row with the same key already exists,
                // any rejection comes back through Execute failing, and MsgError then carries the
                // database message.
                sqlTable.Into("Empresa", new TValue(Cols.Empresa));
                sqlTable.Into("InicioPeriodo", new TValue(Cols.InicioPeriodo));
                sqlTable.Into("FinPeriodo", new TValue(Cols.FinPeriodo));
                sqlTable.Into("Cuenta", new TValue(Cols.Cuenta));
                sqlTable.Into("Saldo_00", new TValue(Cols.Saldo_00));
                sqlTable.Into("Saldo_01", new TValue(Cols.Saldo_01));
                sqlTable.Into("Saldo_02", new TValue(Cols.Saldo_02));
                sqlTable.Into("Saldo_03", new TValue(Cols.Saldo_03));
                sqlTable.Into("Saldo_04", new TValue(Cols.Saldo_04));
                sqlTable.Into("Saldo_05", new TValue(Cols.Saldo_05));
                sqlTable.Into("Saldo_06", new TValue(Cols.Saldo_06));
                sqlTable.Into("Saldo_07", new TValue(Cols.Saldo_07));
                sqlTable.Into("Saldo_08", new TValue(Cols.Saldo_08));
                sqlTable.Into("Saldo_09", new TValue(Cols.Saldo_09));
                sqlTable.Into("Saldo_10", new TValue(Cols.Saldo_10));
                sqlTable.Into("Saldo_11", new TValue(Cols.Saldo_11));
                sqlTable.Into("Saldo_12", new TValue(Cols.Saldo_12));
                // As in Modificar, the update date is taken from Cols and not generated here.
                sqlTable.Into("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
                // Si la ejecución no es correcta, informo del error
                if (!sqlTable.Execute())
                {
                    // Failure is logged under "Guardar" and copied to MsgError, and the method
                    // returns false.
                    Metodos.Save_Msg(this, sqlTable.MSG_Error, "Guardar");
                    MsgError = sqlTable.MSG_Error;
                    result = false;
                }
                return result;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Guardar");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Copies every account row of company Cols.Empresa from Catalogo into Catalogo_Hist,
        /// tagging each copy with the period bounds in Cols, all in one INSERT ... SELECT. No rows
        /// are read back into memory.
        /// </summary>
        public Boolean GuardarDesdeCatalogo()
        {
            try
            {
                Boolean result = true;
                // Tabla a la que se le harán los cambios
                TInsert sqlTable = new TInsert(this._Transaccion.Conexion);

                // The subquery provides the source rows. The insert below maps its columns by
                // alias A, so the column aliases chosen here must match the names used in the Into
                // calls.
                TQuery sqlSubQuery = new TQuery(this._Transaccion.Conexion);

               
                // Empresa comes from each Catalogo row, though the filter below limits the rows to
                // Cols.Empresa, so every copied row carries that company.
                sqlSubQuery.Selected(new TField("B", "Empresa"));
                // The period bounds are not columns of Catalogo. They are sent as yyyyMMdd text
                // constants, aliased to InicioPeriodo and FinPeriodo, so every copied row gets the
                // same two period values from Cols.
                sqlSubQuery.Selected(new TValue(String.Format("{0:yyyyMMdd}", Cols.InicioPeriodo), "InicioPeriodo"));
                sqlSubQuery.Selected(new TValue(String.Format("{0:yyyyMMdd}", Cols.FinPeriodo), "FinPeriodo"));
                // Catalogo's ID column becomes the Cuenta key in the history table, as mapped on
                // the Into line for Cuenta.
                sqlSubQuery.Selected(new TField("B", "ID"));
                sqlSubQuery.Selected(new TField("B", "Saldo_00"));
                sqlSubQuery.Selected(new TField("B", "Saldo_01"));
                sqlSubQuery.Selected(new TField("B", "Saldo_02"));
                sqlSubQuery.Selected(new TField("B", "Saldo_03"));
                sqlSubQuery.Selected(new TField("B", "Saldo_04"));
                sqlSubQuery.Selected(new TField("B", "Saldo_05"));
                sqlSubQuery.Selected(new TField("B", "Saldo_06"));
                sqlSubQuery.Selected(new TField("B", "Saldo_07"));
                sqlSubQuery.Selected(new TField("B", "Saldo_08"));
                sqlSubQuery.Selected(new TField("B", "Saldo_09"));
                sqlSubQuery.Selected(new TField("B", "Saldo_10"));
                sqlSubQuery.Selected(new TField("B", "Saldo_11"));
                sqlSubQuery.Selected(new TField("B", "Saldo_12"));              
                // The only filter is the company; every account of that company is copied, with no
                // condition on account type or balance.
                sqlSubQuery.From(new TFrom("Catalogo", "B", true));
                // The field is unqualified here, unlike the B-qualified selected fields; only
                // Catalogo is in this subquery's FROM.
                sqlSubQuery.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));




                // Target table for the copy. Running this twice for the same company and period
                // attempts to insert the same keys a second time.
                sqlTable.Table = "Catalogo_Hist";
                sqlTable.Into("Empresa", new TField("A", "Empresa"));
                sqlTable.Into("InicioPeriodo", new TField("A", "InicioPeriodo"));
                sqlTable.Into("FinPeriodo", new TField("A", "FinPeriodo"));
                // Maps the subquery's ID column onto Cuenta; this is the only column whose source
                // name differs from its target name.
                sqlTable.Into("Cuenta", new TField("A", "ID"));
                sqlTable.Into("Saldo_00", new TField("A", "Saldo_00"));
                sqlTable.Into("Saldo_01", new TField("A", "Saldo_01"));
                sqlTable.Into("Saldo_02", new TField("A", "Saldo_02"));
                sqlTable.Into("Saldo_03", new TField("A", "Saldo_03"));
                sqlTable.Into("Saldo_04", new TField("A", "Saldo_04"));
                sqlTable.Into("Saldo_05", new TField("A", "Saldo_05"));
                sqlTable.Into("Saldo_06", new TField("A", "Saldo_06"));
                sqlTable.Into("Saldo_07", new TField("A", "Saldo_07"));
                sqlTable.Into("Saldo_08", new TField("A", "Saldo_08"));
                sqlTable.Into("Saldo_09", new TField("A", "Saldo_09"));
                sqlTable.Into("Saldo_10", new TField("A", "Saldo_10"));
                sqlTable.Into("Saldo_11", new TField("A", "Saldo_11"));
                // Fecha_Actualizacion has no Into entry, so copied rows get whatever the table
                // gives a column that is not supplied.
                sqlTable.Into("Saldo_12", new TField("A", "Saldo_12"));
                // Making the subquery the FROM source with alias A is what makes the fields named
                // A above resolve to the subquery's columns.
                sqlTable.From(new TFrom(sqlSubQuery, "A"));


                // Si la ejecución no es correcta, informo del error
                if (!sqlTable.Execute())
                {
                    // One failed Execute rejects the whole statement, and the reason is logged and
                    // placed in MsgError.
                    Metodos.Save_Msg(this, sqlTable.MSG_Error, "GuardarDesdeCatalogo");
                    MsgError = sqlTable.MSG_Error;
                    result = false;
                }
                return result;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "GuardarDesdeCatalogo");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Lists Catalogo_Hist rows into ColsList, filtered optionally by company and account from
        /// pParam. Neither period column is filtered, so all periods are returned.
        /// </summary>
        public Boolean Listar(ParamFilter pParam)
        {
            try
            {
                // Creo el listado de los registros
                // Variable para hacer la consulta
                TQuery sqlTable = new TQuery(this._Transaccion.Conexion);
                // Selects the same column set as ListKey, so each list entry is mapped the same
                // way as a single keyed read.
                sqlTable.Selected(new TField("A", "Empresa"));
                sqlTable.Selected(new TField("A", "InicioPeriodo"));
                sqlTable.Selected(new TField("A", "FinPeriodo"));
                sqlTable.Selected(new TField("A", "Cuenta"));
                sqlTable.Selected(new TField("A", "Saldo_00"));
                sqlTable.Selected(new TField("A", "Saldo_01"));
                sqlTable.Selected(new TField("A", "Saldo_02"));
                sqlTable.Selected(new TField("A", "Saldo_03"));
                sqlTable.Selected(new TField("A", "Saldo_04"));
                sqlTable.Selected(new TField("A", "Saldo_05"));
                sqlTable.Selected(new TField("A", "Saldo_06"));
                sqlTable.Selected(new TField("A", "Saldo_07"));
                sqlTable.Selected(new TField("A", "Saldo_08"));
                sqlTable.Selected(new TField("A", "Saldo_09"));
                sqlTable.Selected(new TField("A", "Saldo_10"));
                sqlTable.Selected(new TField("A", "Saldo_11"));
                sqlTable.Selected(new TField("A", "Saldo_12"));
                sqlTable.Selected(new TField("A", "Fecha_Actualizacion"));
                // Without either optional filter below, the query returns every row of the table.
                sqlTable.From(new TFrom("Catalogo_Hist", "A", true));

                // Empresa
                if (pParam.Empresa > 0)
                {
                    // A company of 0 or less is treated as "all companies" and adds no condition.
                    sqlTable.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                }

                // Ctas
                if (pParam.Cuenta != null && pParam.Cuenta != "")
                {
                    // Both null and an empty string skip the account filter. This method reads
                    // pParam.Cuenta, unlike ListarTablaSaldos, which reads pParam.CtaContable.
                    sqlTable.Where(new TField("A", "Cuenta"), OperadoresFiltros.Igual, new TValue(pParam.Cuenta));
                }

                // As in ListKey, an opened query with no rows is kept apart from a query error.
                if (sqlTable.Open())
                {
                    // ColsList is rebuilt only when rows come back. On no rows or error, it keeps
                    // whatever a previous call loaded.
                    if (sqlTable.RowCount > 0)
                    {
                        _Eof = false;
                        this.Clear();
                        _Data.Tables.Add(sqlTable.Data);
                        // The rows replace what ColsList held before.
                        Record_Load_List();
                        return true;
                    }

                    // The no-rows case sets MsgError but writes nothing to the log, unlike the
                    // error path below.
                    MsgError = "No hay datos por mostrar";
                    return false;
                }

                // Query failures are logged under "Listar" before the method returns false.
                Metodos.Save_Msg(this, sqlTable.MSG_Error, "Listar");
                MsgError = sqlTable.MSG_Error;
                return false;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Listar");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Builds a three-part comparison for a single company, account and period: actual amounts
        /// ("Monto", Orden 1), budget ("Presupuesto", Orden 2) and their difference ("Diferencia",
        /// Orden 3). The rows come back sorted by Orden, so callers can rely on that order when
        /// they read ColsList. The rows replace ColsList through Record_Load_List. The
        /// Columna text ends up in ColumnaNombre, and Total in Total.
        /// </summary>
        public Boolean ListarTablaSaldos(ParamFilter pParam)
        {
            // All pParam values are concatenated into the SQL text: the numbers through ToString,
            // and FechaDesde and FechaHasta as quoted yyyyMMdd strings.
            try
            {
               
                // The statement is built as one text and handed to TQuery as a single selected
                // field, in place of the field-by-field builder calls used elsewhere.
                StringBuilder sbSQL = new StringBuilder("");
                // First branch, Orden 1: the actual balances of the one Catalogo_Hist row for the
                // company, account and period. Centro_Costo is a fixed 0 so that all three
                // branches have the same column list.
                sbSQL.AppendLine("  1 Orden,Empresa, Cuenta,'Monto' Columna,Saldo_00,Saldo_01,Saldo_02,Saldo_03,Saldo_04,Saldo_05,Saldo_06,Saldo_07,Saldo_08,Saldo_09,Saldo_10,Saldo_11,Saldo_12,0 Centro_Costo,                                                                                                                        ");
                // The actual Total adds all thirteen columns including Saldo_00. The budget branch
                // below forces Saldo_00 to 0 and leaves it out of its total.
                sbSQL.AppendLine("	(Saldo_00 +Saldo_01 + Saldo_02 + Saldo_03 + Saldo_04 + Saldo_05 + Saldo_06 + Saldo_07 + Saldo_08 + Saldo_09 + Saldo_10 + Saldo_11 + Saldo_12) Total                                                                                                                                        ");
                sbSQL.AppendLine("From Catalogo_Hist                                                                                                                                                                                                                                                                       ");
                // Company and account are inserted as bare numbers, and the period bounds as
                // quoted strings. All three branches repeat the same four conditions.
                sbSQL.AppendLine("Where Empresa = " + pParam.Empresa.ToString() + "                                                                                                                                                                                                                                         ");
                sbSQL.AppendLine("and Cuenta =  " + pParam.CtaContable.ToString() + "                                                                                                                                                                                                                                       ");
                sbSQL.AppendLine("and InicioPeriodo = '" + String.Format("{0:yyyyMMdd}", pParam.FechaDesde) + "'                                                                                                                                                                                                            ");
                sbSQL.AppendLine("and FinPeriodo =  '" + String.Format("{0:yyyyMMdd}", pParam.FechaHasta) + "'                                                                                                                                                                                                              ");
                // Plain UNION removes duplicate rows. The three branches differ in Orden and
                // Columna, so none of the three result rows are merged.
                sbSQL.AppendLine("union																																																																									");
                // Second branch, Orden 2: budget per month from Presupuesto_Hist. Saldo_00 is
                // fixed at 0 here.
                sbSQL.AppendLine("Select 2 Orden, C.Empresa, c.Cuenta, 'Presupuesto' Columna,0 Saldo_00,isnull(p.Saldo_01,0)Saldo_01,isnull(p.Saldo_02,0)Saldo_02,isnull(p.Saldo_03,0)Saldo_03,isnull(p.Saldo_04,0)Saldo_04,isnull(p.Saldo_05,0)Saldo_05,isnull(p.Saldo_06,0)Saldo_06,         ");
                // With no matching budget row, the left join leaves every p column null. isnull
                // then gives 0 for each month and -1 for Centro_Costo, marking that no budget row
                // was found.
                sbSQL.AppendLine("isnull(p.Saldo_07,0)Saldo_07,isnull(p.Saldo_08,0)Saldo_08,isnull(p.Saldo_09,0)Saldo_09,isnull(p.Saldo_10,0)Saldo_10,isnull(p.Saldo_11,0)Saldo_11,isnull(p.Saldo_12,0)Saldo_12,isnull(p.Centro_Costo,-1)Centro_Costo,																																															");
                // isnull wraps the whole twelve-month sum, so a missing budget row gives a Total
                // of 0 instead of null.
                sbSQL.AppendLine("	isnull(( p.Saldo_01 + p.Saldo_02 + p.Saldo_03 + p.Saldo_04 + p.Saldo_05 + p.Saldo_06 + p.Saldo_07 + p.Saldo_08 + p.Saldo_09 + p.Saldo_10 + p.Saldo_11 + p.Saldo_12),0) Total                                                                                                                                            ");
                sbSQL.AppendLine("From catalogo_Hist	C                                                                                                                                                                                                                                                                   ");
                // A LEFT JOIN from Catalogo_Hist keeps the budget row in the output even when no
                // budget exists, as long as the actual row exists.
                sbSQL.AppendLine("left join Presupuesto_Hist  P                                                                                                                                                                                                                                                            ");
                sbSQL.AppendLine("on P.empresa = C.Empresa                                                                                                                                                                                                                                                                 ");
                sbSQL.AppendLine("and P.Cuenta = C.Cuenta                                                                                                                                                                                                                                                                  ");
                sbSQL.AppendLine("and P.InicioPeriodo = C.InicioPeriodo 																																																									");
                sbSQL.AppendLine("and P.FinPeriodo =  C.FinPeriodo																																																										");
                // The cost-centre condition sits in the ON clause, not in WHERE. A budget for
                // another cost centre therefore produces the zero-filled row, not a missing row.
                sbSQL.AppendLine("and p.Centro_Costo =  " + pParam.Centro_Costo.ToString() + "                                                                                                                                                                                                                             ");
                sbSQL.AppendLine("Where C.Empresa = " + pParam.Empresa.ToString() + "                                                                                                                                                                                                                                       ");
                sbSQL.AppendLine("and C.Cuenta =  " + pParam.CtaContable.ToString() + "                                                                                                                                                                                                                                     ");
                sbSQL.AppendLine("and c.InicioPeriodo = '" + String.Format("{0:yyyyMMdd}", pParam.FechaDesde) + "'                                                                                                                                                                                                          ");
                sbSQL.AppendLine("and C.FinPeriodo =  '" + String.Format("{0:yyyyMMdd}", pParam.FechaHasta) + "'                                                                                                                                                                                                            ");
                // Third branch, Orden 3: the difference, computed by summing the actual row and a
                // negated copy of the budget row per month.
                sbSQL.AppendLine("union																																																																									");
                // Each month is the sum of the two inner rows. For example, actual Saldo_03 of
                // 1000 and budget Saldo_03 of 400 give 1000 + (-400) = 600.
                sbSQL.AppendLine("Select 3 Orden, a.Empresa,a.Cuenta, 'Diferencia' Columna,sum(Saldo_00),sum(Saldo_01)Saldo_01,sum(Saldo_02)Saldo_02,sum(Saldo_03)Saldo_03,sum(Saldo_04)Saldo_04,sum(Saldo_05)Saldo_05,sum(Saldo_06)Saldo_06,sum(Saldo_07)Saldo_07,sum(Saldo_08)Saldo_08,		");
                sbSQL.AppendLine("sum(Saldo_09)Saldo_09,sum(Saldo_10)Saldo_10,sum(Saldo_11)Saldo_11,sum(Saldo_12) Saldo_12,0 Centro_Costo,																																																							");
                // This branch's Total is recomputed from the thirteen summed month columns,
                // Saldo_00 included.
                sbSQL.AppendLine("(sum(Saldo_00 ) + sum(Saldo_01) + sum(Saldo_02 ) + sum( Saldo_03 ) + sum( Saldo_04 ) + sum( Saldo_05 ) + sum( Saldo_06 ) + sum( Saldo_07 ) + sum( Saldo_08 ) + sum( Saldo_09 ) + sum( Saldo_10 ) + sum( Saldo_11 ) + sum( Saldo_12)) Total					");
                // The derived table A holds exactly the actual row and the negated budget row for
                // the requested key; the outer query collapses them.
                sbSQL.AppendLine("from (																																																																								");
                // The inner actual row carries the same selection and filter as the first branch,
                // without the Orden column.
                sbSQL.AppendLine("Select Empresa, Cuenta,'Monto' Columna,Saldo_00,Saldo_01,Saldo_02,Saldo_03,Saldo_04,Saldo_05,Saldo_06,Saldo_07,Saldo_08,Saldo_09,Saldo_10,Saldo_11,Saldo_12,0 Centro_Costo,																																								");
                sbSQL.AppendLine("	( Saldo_01 + Saldo_02 + Saldo_03 + Saldo_04 + Saldo_05 + Saldo_06 + Saldo_07 + Saldo_08 + Saldo_09 + Saldo_10 + Saldo_11 + Saldo_12) Total																																												");
                sbSQL.AppendLine("From Catalogo_Hist																																																																							");
                sbSQL.AppendLine("Where Empresa = " + pParam.Empresa.ToString() + "                                                                                                                                                                                                                                         ");
                sbSQL.AppendLine("and Cuenta =  " + pParam.CtaContable.ToString() + "                                                                                                                                                                                                                                       ");
                sbSQL.AppendLine("and InicioPeriodo = '" + String.Format("{0:yyyyMMdd}", pParam.FechaDesde) + "'                                                                                                                                                                                                            ");
                sbSQL.AppendLine("and FinPeriodo =  '" + String.Format("{0:yyyyMMdd}", pParam.FechaHasta) + "'																																																							");
                sbSQL.AppendLine("union																																																																							");
                // Each budget month is multiplied by -1, so summing it with the actual value
                // yields actual minus budget.
                sbSQL.AppendLine("Select C.Empresa, c.Cuenta, 'Presupuesto' Columna,0 Saldo_00,(isnull(p.Saldo_01,0)) *-1 Saldo_01,(isnull(p.Saldo_02,0)) *-1 Saldo_02 ,(isnull(p.Saldo_03,0)) *-1 Saldo_03,(isnull(p.Saldo_04,0)) *-1 Saldo_04,(isnull(p.Saldo_05,0)) *-1 Saldo_05,	");
                sbSQL.AppendLine("(isnull(p.Saldo_06,0)) *-1 Saldo_06,(isnull(p.Saldo_07,0)) *-1 Saldo_07,(isnull(p.Saldo_08,0)) *-1 Saldo_08,																																																							");
                sbSQL.AppendLine("(isnull(p.Saldo_09,0)) *-1 Saldo_09,(isnull(p.Saldo_10,0)) *-1 Saldo_10,(isnull(p.Saldo_11,0)) *-1 Saldo_11,(isnull(p.Saldo_12,0) )*-1 Saldo_12,isnull(p.Centro_Costo,-1)Centro_Costo,																																										");
                // The budget total is negated the same way, keeping the inner totals consistent
                // with the negated months.
                sbSQL.AppendLine("	(isnull(( p.Saldo_01 + p.Saldo_02 + p.Saldo_03 + p.Saldo_04 + p.Saldo_05 + p.Saldo_06 + p.Saldo_07 + p.Saldo_08 + p.Saldo_09 + p.Saldo_10 + p.Saldo_11 + p.Saldo_12),0)) *-1 Total  																												");
                sbSQL.AppendLine("From catalogo_Hist 	C																																																															");
                sbSQL.AppendLine("left join Presupuesto_Hist P                                                                                                                                                                                                                                                             ");
                sbSQL.AppendLine("on P.empresa = C.Empresa                                                                                                                                                                                                                                                                 ");
                sbSQL.AppendLine("and P.Cuenta = C.Cuenta                                                                                                                                                                                                                                                                  ");
                sbSQL.AppendLine("and P.InicioPeriodo = C.InicioPeriodo 																																																									");
                sbSQL.AppendLine("and P.FinPeriodo =  C.FinPeriodo																																																										");
                sbSQL.AppendLine("and p.Centro_Costo =  " + pParam.Centro_Costo.ToString() + "                                                                                                                                                                                                                             ");
                sbSQL.AppendLine("Where C.Empresa = " + pParam.Empresa.ToString() + "                                                                                                                                                                                                                                      ");
                sbSQL.AppendLine("and C.Cuenta =  " + pParam.CtaContable.ToString() + "                                                                                                                                                                                                                                   ");
                sbSQL.AppendLine("and C.InicioPeriodo = '" + String.Format("{0:yyyyMMdd}", pParam.FechaDesde) + "'                                                                                                                                                                                                        ");
                sbSQL.AppendLine("and C.FinPeriodo =  '" + String.Format("{0:yyyyMMdd}", pParam.FechaHasta) + "'                                                                                                                                                                                                          ");
                // The alias A is what the outer group-by and select refer to.
                sbSQL.AppendLine(") as A																																																																	");
                // Grouping by company and account collapses the actual and negated-budget rows
                // into one difference row, since the inner filters fix both values.
                sbSQL.AppendLine("group by a.Empresa, a.Cuenta																																																																	");
                // ORDER BY applies to the whole union, giving the rows in the order Monto,
                // Presupuesto, Diferencia.
                sbSQL.AppendLine("order by Orden asc																																																															");

                // Variable para hacer la consulta
                TQuery sqlTable = new TQuery(this._Transaccion.Conexion);
                // The whole statement is passed as the text of one TField, so what TQuery does
                // with it depends on that class.
                sqlTable.Selected(new TField(sbSQL.ToString()));

                // Same outcome handling as Listar: rows replace ColsList, no rows sets MsgError
                // only, and an error is logged.
                if (sqlTable.Open())
                {
                    // When the requested actual row does not exist, all three branches are empty
                    // and the method returns false.
                    if (sqlTable.RowCount > 0)
                    {
                        _Eof = false;
                        this.Clear();
                        _Data.Tables.Add(sqlTable.Data);
                        // Columns absent from this result, such as the period dates and
                        // Fecha_Actualizacion, get Record_Col's defaults in each list entry.
                        Record_Load_List();
                        return true;
                    }

                    MsgError = "No hay datos por mostrar";
                    return false;
                }

                // Errors from this method are logged under the tag "Listar", the same tag as the
                // plain listing method.
                Metodos.Save_Msg(this, sqlTable.MSG_Error, "Listar");
                MsgError = sqlTable.MSG_Error;
                return false;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Listar");
                MsgError = ex.Message;
                return false;
            }
        }
       
        #endregion
        #region "Metodos"

        // Metodo privado para colocar los registros a la lista de columnas
        private void Record_Load_List()
        {
            // A new list object replaces the old one, so references a caller kept to the previous
            // ColsList still see the old rows.
            ColsList = new List<TRegCatalogoHist>();
            // Reads _Data.Tables[0]. This relies on the callers having run Clear before adding the
            // query result, so that the result is the first table.
            foreach (DataRow dr in _Data.Tables[0].Rows)
            {
                // Record_Col also assigns to Cols. After the loop, Cols is the same object as the
                // last element of ColsList, so editing Cols changes that list entry.
                var Reg = Record_Col(dr);
                ColsList.Add(Reg);
            }
        }

        /// <summary>
        /// Maps only the first row of _Data.Tables[0] into Cols. The callers invoke it only after
        /// checking that RowCount is positive, so that row exists.
        /// </summary>
        private void Record_Load()
        {
            this.Cols = new TRegCatalogoHist();
            // Record_Col already assigns Cols internally; this assignment stores the same object
            // again.
            this.Cols = Record_Col(_Data.Tables[0].Rows[0]);
        }

        /// <summary>
        /// Turns one DataRow into a new TRegCatalogoHist. Any column the result lacks falls back to
        /// 0, an empty string or the parsed DateTime constant, so one mapper serves both table rows
        /// and the comparison query.
        /// </summary>
        private TRegCatalogoHist Record_Col(DataRow pItem)
        {
            // Writes into the Cols property rather than a local variable, which is why every
            // mapped row also becomes the current Cols.
            Cols = new TRegCatalogoHist();

            // Contains only guards a missing column. A present column holding DBNull makes
            // Field<int> throw, and the caller's catch turns that into a false return.
            Cols.Empresa = (pItem.Table.Columns.Contains("Empresa") ? pItem.Field<int>("Empresa") : 0);
            // Field<DateTime> needs the column to arrive as DateTime. The fallback is parsed from
            // a constant string on each call.
            Cols.InicioPeriodo = (pItem.Table.Columns.Contains("InicioPeriodo") ? pItem.Field<DateTime>("InicioPeriodo") : DateTime.Parse("1900/01/01"));
            Cols.FinPeriodo = (pItem.Table.Columns.Contains("FinPeriodo") ? pItem.Field<DateTime>("FinPeriodo") : DateTime.Parse("1900/01/01"));
            Cols.Cuenta = (pItem.Table.Columns.Contains("Cuenta") ? pItem.Field<int>("Cuenta") : 0);
            Cols.Saldo_00 = (pItem.Table.Columns.Contains("Saldo_00") ? pItem.Field<decimal>("Saldo_00") : 0m);
            Cols.Saldo_01 = (pItem.Table.Columns.Contains("Saldo_01") ? pItem.Field<decimal>("Saldo_01") : 0m);
            Cols.Saldo_02 = (pItem.Table.Columns.Contains("Saldo_02") ? pItem.Field<decimal>("Saldo_02") : 0m);
            Cols.Saldo_03 = (pItem.Table.Columns.Contains("Saldo_03") ? pItem.Field<decimal>("Saldo_03") : 0m);
            Cols.Saldo_04 = (pItem.Table.Columns.Contains("Saldo_04") ? pItem.Field<decimal>("Saldo_04") : 0m);
            Cols.Saldo_05 = (pItem.Table.Columns.Contains("Saldo_05") ? pItem.Field<decimal>("Saldo_05") : 0m);
            Cols.Saldo_06 = (pItem.Table.Columns.Contains("Saldo_06") ? pItem.Field<decimal>("Saldo_06") : 0m);
            Cols.Saldo_07 = (pItem.Table.Columns.Contains("Saldo_07") ? pItem.Field<decimal>("Saldo_07") : 0m);
            Cols.Saldo_08 = (pItem.Table.Columns.Contains("Saldo_08") ? pItem.Field<decimal>("Saldo_08") : 0m);
            Cols.Saldo_09 = (pItem.Table.Columns.Contains("Saldo_09") ? pItem.Field<decimal>("Saldo_09") : 0m);
            Cols.Saldo_10 = (pItem.Table.Columns.Contains("Saldo_10") ? pItem.Field<decimal>("Saldo_10") : 0m);
            Cols.Saldo_11 = (pItem.Table.Columns.Contains("Saldo_11") ? pItem.Field<decimal>("Saldo_11") : 0m);
            Cols.Saldo_12 = (pItem.Table.Columns.Contains("Saldo_12") ? pItem.Field<decimal>("Saldo_12") : 0m);
            // The update date is present in keyed and list reads but absent from the comparison
            // query, where it gets the fallback.
            Cols.Fecha_Actualizacion = (pItem.Table.Columns.Contains("Fecha_Actualizacion") ? pItem.Field<DateTime>("Fecha_Actualizacion") : DateTime.Parse("1900/01/01"));
            // Columna exists only in the comparison query result, where it holds Monto,
            // Presupuesto or Diferencia; other reads leave ColumnaNombre empty.
            Cols.ColumnaNombre = (pItem.Table.Columns.Contains("Columna") ? pItem.Field<string>("Columna") : "");
            // Field<decimal> requires the Total column to arrive as decimal; a null Total throws
            // and is caught by the caller.
            Cols.Total = (pItem.Table.Columns.Contains("Total") ? pItem.Field<decimal>("Total") : 0.0m);

            // The returned object is the same instance now held in Cols.
            return Cols;
        }
        /// <summary>
        /// Runs the PL_Consecutivo stored procedure and returns the integer in the first column of
        /// its first result row, or -1 when the call fails.
        /// </summary>
        public Int32 Next_Identity()
        {
            try
            {
                // -1 doubles as the failure value, so callers must treat a negative result as an
                // error, not as a number to use.
                int vIdentity = -1;
                TStoreProcedure spQuery = new TStoreProcedure(this._Transaccion.Conexion);
                // Asks the procedure wrapper to return a result set; the value is read from
                // spQuery.Data below.
                spQuery.ResultData = true;
                spQuery.SpName = "PL_Consecutivo";
               
                if (spQuery.Execute())
                {
                    // Naming the result table lets it be found and removed by name on the next
                    // call.
                    spQuery.Data.TableName = "Consecutivo";
                    // DataTableCollection.Add throws on a duplicate table name, so any earlier
                    // Consecutivo table is removed first. Repeated calls therefore keep exactly
                    // one such table in _Data.
                    if (_Data.Tables.Contains("Consecutivo")) _Data.Tables.Remove("Consecutivo");
                    _Data.Tables.Add(spQuery.Data);
                    // If the procedure returns no rows, Rows[0] throws, and the catch below
                    // returns -1 with the exception message in MsgError.
                    vIdentity = spQuery.Data.Rows[0].Field<int>(0);
                }
                else
                {
                    // Unlike the catch path, a failed Execute sets MsgError without calling
                    // Metodos.Save_Msg.
                    MsgError = spQuery.MSG_Error;
                    vIdentity = -1;
                }
                return vIdentity;
            }
            catch (Exception ex)
            {
                // Any exception, including an empty or non-integer result, is logged under
                // "Next_Identity" and turned into -1.
                Metodos.Save_Msg(this, ex.Message, "Next_Identity");
                MsgError = ex.Message;
                return -1;
            }
        }

        #endregion
    }
}
