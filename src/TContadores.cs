/*
 * Keeps the named counters of the Contadores table, one value per company, period start and name.
 * Cols is the current record and ColsList is the last list. Modificar, Eliminar and ListKey find
 * their row by the Empresa, InicioPeriodo and Nombre set in Cols, and only value and
 * Fecha_Actualizacion are ever rewritten. Reads go through the inherited _Data set and Record_Col,
 * which converts each DataRow. Failures come back as false or -1 with the reason in MsgError, and
 * most paths also log through Metodos.Save_Msg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using WELVAVEX.AccesoTablas;
using WELVAVEX.Mensajes;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Same layout as TCierreFiscal, with a string Nombre in place of the numeric account in the
    /// key.
    /// </summary>
    public class TContadores : TManagerTable
    {
        public TRegContadores Cols { get; set; }
        public List<TRegContadores> ColsList { get; set; }
        /// <summary>
        /// Cols, ColsList and MsgError start empty, so they can be read before any query runs.
        /// </summary>
        public TContadores(Acceso_Generico pConexion)
            : base(pConexion)
        {
            Cols = new TRegContadores();
            ColsList = new List<TRegContadores>();
            MsgError = "";
        }
        /// <summary>
        /// Sets value and Fecha_Actualizacion from Cols on the row keyed by Empresa, InicioPeriodo
        /// and Nombre; the key columns themselves are not changed. An exception is caught, logged
        /// and returned as false.
        /// </summary>
        public bool Modificar()
        {
            try
            {
                bool lxsRes = true;
                TUpdate lxsQuery = new TUpdate(_Transaccion.Conexion);
                lxsQuery.Table = "Contadores";
                lxsQuery.SetValue("value", new TValue(Cols.value));
                lxsQuery.SetValue("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
                lxsQuery.Where(new TField("Empresa"),OperadoresFiltros.Igual,new TValue(Cols.Empresa));
                lxsQuery.Where(new TField("InicioPeriodo"),OperadoresFiltros.Igual,new TValue(Cols.InicioPeriodo));
                lxsQuery.Where(new TField("Nombre"),OperadoresFiltros.Igual,new TValue(Cols.Nombre));
                if (!lxsQuery.Execute())
                {
                    Metodos.Save_Msg(this, lxsQuery.MSG_Error, "Modificar");
                    MsgError = lxsQuery.MSG_Error;
                    lxsRes = false;
                }
                return lxsRes;
            }
            catch (System.Exception Ex)
            {
               Metodos.Save_Msg(this, Ex.Message, "Modificar");
               MsgError = Ex.Message;
               return false;
            }
        }
        /// <summary>
        /// Deletes by the same three-column key as Modificar; value and Fecha_Actualizacion in Cols
        /// play no part.
        /// </summary>
        public bool Eliminar()
        {
            try
            {
                bool lxsRes = true;
                TDelete lxsQuery = new TDelete(_Transaccion.Conexion);
                lxsQuery.Table = "Contadores";
                lxsQuery.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                lxsQuery.Where(new TField("InicioPeriodo"), OperadoresFiltros.Igual, new TValue(Cols.InicioPeriodo));
                lxsQuery.Where(new TField("Nombre"), OperadoresFiltros.Igual, new TValue(Cols.Nombre));
                if (!lxsQuery.Execute())
                {
                    Metodos.Save_Msg(this, lxsQuery.MSG_Error, "Eliminar");
                    MsgError = lxsQuery.MSG_Error;
                    lxsRes = false;
                }
                return lxsRes;
            }
            catch (System.Exception Ex)
            {
               Metodos.Save_Msg(this, Ex.Message, "Eliminar");
               MsgError = Ex.Message;
               return false;
            }
        }
        /// <summary>
        /// Fetches one counter by key into Cols. On a miss, MsgError says there is no data.
        /// </summary>
        public bool ListKey()
        {
            try
            {
                TQuery lxsQuery = new TQuery(_Transaccion.Conexion);
                lxsQuery.Selected(new TField("A","Empresa"));
                lxsQuery.Selected(new TField("A","InicioPeriodo"));
                lxsQuery.Selected(new TField("A","Nombre"));
                lxsQuery.Selected(new TField("A","value"));
                lxsQuery.Selected(new TField("A","Fecha_Actualizacion"));
                lxsQuery.From(new TFrom("Contadores","A",true));
                lxsQuery.Where(new TField("A","Empresa"),OperadoresFiltros.Igual,new TValue(Cols.Empresa));
                lxsQuery.Where(new TField("A","InicioPeriodo"),OperadoresFiltros.Igual,new TValue(Cols.InicioPeriodo));
                lxsQuery.Where(new TField("A","Nombre"),OperadoresFiltros.Igual,new TValue(Cols.Nombre));
                // A successful Open with no rows is logged with a fixed text, while a failed Open
                // logs the query's own error.
                if (lxsQuery.Open())
                {
                    if (lxsQuery.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        // Record_Load reads _Data.Tables[0], so this result has to be the first
                        // table in _Data; Clear runs just before the add.
                        _Data.Tables.Add(lxsQuery.Data);
                        Record_Load();
                        return true;
                    }
                    Metodos.Save_Msg(this,"No se encontró el registro","ListKey");
                    MsgError = "No hay datos por mostrar";
                    return false;
                }
                Metodos.Save_Msg(this,lxsQuery.MSG_Error,"ListKey");
                MsgError = lxsQuery.MSG_Error;
                return false;
            }
            catch (System.Exception Ex)
            {
                Metodos.Save_Msg(this,Ex.Message,"ListKey");
                MsgError = Ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Writes every field of Cols including the key, so the counter starts at whatever
        /// Cols.value holds. A second insert with the same key gets whatever answer the table
        /// gives, reported through MsgError.
        /// </summary>
        public bool Guardar()
        {
            try
            {
                bool lxsRes = true;
                TInsert lxsQuery = new TInsert(_Transaccion.Conexion);
                lxsQuery.Table = "Contadores";
                lxsQuery.Into("Empresa",new TValue(Cols.Empresa));
                lxsQuery.Into("InicioPeriodo",new TValue(Cols.InicioPeriodo));
                lxsQuery.Into("Nombre",new TValue(Cols.Nombre));
                lxsQuery.Into("value",new TValue(Cols.value));
                lxsQuery.Into("Fecha_Actualizacion",new TValue(Cols.Fecha_Actualizacion));
                if (!lxsQuery.Execute())
                {
                    Metodos.Save_Msg(this,lxsQuery.MSG_Error,"Guardar");
                    MsgError = lxsQuery.MSG_Error;
                    lxsRes = false;
                }
                return lxsRes;
            }
            catch (System.Exception Ex)
            {
                Metodos.Save_Msg(this,Ex.Message,"Guardar");
                MsgError = Ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Each filter is added only when its ParamFilter field is set: Empresa above 0, FechaDesde
        /// not the sentinel built below, and Nombre neither null nor empty.
        /// </summary>
        public bool Listar(ParamFilter pParam)
        {
            try
            {
                TQuery lxsQuery = new TQuery(_Transaccion.Conexion);
                lxsQuery.Selected(new TField("A","Empresa"));
                lxsQuery.Selected(new TField("A","InicioPeriodo"));
                lxsQuery.Selected(new TField("A","Nombre"));
                lxsQuery.Selected(new TField("A","value"));
                lxsQuery.Selected(new TField("A","Fecha_Actualizacion"));
                lxsQuery.From(new TFrom("Contadores","A",true));
                if (pParam.Empresa > 0)
                {
                    lxsQuery.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                }
                if (pParam.FechaDesde != new DateTime(1900, 1, 1))
                {
                  // InicioPeriodo is compared with a yyyyMMdd string built from FechaDesde, so any
                  // time of day in FechaDesde has no effect on the filter.
                  lxsQuery.Where(new TField("A", "InicioPeriodo"), OperadoresFiltros.Igual, new TValue(string.Format("{0:yyyyMMdd}",pParam.FechaDesde)));
                }
                // A null or empty Nombre means no name filter; a Nombre of a single space still
                // filters on that exact text.
                if ((pParam.Nombre != null) & (pParam.Nombre != ""))
                {
                  lxsQuery.Where(new TField("A", "Nombre"), OperadoresFiltros.Igual, new TValue(pParam.Nombre));
                }
                if (lxsQuery.Open())
                {
                    if (lxsQuery.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(lxsQuery.Data);
                        Record_Load_List();
                        return true;
                    }
                    // An empty result sets only MsgError, without logging, and leaves ColsList as
                    // it was.
                    MsgError = "No hay datos por mostrar";
                    return false;
                }
                Metodos.Save_Msg(this,lxsQuery.MSG_Error,"Listar");
                MsgError = lxsQuery.MSG_Error;
                return false;
            }
            catch (System.Exception Ex)
            {
                Metodos.Save_Msg(this,Ex.Message,"Listar");
                MsgError = Ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Replaces ColsList, so each Listar holds only its own rows.
        /// </summary>
        private void Record_Load_List()
        {
            // Each Record_Col call builds a new record, so the list entries are separate objects.
            ColsList = new List<TRegContadores>();
            foreach (DataRow dr in _Data.Tables[0].Rows)
            {
                TRegContadores lxsNewCol = Record_Col(dr);
                ColsList.Add(lxsNewCol);
            }
        }
        /// <summary>
        /// Only the first row of the result becomes Cols; further rows are ignored.
        /// </summary>
        private void Record_Load()
        {
            Cols = new TRegContadores();
            Cols = Record_Col(_Data.Tables[0].Rows[0]);
        }
        /// <summary>
        /// Like its TCierreFiscal counterpart, it fills and returns the Cols property itself, so
        /// after a list load Cols is the last row. A Nombre read as string may be null, while
        /// Empresa, value and the dates throw on DBNull, and the calling method's catch turns that
        /// into false.
        /// </summary>
        private TRegContadores Record_Col(DataRow pItem)
        {
            Cols = new TRegContadores();
            Cols.Empresa = pItem.Field<int>("Empresa");
            Cols.InicioPeriodo = pItem.Field<DateTime>("InicioPeriodo");
            Cols.Nombre = pItem.Field<string>("Nombre");
            Cols.value = pItem.Field<int>("value");
            Cols.Fecha_Actualizacion = pItem.Field<DateTime>("Fecha_Actualizacion");
            return Cols;
        }
        /// <summary>
        /// Same sequence call as in TCierreFiscal. It returns the first cell of the PL_Consecutivo
        /// result, or -1.
        /// </summary>
        public int Next_Identity()
        {
            try
            {
                int lxsIdentity = -1;
                TStoreProcedure lxsProcedure = new TStoreProcedure(_Transaccion.Conexion);
                lxsProcedure.ResultData = true;
                lxsProcedure.SpName = "PL_Consecutivo";
                // ResultData makes Execute fill Data. That table is stored in _Data as Consecutivo
                // after any earlier table of that name is removed, because DataSet table names
                // must be unique.
                if(lxsProcedure.Execute())
                {
                    lxsProcedure.Data.TableName = "Consecutivo";
                    if (_Data.Tables.Contains("Consecutivo")) _Data.Tables.Remove("Consecutivo");
                    _Data.Tables.Add(lxsProcedure.Data);
                    // No rows, or a null or non-int first cell, throw here and end in the catch,
                    // which returns -1.
                    lxsIdentity = lxsProcedure.Data.Rows[0].Field<int>(0);
                }
                else
                {
                    // A failed Execute sets MsgError without calling Save_Msg.
                    MsgError = lxsProcedure.MSG_Error;
                    lxsIdentity = -1;
                }
                return lxsIdentity;
            }
            catch(Exception Ex)
            {
                Metodos.Save_Msg(this, Ex.Message, "Next_Identity");
                MsgError = Ex.Message;
                return -1;
            }
        }
   
    }
}
