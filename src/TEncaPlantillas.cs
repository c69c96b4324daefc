/*
 * Reads and writes rows of the Enca_Plantillas table on the connection held by the inherited
 * _Transaccion, using query-builder objects for insert, update, delete and select. Cols is the
 * single working record: write methods and ListKey read their input from it, and read methods
 * write their results back into it or into ColsList. Every public method reports success as a
 * bool; on failure it logs through Metodos.Save_Msg (except for empty results) and stores the text
 * in MsgError, catching exceptions rather than letting them escape. All three read methods follow
 * the same order: open a TQuery, call Clear, add the result table to _Data, then map rows with
 * Record_Col.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WELVAVEX.AccesoTablas;
using WELVAVEX.Mensajes;
using WELVAVEX.Contabilidad;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Manager for template header rows, built on TManagerTable, which supplies _Transaccion,
    /// _Data, _Eof, Clear and MsgError.
    /// </summary>
    public class TEncaPlantillas : TManagerTable
    {
        #region [Declaracion]

        /// <summary>
        /// Working record: input for Guardar, Modificar, ModificarFechaAct, Eliminar and ListKey,
        /// and output of ListKey; Record_Col also replaces it on every mapped row.
        /// </summary>
        public TRegEncaPlantillas Cols { get; set; }
        /// <summary>
        /// Result of the list queries, rebuilt only when a query returns at least one row.
        /// </summary>
        public List<TRegEncaPlantillas> ColsList { get; set; }

        #endregion

        #region [Constructor del Manager]

        /// <summary>
        /// Starts with an empty record, an empty list and no error text, so a caller can fill Cols
        /// before the first call.
        /// </summary>
        public TEncaPlantillas(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegEncaPlantillas();
            ColsList = new List<TRegEncaPlantillas>();
            MsgError = "";
        }

        #endregion

        #region [Metodos Guardar, Modificar Y Eliminar]

        public bool Guardar()
        {
            try
            {
                // The new ID comes from the accounting counter identified by
                // TContabilidad.ncPlantilla rather than from the table, so this insert depends on
                // that counter being available on the same connection.
                TContabilidad Cont = new TContabilidad(_Transaccion.Conexion);
                Cont.Cols.Nombre = TContabilidad.ncPlantilla;
                bool Retorno = true;

                TInsert oData = new TInsert(_Transaccion.Conexion);
                oData.Table = "Enca_Plantillas";

                // The counter value is written back into Cols.ID, so after a successful Guardar
                // the caller can read the new key from Cols.
                Cols.ID = Cont.ObtenerSiguienteContador();
                oData.Into("ID", new TValue(Cols.ID));
                oData.Into("Empresa", new TValue(Cols.Empresa));
                oData.Into("Tipo", new TValue(Cols.Tipo));
                oData.Into("Nombre", new TValue(Cols.Nombre));
                oData.Into("Descripcion", new TValue(Cols.Descripcion));
                oData.Into("Tipo_Asiento", new TValue(Cols.Tipo_Asiento));
                oData.Into("Aprobado", new TValue(Cols.Aprobado));
                oData.Into("Comentario", new TValue(Cols.Comentario));
                oData.Into("Recurrencia", new TValue(Cols.Recurrencia));

                // Dates are sent as yyyyMMdd strings and only when set and later than 1900-01-01;
                // that value is what Record_Col uses when a column is absent, so it is treated as
                // no date and the column is left out of the insert.
                if ((Cols.FechaIni.HasValue) && Cols.FechaIni > new DateTime(1900, 1, 1)) { oData.Into("FechaIni", new TValue(string.Format("{0:yyyyMMdd}", Cols.FechaIni))); }
                if ((Cols.FechaFin.HasValue) && Cols.FechaFin > new DateTime(1900, 1, 1)) { oData.Into("FechaFin", new TValue(string.Format("{0:yyyyMMdd}", Cols.FechaFin))); }
                if ((Cols.FechaAct.HasValue) && Cols.FechaAct > new DateTime(1900, 1, 1)) { oData.Into("FechaAct", new TValue(string.Format("{0:yyyyMMdd}", Cols.FechaAct))); }

                // Usuario_Fecha_Actualiza is not set on insert; only Modificar stamps it.
                oData.Into("Usuario_Modifica", new TValue(Cols.Usuario_Modifica));
                // A false Execute is logged under "Guardar" and mirrored into MsgError, with the
                // method returning false instead of throwing.
                if (!oData.Execute())
                {
                    Metodos.Save_Msg(this, oData.MSG_Error, "Guardar");
                    MsgError = oData.MSG_Error;
                    Retorno = false;
                }
                return Retorno;
            }
            catch (Exception e)
            {
                // Any exception, including one raised while obtaining the counter, ends up here
                // and is reported the same way as a failed Execute.
                Metodos.Save_Msg(this, e.Message, "Guardar");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Updates the row whose ID equals Cols.ID; Empresa and ID themselves are never changed
        /// here.
        /// </summary>
        public bool Modificar()
        {
            try
            {
                bool Retorno = true;

                TUpdate oData = new TUpdate(_Transaccion.Conexion);
                oData.Table = "Enca_Plantillas";

                oData.SetValue("Tipo", new TValue(Cols.Tipo));
                oData.SetValue("Nombre", new TValue(Cols.Nombre));
                oData.SetValue("Descripcion", new TValue(Cols.Descripcion));
                oData.SetValue("Tipo_Asiento", new TValue(Cols.Tipo_Asiento));
                oData.SetValue("Aprobado", new TValue(Cols.Aprobado));
                oData.SetValue("Comentario", new TValue(Cols.Comentario));
                
                // Unlike Guardar, a missing date is written as NULL, and a date of 1900-01-01 is
                // not filtered out, so it is stored as given.
                if (Cols.FechaIni.HasValue) { oData.SetValue("FechaIni", new TValue(string.Format("{0:yyyyMMdd}", Cols.FechaIni))); } else { oData.SetValue("FechaIni", new TValue(null)); }
                if (Cols.FechaFin.HasValue) { oData.SetValue("FechaFin", new TValue(string.Format("{0:yyyyMMdd}", Cols.FechaFin))); } else { oData.SetValue("FechaFin", new TValue(null)); }
                if (Cols.FechaAct.HasValue) { oData.SetValue("FechaAct", new TValue(string.Format("{0:yyyyMMdd}", Cols.FechaAct))); } else { oData.SetValue("FechaAct", new TValue(null)); }

                oData.SetValue("Recurrencia", new TValue(Cols.Recurrencia));

                oData.SetValue("Usuario_Modifica", new TValue(Cols.Usuario_Modifica));
                // The modification timestamp is supplied by TGetDate rather than taken from a
                // value held in Cols.
                oData.SetValue("Usuario_Fecha_Actualiza", new TGetDate());

                // The filter is on ID alone, so the update is not restricted to Cols.Empresa.
                oData.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));

                if (!oData.Execute())
                {
                    Metodos.Save_Msg(this, oData.MSG_Error, "Modificar");
                    MsgError = oData.MSG_Error;
                    Retorno = false;
                }
                return Retorno;
            }
            catch (Exception e)
            {
                Metodos.Save_Msg(this, e.Message, "Modificar");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Stamps only FechaAct for one template, matching ID, Empresa and Recurrencia = true, so a
        /// template not flagged as recurring is not matched by the filter.
        /// </summary>
        public bool ModificarFechaAct()
        {
            try
            {
                bool Retorno = true;

                TUpdate oData = new TUpdate(_Transaccion.Conexion);
                oData.Table = "Enca_Plantillas";

                // No HasValue check here: Cols.FechaAct should be set before calling, because
                // string.Format renders a null argument as an empty string.
                oData.SetValue("FechaAct", new TValue(string.Format("{0:yyyyMMdd}", Cols.FechaAct)));

                oData.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                oData.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                oData.Where(new TField("Recurrencia"), OperadoresFiltros.Igual, new TValue(true));

                if (!oData.Execute())
                {
                    Metodos.Save_Msg(this, oData.MSG_Error, "ModificarFechaAct");
                    MsgError = oData.MSG_Error;
                    Retorno = false;
                }
                return Retorno;
            }
            catch (Exception e)
            {
                Metodos.Save_Msg(this, e.Message, "ModificarFechaAct");
                MsgError = e.Message;
                return false;
            }
        }
        #endregion

        #region [Metodos Listar]

        /// <summary>
        /// Lists templates with optional filters; a zero Empresa, a zero intTipo and a null or
        /// empty Nombre each skip their condition, so a parameter with all three unset lists every
        /// row.
        /// </summary>
        public bool EncaPlantillas_Listar(ParamFilter pParam)
        {
            try
            {
                TQuery oResult = new TQuery(_Transaccion.Conexion);

                oResult.Selected(new TField("A", "ID"));
                oResult.Selected(new TField("A", "Empresa"));
                oResult.Selected(new TField("A", "Tipo"));
                oResult.Selected(new TField("A", "Nombre"));
                oResult.Selected(new TField("A", "Descripcion"));
                oResult.Selected(new TField("A", "Tipo_Asiento"));
                oResult.Selected(new TField("A", "Aprobado"));
                oResult.Selected(new TField("A", "Comentario"));
                oResult.Selected(new TField("A", "Recurrencia"));
                oResult.Selected(new TField("A", "FechaIni"));
                oResult.Selected(new TField("A", "FechaFin"));
                oResult.Selected(new TField("A", "FechaAct"));

                oResult.From(new TFrom("Enca_Plantillas", "A", true));
                if (pParam.Empresa > 0)
                {
                    oResult.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                }
                // pParam.intTipo is compared with Tipo_Asiento, not with the Tipo column.
                if (pParam.intTipo > 0)
                {
                    oResult.Where(new TField("A", "Tipo_Asiento"), OperadoresFiltros.Igual, new TValue(pParam.intTipo));
                }
                if ((pParam.Nombre != null) && pParam.Nombre.Length > 0)
                {
                    // Nombre is matched with LIKE_INI, the filter operator used for name searches.
                    oResult.Where(new TField("A", "Nombre"), OperadoresFiltros.LIKE_INI, new TValue(pParam.Nombre));
                }
                
                if (oResult.Open())
                {
                    // When no rows come back, Clear is not called, so ColsList and _Data keep
                    // whatever the previous successful read left.
                    if (oResult.RowCount > 0)
                    {
                        _Eof = false;
                        // Clear runs before the new table is added so that _Data.Tables[0], which
                        // Record_Load_List reads, is this result.
                        Clear();
                        _Data.Tables.Add(oResult.Data);
                        Record_Load_List();
                        return true;
                    }
                    else
                    {
                        // An empty result is returned as false with a fixed message and is not
                        // logged through Save_Msg.
                        MsgError = "No hay datos por mostrar";
                        return false;
                    }
                }
                else
                {
                    Metodos.Save_Msg(this, oResult.MSG_Error, "Listar");
                    MsgError = oResult.MSG_Error;
                    return false;
                }
            }
            catch (Exception e)
            {
                Metodos.Save_Msg(this, e.Message, "Listar");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns the company's recurring templates that are valid on pFecha and whose last use
        /// falls within their own validity range and before pFecha.
        /// </summary>
        public bool EncaPlantillas_ListarPlantillasRecurentesNoUsadas(int pEmpresa, DateTime pFecha)
        {
            try
            {
                TQuery oResult = new TQuery(_Transaccion.Conexion);

                oResult.Selected(new TField("A", "ID"));
                oResult.Selected(new TField("A", "Empresa"));
                oResult.Selected(new TField("A", "Tipo"));
                oResult.Selected(new TField("A", "Nombre"));
                oResult.Selected(new TField("A", "Descripcion"));
                oResult.Selected(new TField("A", "Tipo_Asiento"));
                oResult.Selected(new TField("A", "Aprobado"));
                oResult.Selected(new TField("A", "Comentario"));
                oResult.Selected(new TField("A", "Recurrencia"));
                oResult.Selected(new TField("A", "FechaIni"));
                oResult.Selected(new TField("A", "FechaFin"));
                oResult.Selected(new TField("A", "FechaAct"));

                oResult.From(new TFrom("Enca_Plantillas", "A", true));
                oResult.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pEmpresa));
                // These two conditions compare columns with each other, requiring FechaAct to lie
                // between FechaIni and FechaFin of the same row.
                oResult.Where(new TField("A", "FechaIni"), OperadoresFiltros.MenorIgual, new TField("A", "FechaAct"));
                oResult.Where(new TField("A", "FechaFin"), OperadoresFiltros.MayorIgual, new TField("A", "FechaAct"));
                // pFecha is formatted as yyyyMMdd, the same form the write methods store, and must
                // fall inside the template's own FechaIni to FechaFin range.
                oResult.Where(new TField("A", "FechaIni"), OperadoresFiltros.MenorIgual, new TValue(string.Format("{0:yyyyMMdd}", pFecha)));
                oResult.Where(new TField("A", "FechaFin"), OperadoresFiltros.MayorIgual, new TValue(string.Format("{0:yyyyMMdd}", pFecha)));
                // A template last used on pFecha or later has been used already.
                oResult.Where(new TField("A", "FechaAct"), OperadoresFiltros.Menor, new TValue(string.Format("{0:yyyyMMdd}", pFecha)));
                // Only templates flagged as recurring qualify, the same flag ModificarFechaAct
                // requires.
                oResult.Where(new TField("A", "Recurrencia"), OperadoresFiltros.Igual, new TValue(true));
                
                if (oResult.Open())
                {
                    if (oResult.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(oResult.Data);
                        Record_Load_List();
                        return true;
                    }
                    else
                    {
                        MsgError = "No hay datos por mostrar";
                        return false;
                    }
                }
                else
                {
                    // Errors are logged under "Listar", the same label EncaPlantillas_Listar uses,
                    // so log entries from the two methods look alike.
                    Metodos.Save_Msg(this, oResult.MSG_Error, "Listar");
                    MsgError = oResult.MSG_Error;
                    return false;
                }
            }
            catch (Exception e)
            {
                Metodos.Save_Msg(this, e.Message, "Listar");
                MsgError = e.Message;
                return false;
            }
        }
        /// <summary>
        /// Loads the template whose ID equals Cols.ID into Cols; if the query returns more than one
        /// row, only the first is mapped.
        /// </summary>
        public bool ListKey()
        {
            try
            {
                TQuery oResult = new TQuery(_Transaccion.Conexion);

                oResult.Selected(new TField("A", "ID"));
                oResult.Selected(new TField("A", "Empresa"));
                oResult.Selected(new TField("A", "Tipo"));
                oResult.Selected(new TField("A", "Nombre"));
                oResult.Selected(new TField("A", "Descripcion"));
                oResult.Selected(new TField("A", "Tipo_Asiento"));
                oResult.Selected(new TField("A", "Aprobado"));
                oResult.Selected(new TField("A", "Comentario"));
                oResult.Selected(new TField("A", "Recurrencia"));
                oResult.Selected(new TField("A", "FechaIni"));
                oResult.Selected(new TField("A", "FechaFin"));
                oResult.Selected(new TField("A", "FechaAct"));

                oResult.From(new TFrom("Enca_Plantillas", "A", true));
                // Cols.ID must be set before the call; the rest of Cols is replaced by the row
                // read.
                oResult.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                if (oResult.Open())
                {
                    if (oResult.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(oResult.Data);
                        // Record_Load maps a single row, unlike the list methods, so ColsList is
                        // not rebuilt here.
                        Record_Load();
                        return true;
                    }
                    else
                    {
                        MsgError = "No hay datos por mostrar";
                        return false;
                    }
                }
                else
                {
                    Metodos.Save_Msg(this, oResult.MSG_Error, "ListKey");
                    MsgError = oResult.MSG_Error;
                    return false;
                }
            }
            catch (Exception e)
            {
                Metodos.Save_Msg(this, e.Message, "ListKey");
                MsgError = e.Message;
                return false;
            }
        }
        #endregion

        #region [Metodo Eliminar]
        /// <summary>
        /// Deletes the template whose ID equals Cols.ID and, when pEliminarDetalle is true, first
        /// deletes its detail rows.
        /// </summary>
        public bool Eliminar(bool pEliminarDetalle = false)
        {
            try
            {
                #region [Eliminar detalle]

                if (pEliminarDetalle)
                {
                    // The details are removed first and matched on Plantilla = Cols.ID.
                    TDetallePlantillas Mant = new TDetallePlantillas(_Transaccion.Conexion);

                    Mant.Cols.Plantilla = Cols.ID;

                    if (!Mant.Eliminar())
                    {
                        // A detail failure is turned into an exception so the header delete is
                        // skipped and the catch below logs the detail's MsgError under "Eliminar".
                        throw new Exception(Mant.MsgError);
                    }
                }
                #endregion

                bool Retorno = true;
                TDelete oData = new TDelete(_Transaccion.Conexion);

                oData.Table = "Enca_Plantillas";

                // As in Modificar, the filter is on ID alone, with no Empresa condition.
                oData.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                
                if (!oData.Execute())
                {
                    Metodos.Save_Msg(this, oData.MSG_Error, "Eliminar");
                    MsgError = oData.MSG_Error;
                    Retorno = false;
                }
                return Retorno;
            }
            catch (Exception e)
            {
                Metodos.Save_Msg(this, e.Message, "Eliminar");
                MsgError = e.Message;
                return false;
            }
        }

        #endregion

        #region [Metodos Privados]
        /// <summary>
        /// Maps every row of the first table in _Data; because Record_Col reassigns Cols on each
        /// row, Cols holds the last row afterwards.
        /// </summary>
        private void Record_Load_List()
        {
            ColsList = _Data.Tables[0].AsEnumerable().Select(x => { return Record_Col(x); }).ToList();
        }

        /// <summary>
        /// Loads the first row of the first table into Cols; the caller has already checked that
        /// the row count is above zero.
        /// </summary>
        private void Record_Load()
        {
            Cols = new TRegEncaPlantillas();
            Cols = Record_Col(_Data.Tables[0].Rows[0]);
        }

        /// <summary>
        /// Each field is read only if the result table has that column; a missing column yields 0,
        /// an empty string, false or 1900-01-01. The three queries here do not select
        /// Fecha_Actualizacion, Usuario_Modifica or Usuario_Fecha_Actualiza, so those always take
        /// their defaults.
        /// </summary>
        private TRegEncaPlantillas Record_Col(DataRow pItem)
        {
            Cols = new TRegEncaPlantillas();
            // Field<int> and Field<bool> throw when the value is DBNull; such an exception is
            // caught by the calling read method and returned as false.
            Cols.ID = pItem.Table.Columns.Contains("ID") ? pItem.Field<int>("ID") : 0;
            Cols.Empresa = pItem.Table.Columns.Contains("Empresa") ? pItem.Field<int>("Empresa") : 0;
            Cols.Tipo = pItem.Table.Columns.Contains("Tipo") ? pItem.Field<int>("Tipo") : 0;
            Cols.Nombre = pItem.Table.Columns.Contains("Nombre") ? pItem.Field<string>("Nombre") : "";
            Cols.Descripcion = pItem.Table.Columns.Contains("Descripcion") ? pItem.Field<string>("Descripcion") : "";
            Cols.Tipo_Asiento = pItem.Table.Columns.Contains("Tipo_Asiento") ? pItem.Field<int>("Tipo_Asiento") : 0;
            Cols.Aprobado = pItem.Table.Columns.Contains("Aprobado") ? pItem.Field<bool>("Aprobado") : false;
            Cols.Comentario = pItem.Table.Columns.Contains("Comentario") ? pItem.Field<string>("Comentario") : "";
            Cols.Recurrencia = pItem.Table.Columns.Contains("Recurrencia") ? pItem.Field<bool>("Recurrencia") : false;
            // The dates are read as DateTime?, so a NULL column gives null, while a missing column
            // gives 1900-01-01, the value Guardar skips.
            Cols.FechaIni = pItem.Table.Columns.Contains("FechaIni") ? pItem.Field<DateTime?>("FechaIni") : new DateTime(1900,1,1);
            Cols.FechaFin = pItem.Table.Columns.Contains("FechaFin") ? pItem.Field<DateTime?>("FechaFin") : new DateTime(1900, 1, 1);
            Cols.FechaAct = pItem.Table.Columns.Contains("FechaAct") ? pItem.Field<DateTime?>("FechaAct") : new DateTime(1900, 1, 1);
            Cols.Fecha_Actualizacion = pItem.Table.Columns.Contains("Fecha_Actualizacion") ? pItem.Field<DateTime>("Fecha_Actualizacion") : new DateTime(1900, 1, 1);
            Cols.Usuario_Modifica = pItem.Table.Columns.Contains("Usuario_Modifica") ? pItem.Field<string>("Usuario_Modifica") : "";
            Cols.Usuario_Fecha_Actualiza = pItem.Table.Columns.Contains("Usuario_Fecha_Actualiza") ? pItem.Field<DateTime>("Usuario_Fecha_Actualiza") : new DateTime(1900, 1, 1);
            return Cols;
        }
        #endregion
    }
}
