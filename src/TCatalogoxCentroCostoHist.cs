/*
 * Reads and writes rows of the Catalogo_x_Centro_Costo_Hist table, which holds per-period balances
 * (Saldo_00 to Saldo_12) for each company, ID and cost center. Single-row operations take their
 * values and key from the shared Cols register, and lists are loaded into ColsList. Reads follow
 * one path: a TQuery result replaces the tables in _Data, and Record_Col then turns its rows into
 * registers. GuardarDesdeCentroCosto copies every row of one company from Catalogo_x_Centro_Costo
 * into this table, stamped with the period in Cols. Each public method logs failures through
 * Metodos.Save_Msg, stores the text in MsgError and signals failure by its return value rather
 * than by throwing.
 */
using System;
using WELVAVEX.AccesoTablas;
using WELVAVEX.Mensajes;
using System.Data;
using WELVAVEX.AccesoDatos;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

namespace WELVAVEX.Contabilidad
{
    public class TCatalogoxCentroCostoHist : TManagerTable
    {
        /// <summary>
        /// The current record. It is the input for Modificar, Eliminar, Guardar, ListKey and
        /// GuardarDesdeCentroCosto, and the output of ListKey. Record_Col also overwrites it
        /// whenever it maps a row.
        /// </summary>
        public TRegCatalogoxCentroCostoHist Cols { get; set; }
        /// <summary>
        /// The rows loaded by Listar. Record_Load_List replaces it with a new list, so callers keep
        /// a reference to an old list only at their own choosing.
        /// </summary>
        public List<TRegCatalogoxCentroCostoHist> ColsList { get; set; }
        /// <summary>
        /// The constructor starts Cols and ColsList empty, so they are never null before the first
        /// query, and it clears MsgError.
        /// </summary>
        public TCatalogoxCentroCostoHist(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegCatalogoxCentroCostoHist();
            ColsList = new List<TRegCatalogoxCentroCostoHist>();
            this.MsgError = "";
        }
        /// <summary>
        /// Writes the thirteen balances and Fecha_Actualizacion from Cols to the row matched by all
        /// five key columns. The key columns themselves are never changed, so a key can only be
        /// altered by deleting the row and inserting it again. Returns false and sets MsgError if
        /// Execute reports failure or anything throws.
        /// </summary>
        public bool Modificar()
        {
            try
            {
                bool result = true;

                TUpdate Update = new TUpdate(this._Transaccion.Conexion)
                {
                    Table = "Catalogo_x_Centro_Costo_Hist"
                };
                // All thirteen Saldo columns are always written. Any balance left at its default
                // in Cols overwrites the stored value.
                Update.SetValue("Saldo_00", new TValue(Cols.Saldo_00));
                Update.SetValue("Saldo_01", new TValue(Cols.Saldo_01));
                Update.SetValue("Saldo_02", new TValue(Cols.Saldo_02));
                Update.SetValue("Saldo_03", new TValue(Cols.Saldo_03));
                Update.SetValue("Saldo_04", new TValue(Cols.Saldo_04));
                Update.SetValue("Saldo_05", new TValue(Cols.Saldo_05));
                Update.SetValue("Saldo_06", new TValue(Cols.Saldo_06));
                Update.SetValue("Saldo_07", new TValue(Cols.Saldo_07));
                Update.SetValue("Saldo_08", new TValue(Cols.Saldo_08));
                Update.SetValue("Saldo_09", new TValue(Cols.Saldo_09));
                Update.SetValue("Saldo_10", new TValue(Cols.Saldo_10));
                Update.SetValue("Saldo_11", new TValue(Cols.Saldo_11));
                Update.SetValue("Saldo_12", new TValue(Cols.Saldo_12));
                Update.SetValue("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));


                // These five equality filters make up the composite key. The dates are passed as
                // DateTime values, whereas ListKey compares against formatted strings.
                Update.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                Update.Where(new TField("InicioPeriodo"), OperadoresFiltros.Igual, new TValue(Cols.InicioPeriodo));
                Update.Where(new TField("FinPeriodo"), OperadoresFiltros.Igual, new TValue(Cols.FinPeriodo));

                Update.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                Update.Where(new TField("Centro_Costo"), OperadoresFiltros.Igual, new TValue(Cols.Centro_Costo));
                // Execute's error text is both logged, tagged with the method name, and kept in
                // MsgError for the caller.
                if (!Update.Execute())
                {
                    Metodos.Save_Msg(this, Update.MSG_Error, "Modificar");
                    this.MsgError = Update.MSG_Error;
                    result = false;
                }
                return result;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Modificar");
                this.MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Deletes the rows whose five key columns equal those in Cols. The filter is the same as
        /// in Modificar, so a record read by ListKey can be removed without changing Cols.
        /// </summary>
        public bool Eliminar()
        {
            try
            {
                bool result = true;

                TDelete Delete = new TDelete(this._Transaccion.Conexion)
                {
                    Table = "Catalogo_x_Centro_Costo_Hist"
                };

                Delete.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                Delete.Where(new TField("InicioPeriodo"), OperadoresFiltros.Igual, new TValue(Cols.InicioPeriodo));
                Delete.Where(new TField("FinPeriodo"), OperadoresFiltros.Igual, new TValue(Cols.FinPeriodo));
                Delete.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                Delete.Where(new TField("Centro_Costo"), OperadoresFiltros.Igual, new TValue(Cols.Centro_Costo));

                if (!Delete.Execute())
                {
                    Metodos.Save_Msg(this, Delete.MSG_Error, "Eliminar");
                    this.MsgError = Delete.MSG_Error;
                    result = false;
                }
                return result;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Eliminar");
                this.MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Loads one record by its full key into Cols. It returns true only when at least one row
        /// comes back, and then Record_Load maps only the first of them.
        /// </summary>
        public bool ListKey()
        {
            try
            {
                TQuery Query = new TQuery(this._Transaccion.Conexion);

                Query.Selected(new TField("A", "Empresa"));
                Query.Selected(new TField("A", "InicioPeriodo"));
                Query.Selected(new TField("A", "FinPeriodo"));
                Query.Selected(new TField("A", "ID"));
                Query.Selected(new TField("A", "Centro_Costo"));
                Query.Selected(new TField("A", "Saldo_00"));
                Query.Selected(new TField("A", "Saldo_01"));
                Query.Selected(new TField("A", "Saldo_02"));
                Query.Selected(new TField("A", "Saldo_03"));
                Query.Selected(new TField("A", "Saldo_04"));
                Query.Selected(new TField("A", "Saldo_05"));
                Query.Selected(new TField("A", "Saldo_06"));
                Query.Selected(new TField("A", "Saldo_07"));
                Query.Selected(new TField("A", "Saldo_08"));
                Query.Selected(new TField("A", "Saldo_09"));
                Query.Selected(new TField("A", "Saldo_10"));
                Query.Selected(new TField("A", "Saldo_11"));
                Query.Selected(new TField("A", "Saldo_12"));
                Query.Selected(new TField("A", "Fecha_Actualizacion"));

                Query.From(new TFrom("Catalogo_x_Centro_Costo_Hist", "A", true));

                Query.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                // The period dates are sent as text in yyyyMMdd form, with a four-digit year, then
                // month and day, and the time of day dropped. A period that starts on the first of
                // a month therefore matches whatever the time part in Cols.InicioPeriodo holds.
                Query.Where(new TField("A", "InicioPeriodo"), OperadoresFiltros.Igual,
                    new TValue($"{Cols.InicioPeriodo:yyyyMMdd}"));
                Query.Where(new TField("A", "FinPeriodo"), OperadoresFiltros.Igual,
                    new TValue($"{Cols.FinPeriodo:yyyyMMdd}"));

                Query.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                Query.Where(new TField("A", "Centro_Costo"), OperadoresFiltros.Igual, new TValue(Cols.Centro_Costo));

                if (Query.Open())
                {
                    // An empty result is reported as a failure. The logged text and the text
                    // stored in MsgError differ, so callers that show MsgError see the shorter
                    // message.
                    if (Query.RowCount > 0)
                    {
                        this._Eof = false;
                        // Clear runs before the new table is added, so _Data.Tables[0] is this
                        // query's result when Record_Load reads it.
                        Clear();
                        this._Data.Tables.Add(Query.Data);
                        Record_Load();
                        return true;
                    }
                    Metodos.Save_Msg(this, "No se encontró el registro", "ListKey");
                    this.MsgError = "No hay datos por mostrar";
                    return false;
                }

                Metodos.Save_Msg(this, Query.MSG_Error, "ListKey");
                this.MsgError = Query.MSG_Error;
                return false;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "ListKey");
                this.MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Inserts Cols as a new row, including all five key columns and all balances. Cols.ID must
        /// already hold the value to use, for example one obtained from Next_Identity. The method
        /// does not fetch an ID itself.
        /// </summary>
        public bool Guardar()
        {
            try
            {
                bool result = true;
                TInsert Insert = new TInsert(this._Transaccion.Conexion)
                {
                    Table = "Catalogo_x_Centro_Costo_Hist"
                };

                Insert.Into("Empresa", new TValue(Cols.Empresa));
                Insert.Into("InicioPeriodo", new TValue(Cols.InicioPeriodo));
                Insert.Into("FinPeriodo", new TValue(Cols.FinPeriodo));
                Insert.Into("ID", new TValue(Cols.ID));
                Insert.Into("Centro_Costo", new TValue(Cols.Centro_Costo));
                Insert.Into("Saldo_00", new TValue(Cols.Saldo_00));
                Insert.Into("Saldo_01", new TValue(Cols.Saldo_01));
                Insert.Into("Saldo_02", new TValue(Cols.Saldo_02));
                Insert.Into("Saldo_03", new TValue(Cols.Saldo_03));
                Insert.Into("Saldo_04", new TValue(Cols.Saldo_04));
                Insert.Into("Saldo_05", new TValue(Cols.Saldo_05));
                Insert.Into("Saldo_06", new TValue(Cols.Saldo_06));
                Insert.Into("Saldo_07", new TValue(Cols.Saldo_07));
                Insert.Into("Saldo_08", new TValue(Cols.Saldo_08));
                Insert.Into("Saldo_09", new TValue(Cols.Saldo_09));
                Insert.Into("Saldo_10", new TValue(Cols.Saldo_10));
                Insert.Into("Saldo_11", new TValue(Cols.Saldo_11));
                Insert.Into("Saldo_12", new TValue(Cols.Saldo_12));
                Insert.Into("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));

                if (!Insert.Execute())
                {
                    Metodos.Save_Msg(this, Insert.MSG_Error, "Guardar");
                    this.MsgError = Insert.MSG_Error;
                    result = false;
                }
                return result;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Guardar");
                this.MsgError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Copies the current balances of every row of company Cols.Empresa in
        /// Catalogo_x_Centro_Costo into this table, in one INSERT ... SELECT built from the inner
        /// query. Only Cols.Empresa, Cols.InicioPeriodo and Cols.FinPeriodo are read from Cols. ID
        /// and Centro_Costo come from each source row. With 40 source rows for the company, one
        /// call inserts 40 rows, all sharing the same period.
        /// </summary>
        public bool GuardarDesdeCentroCosto()
        {
            try
            {
                bool result = true;
                TInsert Insert = new TInsert(this._Transaccion.Conexion);

                var QueryCanCosSaldos = new TQuery(this._Transaccion.Conexion);

                QueryCanCosSaldos.Selected(new TField("B", "Empresa"));
                // The period dates are not source columns. They are emitted as constant yyyyMMdd
                // strings under the aliases InicioPeriodo and FinPeriodo, so every copied row gets
                // the same period taken from Cols.
                QueryCanCosSaldos.Selected(new TValue($"{Cols.InicioPeriodo:yyyyMMdd}", "InicioPeriodo"));
                QueryCanCosSaldos.Selected(new TValue($"{Cols.FinPeriodo:yyyyMMdd}", "FinPeriodo"));
                QueryCanCosSaldos.Selected(new TField("B", "ID"));
                QueryCanCosSaldos.Selected(new TField("B", "Centro_Costo"));
                QueryCanCosSaldos.Selected(new TField("B", "Saldo_00"));
                QueryCanCosSaldos.Selected(new TField("B", "Saldo_01"));
                QueryCanCosSaldos.Selected(new TField("B", "Saldo_02"));
                QueryCanCosSaldos.Selected(new TField("B", "Saldo_03"));
                QueryCanCosSaldos.Selected(new TField("B", "Saldo_04"));
                QueryCanCosSaldos.Selected(new TField("B", "Saldo_05"));
                QueryCanCosSaldos.Selected(new TField("B", "Saldo_06"));
                QueryCanCosSaldos.Selected(new TField("B", "Saldo_07"));
                QueryCanCosSaldos.Selected(new TField("B", "Saldo_08"));
                QueryCanCosSaldos.Selected(new TField("B", "Saldo_09"));
                QueryCanCosSaldos.Selected(new TField("B", "Saldo_10"));
                QueryCanCosSaldos.Selected(new TField("B", "Saldo_11"));
                QueryCanCosSaldos.Selected(new TField("B", "Saldo_12"));
                //Origen y condición
                QueryCanCosSaldos.From(new TFrom("Catalogo_x_Centro_Costo", "B", true));
                // Only the company filters the source, so every cost-center row of that company is
                // copied. No row is checked against what the history table already holds for the
                // same period.
                QueryCanCosSaldos.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));

                //Into
                Insert.Table = "Catalogo_x_Centro_Costo_Hist";
                // The target columns read from alias A, the derived table that wraps the inner
                // query at the From call below. The names here must match the aliases chosen in
                // the select list above. Fecha_Actualizacion is not in the column list.
                Insert.Into("Empresa", new TField("A", "Empresa"));
                Insert.Into("InicioPeriodo", new TField("A", "InicioPeriodo"));
                Insert.Into("FinPeriodo", new TField("A", "FinPeriodo"));
                Insert.Into("ID", new TField("A", "ID"));
                Insert.Into("Centro_Costo", new TField("A", "Centro_Costo"));
                Insert.Into("Saldo_00", new TField("A", "Saldo_00"));
                Insert.Into("Saldo_01", new TField("A", "Saldo_01"));
                Insert.Into("Saldo_02", new TField("A", "Saldo_02"));
                Insert.Into("Saldo_03", new TField("A", "Saldo_03"));
                Insert.Into("Saldo_04", new TField("A", "Saldo_04"));
                Insert.Into("Saldo_05", new TField("A", "Saldo_05"));
                Insert.Into("Saldo_06", new TField("A", "Saldo_06"));
                Insert.Into("Saldo_07", new TField("A", "Saldo_07"));
                Insert.Into("Saldo_08", new TField("A", "Saldo_08"));
                Insert.Into("Saldo_09", new TField("A", "Saldo_09"));
                Insert.Into("Saldo_10", new TField("A", "Saldo_10"));
                Insert.Into("Saldo_11", new TField("A", "Saldo_11"));
                Insert.Into("Saldo_12", new TField("A", "Saldo_12"));

                // Wrapping the query as derived table A is what turns this TInsert into a single
                // insert-from-select instead of a values insert.
                Insert.From(new TFrom(QueryCanCosSaldos, "A"));

                if (!Insert.Execute())
                {
                    Metodos.Save_Msg(this, Insert.MSG_Error, "GuardarDesdeCentroCosto");
                    this.MsgError = Insert.MSG_Error;
                    result = false;
                }
                return result;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "GuardarDesdeCentroCosto");
                this.MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Lists history rows into ColsList, filtered by company and cost center when each is
        /// greater than zero. A zero or negative value drops that filter, so with both at zero
        /// every row of the table is returned. The period is never filtered here.
        /// </summary>
        public bool Listar(ParamFilter pParam)
        {
            try
            {
                TQuery Query = new TQuery(this._Transaccion.Conexion);

                Query.Selected(new TField("A", "Empresa"));
                Query.Selected(new TField("A", "InicioPeriodo"));
                Query.Selected(new TField("A", "FinPeriodo"));
                Query.Selected(new TField("A", "ID"));
                Query.Selected(new TField("A", "Centro_Costo"));
                Query.Selected(new TField("A", "Saldo_00"));
                Query.Selected(new TField("A", "Saldo_01"));
                Query.Selected(new TField("A", "Saldo_02"));
                Query.Selected(new TField("A", "Saldo_03"));
                Query.Selected(new TField("A", "Saldo_04"));
                Query.Selected(new TField("A", "Saldo_05"));
                Query.Selected(new TField("A", "Saldo_06"));
                Query.Selected(new TField("A", "Saldo_07"));
                Query.Selected(new TField("A", "Saldo_08"));
                Query.Selected(new TField("A", "Saldo_09"));
                Query.Selected(new TField("A", "Saldo_10"));
                Query.Selected(new TField("A", "Saldo_11"));
                Query.Selected(new TField("A", "Saldo_12"));
                Query.Selected(new TField("A", "Fecha_Actualizacion"));

                Query.From(new TFrom("Catalogo_x_Centro_Costo_Hist", "A", true));

                if (pParam.Empresa > 0)
                {
                    Query.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                }
                if (pParam.Centro_Costo > 0)
                {
                    Query.Where(new TField("A", "Centro_Costo"), OperadoresFiltros.Igual, new TValue(pParam.Centro_Costo));
                }
                // When the query opens but returns no rows, MsgError is set without calling
                // Save_Msg, unlike the other failure paths in this method.
                if (Query.Open())
                {
                    if (Query.RowCount > 0)
                    {
                        this._Eof = false;
                        // The rows replace what ColsList held before.
                        Clear();
                        this._Data.Tables.Add(Query.Data);
                        Record_Load_List();
                        return true;
                    }
                    this.MsgError = "No hay datos por mostrar";
                    return false;
                }
                Metodos.Save_Msg(this, Query.MSG_Error, "Listar");
                this.MsgError = Query.MSG_Error;
                return false;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Listar");
                this.MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Rebuilds ColsList from the first table in _Data, one register per row in row order.
        /// Record_Col creates a new instance for each row, so the list entries are distinct
        /// objects. As a side effect Cols ends up holding the last row, so it no longer holds a
        /// record loaded earlier.
        /// </summary>
        void Record_Load_List()
        {
            ColsList = new List<TRegCatalogoxCentroCostoHist>();
            foreach (DataRow item in this._Data.Tables[0].Rows)
            {

                TRegCatalogoxCentroCostoHist Reg = Record_Col(item);
                ColsList.Add(Reg);
            }
        }
        /// <summary>
        /// Maps only the first row of the first table into Cols. The caller must have checked that
        /// at least one row exists, since Rows[0] throws on an empty table.
        /// </summary>
        void Record_Load()
        {
            Cols = new TRegCatalogoxCentroCostoHist();
            this.Cols = Record_Col(this._Data.Tables[0].Rows[0]);
        }
        /// <summary>
        /// Creates a new register, assigns it to Cols, fills it from the row and returns that same
        /// instance. Field&lt;T&gt; with a non-nullable type throws on a DBNull or mismatched
        /// value, and the public callers' catch blocks turn that into a false result with the
        /// exception text in MsgError.
        /// </summary>
        TRegCatalogoxCentroCostoHist Record_Col(DataRow pItem)
        {
            Cols = new TRegCatalogoxCentroCostoHist();

            Cols.Empresa = pItem.Field<int>("Empresa");
            Cols.InicioPeriodo = pItem.Field<DateTime>("InicioPeriodo");
            Cols.FinPeriodo = pItem.Field<DateTime>("FinPeriodo");
            Cols.ID = pItem.Field<int>("ID");
            Cols.Centro_Costo = pItem.Field<int>("Centro_Costo");
            Cols.Saldo_00 = pItem.Field<decimal>("Saldo_00");
            Cols.Saldo_01 = pItem.Field<decimal>("Saldo_01");
            Cols.Saldo_02 = pItem.Field<decimal>("Saldo_02");
            Cols.Saldo_03 = pItem.Field<decimal>("Saldo_03");
            Cols.Saldo_04 = pItem.Field<decimal>("Saldo_04");
            Cols.Saldo_05 = pItem.Field<decimal>("Saldo_05");
            Cols.Saldo_06 = pItem.Field<decimal>("Saldo_06");
            Cols.Saldo_07 = pItem.Field<decimal>("Saldo_07");
            Cols.Saldo_08 = pItem.Field<decimal>("Saldo_08");
            Cols.Saldo_09 = pItem.Field<decimal>("Saldo_09");
            Cols.Saldo_10 = pItem.Field<decimal>("Saldo_10");
            Cols.Saldo_11 = pItem.Field<decimal>("Saldo_11");
            Cols.Saldo_12 = pItem.Field<decimal>("Saldo_12");
            Cols.Fecha_Actualizacion = pItem.Field<DateTime>("Fecha_Actualizacion");
            return Cols;
        }
        /// <summary>
        /// Runs the PL_Consecutivo stored procedure with no parameters and returns the integer in
        /// the first column of its first row, or -1 on any failure. A failed Execute sets MsgError
        /// without logging, while an exception is both logged and stored.
        /// </summary>
        public int Next_Identity()
        {
            try
            {
                int vIdentity = -1;

                TStoreProcedure NextId = new TStoreProcedure(this._Transaccion.Conexion)
                {
                    ResultData = true,
                    SpName = "PL_Consecutivo"
                };

                if (NextId.Execute())
                {
                    // The result table is stored in _Data under the name Consecutivo. Any earlier
                    // table of that name is removed first, because DataSet.Tables.Add throws when
                    // the name is already present. This lets the method be called repeatedly on
                    // one instance.
                    NextId.Data.TableName = "Consecutivo";
                    if (this._Data.Tables.Contains("Consecutivo")) this._Data.Tables.Remove("Consecutivo");
                    this._Data.Tables.Add(NextId.Data);
                    // Field<int>(0) reads the first column by position. If the procedure returns
                    // no rows, Rows[0] throws and the catch block returns -1.
                    vIdentity = NextId.Data.Rows[0].Field<int>(0);
                }
                else
                {
                    this.MsgError = NextId.MSG_Error;
                    vIdentity = -1;
                }
                return vIdentity;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Next_Identity");
                this.MsgError = ex.Message;
                return -1;
            }
        }
    }
}
