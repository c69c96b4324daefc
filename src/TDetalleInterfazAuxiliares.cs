/*
 * Reads and writes rows of Detalle_Interfaz_Auxiliares through the data-access query builders,
 * keyed by Empresa, ID and Linea. Modificar, Eliminar and Guardar take their key and values from
 * Cols, and ListKey loads one row back into Cols. Listar loads the rows that match a filter into
 * ColsList. GuardarMasivo copies matching rows of Pl_AsientoDeta in a single INSERT ... SELECT,
 * and Next_Identity returns the number produced by the PL_Consecutivo stored procedure. Every
 * public method catches its own exceptions and reports failure through its return value and
 * MsgError, so callers must check both.
 */
using WELVAVEX.AccesoTablas;
using WELVAVEX.AccesoDatos;
using System.Data;
using System.Collections.Generic;
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Uses _Transaccion, _Data, _Eof, Clear and MsgError, none of which is declared in this class,
    /// so they come from TManagerTable; _Data.Tables[0] is the table that the Record_ methods read.
    /// </summary>
    public class TDetalleInterfazAuxiliares : TManagerTable
    {
        /// <summary>
        /// Holds the key that Modificar, Eliminar and ListKey filter on and the values that
        /// Modificar and Guardar write. Record_Col also reassigns it for each row it maps, so after
        /// Listar it holds the last listed row.
        /// </summary>
        public TRegDetalleInterfazAuxiliares Cols { get; set; }
        /// <summary>
        /// Filled only by Listar, through Record_Load_List.
        /// </summary>
        public List<TRegDetalleInterfazAuxiliares> ColsList { get; set; }
        public TDetalleInterfazAuxiliares(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegDetalleInterfazAuxiliares();
            ColsList = new List<TRegDetalleInterfazAuxiliares>();
            MsgError = "";
        }

        /// <summary>
        /// Sets the eight non-key columns from Cols on the row whose Empresa, ID and Linea equal
        /// those in Cols; the key columns are never changed. The result is only whether Execute
        /// succeeded, and the code does not check how many rows were affected.
        /// </summary>
        public bool Modificar()
        {
            try
            {

                bool vRetorno = true;
                TUpdate query = new TUpdate(_Transaccion.Conexion);
                query.Table = "Detalle_Interfaz_Auxiliares";
                query.SetValue("Cuenta", new TValue(Cols.Cuenta));
                query.SetValue("Monto", new TValue(Cols.Monto));
                query.SetValue("Descripcion", new TValue(Cols.Descripcion));
                query.SetValue("Credito", new TValue(Cols.Credito));
                query.SetValue("fecha", new TValue(Cols.fecha));
                query.SetValue("documento", new TValue(Cols.documento));
                query.SetValue("Centro_Costo", new TValue(Cols.Centro_Costo));
                query.SetValue("TipoDoc", new TValue(Cols.TipoDoc));
                query.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                query.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                query.Where(new TField("Linea"), OperadoresFiltros.Igual, new TValue(Cols.Linea));

                if (!query.Execute())
                {
                    // A failure is both logged through Save_Msg under the method name and kept in
                    // MsgError for the caller; the other methods follow the same pattern.
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, query.MSG_Error, "Modificar");
                    MsgError = query.MSG_Error;
                    vRetorno = false;
                }
                return vRetorno;
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Modificar");
                MsgError = e.Message;
                return false;
            }
        }
        /// <summary>
        /// Only the three key fields of Cols matter here; the other values in Cols are ignored.
        /// </summary>
        public bool Eliminar()
        {
            try
            {

                bool vRetorno = true;
                TDelete query = new TDelete(_Transaccion.Conexion);
                query.Table = "Detalle_Interfaz_Auxiliares";
                query.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                query.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                query.Where(new TField("Linea"), OperadoresFiltros.Igual, new TValue(Cols.Linea));

                if (!query.Execute())
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, query.MSG_Error, "Eliminar");
                    MsgError = query.MSG_Error;
                    vRetorno = false;
                }
                return vRetorno;
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Eliminar");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Loads one line by its full key into Cols. Returns false if no row matches, and in that
        /// case MsgError says there is no data.
        /// </summary>
        public bool ListKey()
        {
            try
            {


                TQuery query = new TQuery(_Transaccion.Conexion);
                query.Selected(new TField("A", "Empresa"));
                query.Selected(new TField("A", "ID"));
                query.Selected(new TField("A", "Linea"));
                query.Selected(new TField("A", "Cuenta"));
                query.Selected(new TField("A", "Monto"));
                query.Selected(new TField("A", "Descripcion"));
                query.Selected(new TField("A", "Credito"));
                query.Selected(new TField("A", "fecha"));
                query.Selected(new TField("A", "documento"));
                query.Selected(new TField("A", "Centro_Costo"));
                query.Selected(new TField("A", "TipoDoc"));
                query.From(new TFrom("Detalle_Interfaz_Auxiliares", "A"));
                query.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                query.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                query.Where(new TField("A", "Linea"), OperadoresFiltros.Igual, new TValue(Cols.Linea));
                
                // Open returning false means the query itself failed; a successful query with no
                // rows takes the inner else branch, which sets a fixed message instead of a
                // database error.
                if (query.Open())
                {
                    if (query.RowCount > 0)
                    {
                        // Record_Load reads _Data.Tables[0], so this result has to be the first
                        // table in _Data when it runs.
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(query.Data);
                        Record_Load();
                        return true;
                    }
                    else
                    {
                        WELVAVEX.Mensajes.Metodos.Save_Msg(this, "No se encontró el registro", "ListKey");
                        MsgError = "No hay datos por mostrar";
                        return false;
                    }
                }
                else
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, query.MSG_Error, "ListKey");
                    MsgError = query.MSG_Error;
                    return false;
                }
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "ListKey");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Inserts every column, the key included, from Cols; nothing here generates Empresa, ID or
        /// Linea, so the caller must set all three beforehand.
        /// </summary>
        public bool Guardar()
        {
            try
            {
                bool vRetorno = true;
                TInsert query = new TInsert(_Transaccion.Conexion);
                query.Table = "Detalle_Interfaz_Auxiliares";
                query.Into("Empresa", new TValue(Cols.Empresa));
                query.Into("ID", new TValue(Cols.ID));
                query.Into("Linea", new TValue(Cols.Linea));
                query.Into("Cuenta", new TValue(Cols.Cuenta));
                query.Into("Monto", new TValue(Cols.Monto));
                query.Into("Descripcion", new TValue(Cols.Descripcion));
                query.Into("Credito", new TValue(Cols.Credito));
                query.Into("fecha", new TValue(Cols.fecha));
                query.Into("documento", new TValue(Cols.documento));
                query.Into("Centro_Costo", new TValue(Cols.Centro_Costo));
                query.Into("TipoDoc", new TValue(Cols.TipoDoc));
                if (!query.Execute())
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, query.MSG_Error, "Guardar");
                    MsgError = query.MSG_Error;
                    vRetorno = false;
                }
                return vRetorno;
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Guardar");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Copies the lines of Pl_AsientoDeta that match pParam's Empresa, TipoPlanilla, NumNomina,
        /// Mes and Anno into Detalle_Interfaz_Auxiliares under the ID pParam.Id. The copy runs as
        /// one INSERT ... SELECT in the database, so no row passes through Cols or ColsList.
        /// </summary>
        public bool GuardarMasivo(ParamFilter pParam)
        {
            try
            {
                bool vRetorno = true;

                // Selects Monto unchanged, but selects Monto * -1 when Monto is zero or less, so
                // stored amounts are never negative. Example: -150 is stored as 150, and 80 stays
                // 80.
                TCase query_monto = new TCase(new TField("", ""), new TField("A", "Monto"), "Monto");
                query_monto.AddWhen(new TField("A", "Monto"), OperadoresFiltros.MenorIgual, new TValue(0), new TField("", "Monto *-1 ", "Monto"));

                // Uses the same Monto <= 0 test to select ~Credito, the bitwise complement of the
                // flag, so a line whose sign is turned around also has its flag inverted. Example:
                // Monto -150 with Credito 0 is stored as Monto 150 with Credito 1.
                TCase query_Credito = new TCase(new TField("", ""), new TField("A", "Credito"), "Credito");
                query_Credito.AddWhen(new TField("A", "Monto"), OperadoresFiltros.MenorIgual, new TValue(0), new TField("", "~Credito", "Credito"));

                TQuery query_planilla = new TQuery(_Transaccion.Conexion);
                query_planilla.Selected(new TField("A", "Empresa"));
                // pParam.Id is selected as a constant, so every copied line gets the same ID.
                query_planilla.Selected(new TValue(pParam.Id, "ID"));
                query_planilla.Selected(new TField("", "ROW_NUMBER() OVER(ORDER BY A.Empresa ASC)", "Linea"));
                query_planilla.Selected(new TField("A", "CtaContable", "Cuenta"));
                query_planilla.Selected(query_monto);
                query_planilla.Selected(new TSubString(new TField("A", "Documento"), 0, 250, "Documento"));
                query_planilla.Selected(query_Credito);
                // fecha is the database server's current date and time from GetDate(), not a value
                // supplied by this process.
                query_planilla.Selected(new TField("", "GetDate()", "fecha"));
                query_planilla.Selected(new TSubString(new TField("A", "Descripcion"), 0, 50, "Descripcion"));
                query_planilla.Selected(new TField("A", "Centro_Costo"));
                // TipoDoc is always 0 for lines created by this method.
                query_planilla.Selected(new TValue(0, "TipoDoc"));
                query_planilla.From(new TFrom("Pl_AsientoDeta", "A"));
                query_planilla.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                query_planilla.Where(new TField("A", "TipoPlanilla"), OperadoresFiltros.Igual, new TValue(pParam.TipoPlanilla));
                query_planilla.Where(new TField("A", "NumNomina"), OperadoresFiltros.Igual, new TValue(pParam.NumNomina));
                query_planilla.Where(new TField("A", "Mes"), OperadoresFiltros.Igual, new TValue(pParam.Mes));
                query_planilla.Where(new TField("A", "Ano"), OperadoresFiltros.Igual, new TValue(pParam.Anno));
                // Lines whose Monto is exactly zero are skipped, so the two CASE expressions above
                // only change strictly negative amounts.
                query_planilla.Where(new TField("A", "Monto"), OperadoresFiltros.Diferente, new TValue(0));

                // Uses the select above as derived table A, and each Into maps one of its aliased
                // columns to a target column.
                TInsert queryDetalle = new TInsert(_Transaccion.Conexion);
                queryDetalle.Table = "Detalle_Interfaz_Auxiliares";
                queryDetalle.Into("Empresa", new TField("A", "Empresa"));
                queryDetalle.Into("ID", new TField("A", "ID"));
                queryDetalle.Into("Linea", new TField("A", "Linea"));
                queryDetalle.Into("Cuenta", new TField("A", "Cuenta"));
                queryDetalle.Into("Monto", new TField("A", "Monto"));
                queryDetalle.Into("Descripcion", new TField("A", "Documento"));
                queryDetalle.Into("Credito", new TField("A", "Credito"));
                queryDetalle.Into("fecha", new TField("A", "fecha"));
                queryDetalle.Into("documento", new TField("A", "Descripcion"));
                queryDetalle.Into("Centro_Costo", new TField("A", "Centro_Costo"));
                queryDetalle.Into("TipoDoc", new TField("A", "TipoDoc"));
                queryDetalle.From(new TFrom(query_planilla, "A"));

                if (!queryDetalle.Execute())
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, queryDetalle.MSG_Error, "GuardarMasivo");
                    MsgError = queryDetalle.MSG_Error;
                    vRetorno = false;
                }
                return vRetorno;
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "GuardarMasivo");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Adds a filter only for each pParam value that is set: numbers greater than zero, and a
        /// Descripcion that is neither null nor empty. If nothing is set, the whole table is read.
        /// Example: Empresa 3 with Id 0 filters on Empresa alone.
        /// </summary>
        public bool Listar(ParamFilter pParam)
        {
            try
            {


                TQuery query = new TQuery(_Transaccion.Conexion);
                query.Selected(new TField("A", "Empresa"));
                query.Selected(new TField("A", "ID"));
                query.Selected(new TField("A", "Linea"));
                query.Selected(new TField("A", "Cuenta"));
                query.Selected(new TField("A", "Monto"));
                query.Selected(new TField("A", "Descripcion"));
                query.Selected(new TField("A", "Credito"));
                query.Selected(new TField("A", "fecha"));
                query.Selected(new TField("A", "documento"));
                query.Selected(new TField("A", "Centro_Costo"));
                query.Selected(new TField("A", "TipoDoc"));
                query.From(new TFrom("Detalle_Interfaz_Auxiliares", "A"));

                if(pParam.Empresa>0)
                {
                    query.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                }
                if (pParam.Id > 0)
                {
                    query.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(pParam.Id));
                }
                if (pParam.CtaContable > 0)
                {
                    query.Where(new TField("A", "Cuenta"), OperadoresFiltros.Igual, new TValue(pParam.CtaContable));
                }
                if((pParam.Descripcion!=null) && pParam.Descripcion != "")
                {
                    query.Where(new TField("A", "Descripcion"), OperadoresFiltros.Igual, new TValue(pParam.Descripcion));
                }
                if(pParam.Centro_Costo>0)
                {
                    query.Where(new TField("A", "Centro_Costo"), OperadoresFiltros.Igual, new TValue(pParam.Centro_Costo));
                }
                if(pParam.TipoDoc>0)
                {
                    query.Where(new TField("A", "TipoDoc"), OperadoresFiltros.Igual, new TValue(pParam.TipoDoc));
                }

                if (query.Open())
                {
                    if (query.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(query.Data);
                        // The rows replace what ColsList held before.
                        Record_Load_List();
                        return true;
                    }
                    else
                    {
                        // Unlike ListKey, an empty result is not logged through Save_Msg; only
                        // MsgError is set.
                        MsgError = "No hay datos por mostrar";
                        return false;
                    }
                }
                else
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, query.MSG_Error, "Listar");
                    MsgError = query.MSG_Error;
                    return false;
                }
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Listar");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Maps every row of _Data.Tables[0] through Record_Col. Because Record_Col also assigns
        /// Cols, Cols ends up holding the last row of the list.
        /// </summary>
        private void Record_Load_List()
        {
            ColsList = new List<TRegDetalleInterfazAuxiliares>();
            foreach (DataRow Item in _Data.Tables[0].Rows)
            {
                var vDatoD = Record_Col(Item);
                ColsList.Add(vDatoD);
            }
        }
        /// <summary>
        /// Only ListKey calls this, and only after it has checked RowCount &gt; 0, so Rows[0]
        /// exists. Only the first row is mapped.
        /// </summary>
        private void Record_Load()
        {
            Cols = new TRegDetalleInterfazAuxiliares();
            Cols = Record_Col(_Data.Tables[0].Rows[0]);
        }

        /// <summary>
        /// Builds a record from one row using typed Field&lt;T&gt; reads. Every column must be
        /// present, and every non-string column must be non-null; otherwise Field&lt;T&gt; throws,
        /// and the calling method's catch returns false with the exception text in MsgError. The
        /// new record is stored in Cols before it is returned, so the field and the return value
        /// are the same object.
        /// </summary>
        private TRegDetalleInterfazAuxiliares Record_Col(DataRow pItem)
        {
            Cols = new TRegDetalleInterfazAuxiliares();
            Cols.Empresa = pItem.Field<Int32>("Empresa");
            Cols.ID = pItem.Field<Int32>("ID");
            Cols.Linea = pItem.Field<Int32>("Linea");
            Cols.Cuenta = pItem.Field<Int32>("Cuenta");
            Cols.Monto = pItem.Field<decimal>("Monto");
            Cols.Descripcion = pItem.Field<string>("Descripcion");
            Cols.Credito = pItem.Field<bool>("Credito");
            Cols.fecha = pItem.Field<DateTime>("fecha");
            Cols.documento = pItem.Field<string>("documento");
            Cols.Centro_Costo = pItem.Field<Int32>("Centro_Costo");
            Cols.TipoDoc = pItem.Field<Int32>("TipoDoc");
            return Cols;
        }

        /// <summary>
        /// Runs PL_Consecutivo and returns the first column of its first row. Returns -1 on
        /// failure. The result table is added to _Data and stays there until the next Clear.
        /// </summary>
        public int Next_Identity()
        {
            try
            {
                int v_ID = -1;
                TStoreProcedure store_proce = new TStoreProcedure(_Transaccion.Conexion);
                store_proce.ResultData = true;
                store_proce.SpName = "PL_Consecutivo";

                if (store_proce.Execute())
                {
                    // The table is named Consecutivo, and any earlier table with that name is
                    // removed first, because a DataSet rejects a second table with a name it
                    // already holds.
                    store_proce.Data.TableName = "Consecutivo";
                    if (_Data.Tables.Contains("Consecutivo")) _Data.Tables.Remove("Consecutivo");
                    _Data.Tables.Add(store_proce.Data);

                    // Reads the first column of the first row as int. An empty result or a value
                    // of another type throws here, and the catch then returns -1.
                    v_ID = store_proce.Data.Rows[0].Field<int>(0);
                }
                else
                {
                    MsgError = store_proce.MSG_Error;
                    v_ID = -1;
                }

                return v_ID;

            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Next_Identity");
                MsgError = e.Message;
                return -1;
            }
        }
    }
}
