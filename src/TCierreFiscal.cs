/*
 * Keeps the CierreFiscal rows, each identified by company, period start and account. Cols holds
 * the record being worked on and ColsList holds the last list. Modificar, Eliminar and ListKey all
 * find their row by the Empresa, PeriodoIni and cuenta values already set in Cols, so callers must
 * fill those three first. GuardarDesdeCatalogo fills the table in bulk from Catalogo balances with
 * one insert-from-select, while Guardar writes a single row. Reads put the query result into the
 * inherited _Data set, and Record_Col turns each DataRow into a record. Every public method
 * catches exceptions and returns false or -1 with the reason in MsgError; most failure paths also
 * log it through Metodos.Save_Msg.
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
    /// Every query is built on _Transaccion.Conexion from the base class, so all methods run on the
    /// connection the instance was constructed with.
    /// </summary>
    public class TCierreFiscal : TManagerTable
    {
        public TRegCierreFiscal Cols { get; set; }
        public List<TRegCierreFiscal> ColsList { get; set; }
        /// <summary>
        /// Cols, ColsList and MsgError start empty, so callers can read them before any query has
        /// run.
        /// </summary>
        public TCierreFiscal(Acceso_Generico pConexion)
            : base(pConexion)
        {
            Cols = new TRegCierreFiscal();
            ColsList = new List<TRegCierreFiscal>();
            MsgError = "";
        }
        /// <summary>
        /// Rewrites only Monto1, Monto2 and Fecha_Actualizacion; the key columns in Cols pick the
        /// row and are never changed here. An exception is caught, logged and returned as false,
        /// the same as a failed Execute.
        /// </summary>
        public bool Modificar()
        {
            try
            {
                bool lxsRes = true;
                TUpdate lxsQuery = new TUpdate(_Transaccion.Conexion);
                lxsQuery.Table = "CierreFiscal";
                lxsQuery.SetValue("Monto1", new TValue(Cols.Monto1));
                lxsQuery.SetValue("Monto2", new TValue(Cols.Monto2));
                lxsQuery.SetValue("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
                // The three conditions together form the row key, the same key that Eliminar and
                // ListKey use.
                lxsQuery.Where(new TField("Empresa"),OperadoresFiltros.Igual,new TValue(Cols.Empresa));
                lxsQuery.Where(new TField("PeriodoIni"),OperadoresFiltros.Igual,new TValue(Cols.PeriodoIni));
                lxsQuery.Where(new TField("cuenta"),OperadoresFiltros.Igual,new TValue(Cols.cuenta));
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
        /// Deletes by the same three-column key as Modificar, taken from Cols; the amount and date
        /// fields of Cols play no part.
        /// </summary>
        public bool Eliminar()
        {
            try
            {
                bool lxsRes = true;
                TDelete lxsQuery = new TDelete(_Transaccion.Conexion);
                lxsQuery.Table = "CierreFiscal";
                lxsQuery.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                lxsQuery.Where(new TField("PeriodoIni"), OperadoresFiltros.Igual, new TValue(Cols.PeriodoIni));
                lxsQuery.Where(new TField("cuenta"), OperadoresFiltros.Igual, new TValue(Cols.cuenta));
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
        /// Loads the row matching the key in Cols and replaces Cols with it. On a miss, the logged
        /// message is the fixed "not found" text, and MsgError says there is no data.
        /// </summary>
        public bool ListKey()
        {
            try
            {
                TQuery lxsQuery = new TQuery(_Transaccion.Conexion);
                lxsQuery.Selected(new TField("A","Empresa"));
                lxsQuery.Selected(new TField("A","PeriodoIni"));
                lxsQuery.Selected(new TField("A","cuenta"));
                lxsQuery.Selected(new TField("A","Monto1"));
                lxsQuery.Selected(new TField("A","Monto2"));
                lxsQuery.Selected(new TField("A","Fecha_Actualizacion"));
                lxsQuery.From(new TFrom("CierreFiscal","A",true));
                lxsQuery.Where(new TField("A","Empresa"),OperadoresFiltros.Igual,new TValue(Cols.Empresa));
                lxsQuery.Where(new TField("A","PeriodoIni"),OperadoresFiltros.Igual,new TValue(Cols.PeriodoIni));
                lxsQuery.Where(new TField("A","cuenta"),OperadoresFiltros.Igual,new TValue(Cols.cuenta));
                if (lxsQuery.Open())
                {
                    if (lxsQuery.RowCount > 0)
                    {
                        // _Eof is reset only on this path, where at least one row came back.
                        _Eof = false;
                        Clear();
                        // Record_Load reads _Data.Tables[0], so this result has to be the first
                        // table in _Data when it runs; Clear is called just before the add.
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
        /// Inserts every field of Cols, including the key. The outcome of inserting a key that
        /// already exists is decided by the table, and any rejection comes back as a false Execute
        /// with the text in MsgError.
        /// </summary>
        public bool Guardar()
        {
            try
            {
                bool lxsRes = true;
                TInsert lxsQuery = new TInsert(_Transaccion.Conexion);
                lxsQuery.Table = "CierreFiscal";
                lxsQuery.Into("Empresa",new TValue(Cols.Empresa));
                lxsQuery.Into("PeriodoIni",new TValue(Cols.PeriodoIni));
                lxsQuery.Into("cuenta",new TValue(Cols.cuenta));
                lxsQuery.Into("Monto1",new TValue(Cols.Monto1));
                lxsQuery.Into("Monto2",new TValue(Cols.Monto2));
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
        /// Builds one INSERT ... SELECT. An inner query over Catalogo yields one row per qualifying
        /// account with its totals, and the insert copies those rows into CierreFiscal. Only
        /// Cols.Empresa and Cols.PeriodoIni are read from Cols, and Fecha_Actualizacion is not
        /// written here.
        /// </summary>
        public bool GuardarDesdeCatalogo()
        {
          try
          {
            bool lxsRes = true;
            TInsert lxsQueryT = new TInsert(_Transaccion.Conexion);
            // Inner join to SubTipos_Cuentas on Empresa and on A.Tipo = B.ID, keeping only
            // catalogue rows whose Estado is 1.
            TJoin lxsJoin = new TJoin(TTipoJoin.Inner, "SubTipos_Cuentas", "B");
            lxsJoin.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual,new TField("B", "Empresa"));
            lxsJoin.Where(new TField("A", "Tipo"), OperadoresFiltros.Igual, new TField("B", "ID"));
            lxsJoin.Where(new TField("A", "Estado"), OperadoresFiltros.Igual, new TValue(1));

            TQuery lxsQueryTable = new TQuery(_Transaccion.Conexion);
            lxsQueryTable.Selected(new TField("A", "ID"));
            lxsQueryTable.Selected(new TField("A", "Cuenta"));
            lxsQueryTable.Selected(new TField("A", "Nombre"));
            // Monto1 is the sum of the twelve Saldo columns and Monto2 is the same sum negated;
            // e.g. Saldo_01 = 100, Saldo_02 = -40 and the rest 0 give Monto1 = 60 and Monto2 =
            // -60.
            lxsQueryTable.Selected(new TField("", "Saldo_01 + Saldo_02 + Saldo_03 + Saldo_04 + Saldo_05 + Saldo_06 + Saldo_07 + Saldo_08 + Saldo_09 + Saldo_10 + Saldo_11 + Saldo_12", "Monto1"));
            lxsQueryTable.Selected(new TField("", "-Saldo_01 - Saldo_02 - Saldo_03 - Saldo_04 - Saldo_05 - Saldo_06 - Saldo_07 - Saldo_08 - Saldo_09 - Saldo_10 - Saldo_11 - Saldo_12", "Monto2"));
            lxsQueryTable.From(new TFrom("Catalogo", "A", true));
            lxsQueryTable.From(lxsJoin);
            lxsQueryTable.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
            // Only subtypes whose B.Tipo is one of 3, 4, 6, 7 or 8 are taken, passed as a literal
            // set.
            lxsQueryTable.Where(new TField("B", "Tipo"), OperadoresFiltros.In, new TConjunto("3,4,6,7,8"));
            // Rows whose twelve balances add up to 0 are skipped, so an account with Saldo_01 = 50
            // and Saldo_02 = -50 produces no CierreFiscal row.
            lxsQueryTable.Where(new TField("", "(Saldo_01+Saldo_02+Saldo_03+Saldo_04+Saldo_05+Saldo_06+Saldo_07+Saldo_08+Saldo_09+Saldo_10+Saldo_11+Saldo_12)"), OperadoresFiltros.Diferente, new TValue(0));

            lxsQueryT.Table = "CierreFiscal";
            lxsQueryT.Into("Empresa", new TValue(Cols.Empresa));
            // PeriodoIni is sent as a yyyyMMdd string rather than as a DateTime value, so any time
            // part of Cols.PeriodoIni is dropped.
            lxsQueryT.Into("PeriodoIni", new TValue(string.Format("{0:yyyyMMdd}",Cols.PeriodoIni)));
            // The stored account is the catalogue's ID. The inner query also selects Cuenta and
            // Nombre, but this insert does not use them.
            lxsQueryT.Into("Cuenta",new TField("A","ID"));
            lxsQueryT.Into("Monto1", new TField("A", "Monto1"));
            lxsQueryT.Into("Monto2", new TField("A", "Monto2"));
            // The inner query is the insert's source under alias A, which is why the Into fields
            // above refer to A.ID, A.Monto1 and A.Monto2.
            lxsQueryT.From(new TFrom(lxsQueryTable,"A"));

            if (!lxsQueryT.Execute())
              {
                Metodos.Save_Msg(this, lxsQueryT.MSG_Error, "GuardarDesdeCatalogo");
                MsgError = lxsQueryT.MSG_Error;
                lxsRes = false;
              }
            return lxsRes;
          }
          catch (System.Exception Ex)
          {
            Metodos.Save_Msg(this, Ex.Message, "GuardarDesdeCatalogo");
            MsgError = Ex.Message;
            return false;
          }
        }
        /// <summary>
        /// Each filter is added only when its ParamFilter field holds a real value, so a
        /// ParamFilter left at its sentinels lists every row of the table.
        /// </summary>
        public bool Listar(ParamFilter pParam)
        {
            try
            {
                TQuery lxsQuery = new TQuery(_Transaccion.Conexion);
                lxsQuery.Selected(new TField("A","Empresa"));
                lxsQuery.Selected(new TField("A","PeriodoIni"));
                lxsQuery.Selected(new TField("A","cuenta"));
                lxsQuery.Selected(new TField("A","Monto1"));
                lxsQuery.Selected(new TField("A","Monto2"));
                lxsQuery.Selected(new TField("A","Fecha_Actualizacion"));
                lxsQuery.From(new TFrom("CierreFiscal","A",true));
                // An Empresa of 0 or less means no company filter.
                if (pParam.Empresa > 0)
                {
                    lxsQuery.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                }
                // Fecha equal to the sentinel built here means no period filter. Otherwise
                // PeriodoIni is compared to a DateTime value, not to the yyyyMMdd string used in
                // GuardarDesdeCatalogo.
                if (pParam.Fecha != new DateTime(1900, 1, 1))
                {
                  lxsQuery.Where(new TField("A", "PeriodoIni"), OperadoresFiltros.Igual, new TValue(pParam.Fecha));
                }
                // A CtaContable of 0 or less means no account filter.
                if (pParam.CtaContable > 0)
                {
                  lxsQuery.Where(new TField("A", "cuenta"), OperadoresFiltros.Igual, new TValue(pParam.CtaContable));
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
                    // An empty result is not logged, unlike in ListKey. Only MsgError is set, and
                    // ColsList keeps its earlier contents.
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
        /// Replaces ColsList with the rows, so each Listar holds only its own result.
        /// </summary>
        private void Record_Load_List()
        {
            ColsList = new List<TRegCierreFiscal>();
            foreach (DataRow dr in _Data.Tables[0].Rows)
            {
                TRegCierreFiscal lxsNewCol = Record_Col(dr);
                ColsList.Add(lxsNewCol);
            }
        }
        /// <summary>
        /// Only the first row of the result becomes Cols; any further rows are ignored.
        /// </summary>
        private void Record_Load()
        {
            Cols = new TRegCierreFiscal();
            Cols = Record_Col(_Data.Tables[0].Rows[0]);
        }
        /// <summary>
        /// Writes straight into the Cols property and returns it, so after Record_Load_List Cols
        /// holds the last row, while each ColsList entry is a distinct new object. Field&lt;T&gt;
        /// with a non-nullable type throws on a DBNull cell, and the caller's catch turns that into
        /// false with the cast message in MsgError.
        /// </summary>
        private TRegCierreFiscal Record_Col(DataRow pItem)
        {
            Cols = new TRegCierreFiscal();
            Cols.Empresa = pItem.Field<int>("Empresa");
            Cols.PeriodoIni = pItem.Field<DateTime>("PeriodoIni");
            Cols.cuenta = pItem.Field<int>("cuenta");
            Cols.Monto1 = pItem.Field<decimal>("Monto1");
            Cols.Monto2 = pItem.Field<decimal>("Monto2");
            Cols.Fecha_Actualizacion = pItem.Field<DateTime>("Fecha_Actualizacion");
            return Cols;
        }
        /// <summary>
        /// Runs PL_Consecutivo and returns the first column of its first row as the next number, or
        /// -1 on failure. The result table replaces any earlier "Consecutivo" table in _Data.
        /// </summary>
        public int Next_Identity()
        {
            try
            {
                int lxsIdentity = -1;
                TStoreProcedure lxsProcedure = new TStoreProcedure(_Transaccion.Conexion);
                // ResultData is set before Execute so that the call fills Data, from which the
                // number is read.
                lxsProcedure.ResultData = true;
                lxsProcedure.SpName = "PL_Consecutivo";
                if(lxsProcedure.Execute())
                {
                    lxsProcedure.Data.TableName = "Consecutivo";
                    // DataSet table names must be unique, so an earlier Consecutivo table is
                    // removed before this one is added under the same name.
                    if (_Data.Tables.Contains("Consecutivo")) _Data.Tables.Remove("Consecutivo");
                    _Data.Tables.Add(lxsProcedure.Data);
                    // If the procedure returns no rows, Rows[0] throws and the catch returns -1. A
                    // null or non-int first cell fails in Field<int> the same way.
                    lxsIdentity = lxsProcedure.Data.Rows[0].Field<int>(0);
                }
                else
                {
                    // This failure path sets MsgError but does not call Save_Msg, unlike the
                    // exception path below.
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
