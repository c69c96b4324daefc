/*
 * Reads and writes rows of the Presupuesto_Hist table. Each row is identified by company, period
 * start, period end, account and cost center, and carries twelve Saldo amounts plus an update
 * date. Single-row operations take their key and values from Cols: Guardar inserts, Modificar
 * rewrites the amounts, Eliminar deletes and ListKey reads one row back into Cols. Listar fills
 * ColsList using optional filters, GuardarDesdePresupuesto copies a company's Presupuesto rows
 * into the history under a given period, and Next_Identity runs a stored procedure for a number.
 * Every public method catches exceptions and reports failure through its return value, MsgError
 * and, on most failure paths, Metodos.Save_Msg.
 */
namespace WELVAVEX.Contabilidad;

//<summary>
//Clase que contiene todos los Métodos que interactuan con la base de de datos y Tabla (Presupuesto_Hist)
//</summary>
using System;
using System.Collections.Generic;
using System.Data;
using WELVAVEX.AccesoTablas;
using WELVAVEX.Mensajes;

/// <summary>
/// Beyond Cols and ColsList the class holds no state of its own; the connection, _Data, _Eof, Clear
/// and MsgError all come from TManagerTable, and every query builder here runs on
/// _Transaccion.Conexion.
/// </summary>
public class TPresupuestoHist : TManagerTable
{
    #region Metodos
    #region "Cols, ColsList"
    /// <summary>
    /// Propiedad que contiene los campos de la tabla Presupuesto_Hist
    /// </summary>
    public TRegPresupuestoHist Cols { get; set; }

    /// <summary>
    /// Propiedad que contiene una lista de los campos de la tabla Presupuesto_Hist
    /// </summary>
    public List<TRegPresupuestoHist> ColsList { get; set; }
    #endregion
    #region "New"
    /// <summary>
    /// Constructor de la clase TPresupuestoHist
    /// </summary>
    ///<param name="pConexion">Objeto de tipo acceso generico que contiene la cadena de conexión</param>
    public TPresupuestoHist(Acceso_Generico pConexion) : base(pConexion)
    {
        // Cols starts as an empty record, so a caller can fill the key fields and call ListKey,
        // Eliminar or Modificar without creating one first.
        Cols = new();
        ColsList = new();
        // MsgError is only written when something fails and is never reset on success, so the
        // message from an earlier failure is still there after a later call succeeds.
        MsgError = "";
    }
    #endregion
    #region "Modificar"
    /// <summary>
    /// Modifica los campos de la clase TPresupuestoHist
    /// </summary>
    public bool Modificar()
    {
        // The try wraps the whole method, so any exception from building or running the update
        // becomes a false result with MsgError set to the exception text.
        try
        {
            bool Result = true;

            //Modificando
            TUpdate SQLUpdate = new (_Transaccion.Conexion);
            // Only the twelve Saldo columns and Fecha_Actualizacion are set. The five key columns
            // appear only in the Where clauses, so this method cannot move a row to another key;
            // that takes Eliminar followed by Guardar.
            SQLUpdate.Table = "Presupuesto_Hist";
            SQLUpdate.SetValue("Saldo_01", new TValue(Cols.Saldo_01));
            SQLUpdate.SetValue("Saldo_02", new TValue(Cols.Saldo_02));
            SQLUpdate.SetValue("Saldo_03", new TValue(Cols.Saldo_03));
            SQLUpdate.SetValue("Saldo_04", new TValue(Cols.Saldo_04));
            SQLUpdate.SetValue("Saldo_05", new TValue(Cols.Saldo_05));
            SQLUpdate.SetValue("Saldo_06", new TValue(Cols.Saldo_06));
            SQLUpdate.SetValue("Saldo_07", new TValue(Cols.Saldo_07));
            SQLUpdate.SetValue("Saldo_08", new TValue(Cols.Saldo_08));
            SQLUpdate.SetValue("Saldo_09", new TValue(Cols.Saldo_09));
            SQLUpdate.SetValue("Saldo_10", new TValue(Cols.Saldo_10));
            SQLUpdate.SetValue("Saldo_11", new TValue(Cols.Saldo_11));
            SQLUpdate.SetValue("Saldo_12", new TValue(Cols.Saldo_12));
            SQLUpdate.SetValue("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
            // The five equality conditions form the row key, with the period dates passed as the
            // DateTime values held in Cols.
            SQLUpdate.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
            SQLUpdate.Where(new TField("InicioPeriodo"), OperadoresFiltros.Igual, new TValue(Cols.InicioPeriodo));
            SQLUpdate.Where(new TField("FinPeriodo"), OperadoresFiltros.Igual, new TValue(Cols.FinPeriodo));
            SQLUpdate.Where(new TField("Cuenta"), OperadoresFiltros.Igual, new TValue(Cols.Cuenta));
            SQLUpdate.Where(new TField("Centro_Costo"), OperadoresFiltros.Igual, new TValue(Cols.Centro_Costo));

            // Execute returning false is the builder's failure report; its MSG_Error is both
            // logged under the method name and copied into MsgError for the caller.
            if (!SQLUpdate.Execute())
            {
                Metodos.Save_Msg(this, SQLUpdate.MSG_Error, "Modificar");
                MsgError = SQLUpdate.MSG_Error;
                Result = false;
            }

            // Result stays true unless Execute reported a failure.
            return Result;
        }
        catch (Exception Ex)
        {
            Metodos.Save_Msg(this, Ex.Message, "Modificar");
            MsgError = Ex.Message;
            return false;
        }
    }
    #endregion
    #region "Eliminar"
    /// <summary>
    /// Elimina los campos de la clase TPresupuestoHist
    /// </summary>
    public bool Eliminar()
    {
        try
        {
            bool Result = true;

            //Eliminando
            TDelete SQLDelete = new (_Transaccion.Conexion);
            SQLDelete.Table = "Presupuesto_Hist";
            // Deletes by the same five-column key that Modificar filters on; each key field of
            // Cols is compared with equality, so all of them must be set to reach the intended
            // row.
            SQLDelete.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
            SQLDelete.Where(new TField("InicioPeriodo"), OperadoresFiltros.Igual, new TValue(Cols.InicioPeriodo));
            SQLDelete.Where(new TField("FinPeriodo"), OperadoresFiltros.Igual, new TValue(Cols.FinPeriodo));
            SQLDelete.Where(new TField("Cuenta"), OperadoresFiltros.Igual, new TValue(Cols.Cuenta));
            SQLDelete.Where(new TField("Centro_Costo"), OperadoresFiltros.Igual, new TValue(Cols.Centro_Costo));

            // Failure handling matches Modificar: the builder's message is logged, copied to
            // MsgError and false is returned.
            if (!SQLDelete.Execute())
            {
                Metodos.Save_Msg(this, SQLDelete.MSG_Error, "Eliminar");
                MsgError = SQLDelete.MSG_Error;
                Result = false;
            }

            return Result;
        }
        catch (Exception Ex)
        {
            Metodos.Save_Msg(this, Ex.Message, "Eliminar");
            MsgError = Ex.Message;
            return false;
        }
    }
    #endregion
    #region "ListKey"
    /// <summary>
    /// Lista una llave de la tabla
    /// </summary>
    public bool ListKey()
    {
        try
        {
            //Declarando Variables

            //Consultando
            TQuery SQLSelect = new (_Transaccion.Conexion);
            // These eighteen selected columns are exactly the ones Record_Col reads by name;
            // dropping one here makes the mapping throw and ListKey return false.
            SQLSelect.Selected(new TField("A", "Empresa"));
            SQLSelect.Selected(new TField("A", "InicioPeriodo"));
            SQLSelect.Selected(new TField("A", "FinPeriodo"));
            SQLSelect.Selected(new TField("A", "Cuenta"));
            SQLSelect.Selected(new TField("A", "Saldo_01"));
            SQLSelect.Selected(new TField("A", "Saldo_02"));
            SQLSelect.Selected(new TField("A", "Saldo_03"));
            SQLSelect.Selected(new TField("A", "Saldo_04"));
            SQLSelect.Selected(new TField("A", "Saldo_05"));
            SQLSelect.Selected(new TField("A", "Saldo_06"));
            SQLSelect.Selected(new TField("A", "Saldo_07"));
            SQLSelect.Selected(new TField("A", "Saldo_08"));
            SQLSelect.Selected(new TField("A", "Saldo_09"));
            SQLSelect.Selected(new TField("A", "Saldo_10"));
            SQLSelect.Selected(new TField("A", "Saldo_11"));
            SQLSelect.Selected(new TField("A", "Saldo_12"));
            SQLSelect.Selected(new TField("A", "Fecha_Actualizacion"));
            SQLSelect.Selected(new TField("A", "Centro_Costo"));
            SQLSelect.From(new("Presupuesto_Hist", "A"));
            SQLSelect.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
            // The period dates are compared as eight-digit yyyyMMdd text of their Date part, so
            // the time of day in Cols does not affect the match: a value at 14:30 and one at
            // midnight of the same day give the same text.
            SQLSelect.Where(new TField("A", "InicioPeriodo"), OperadoresFiltros.Igual, new TValue(String.Format("{0:yyyyMMdd}", Cols.InicioPeriodo.Date)));
            SQLSelect.Where(new TField("A", "FinPeriodo"), OperadoresFiltros.Igual, new TValue(String.Format("{0:yyyyMMdd}", Cols.FinPeriodo.Date)));
            SQLSelect.Where(new TField("A", "Cuenta"), OperadoresFiltros.Igual, new TValue(Cols.Cuenta));
            SQLSelect.Where(new TField("A", "Centro_Costo"), OperadoresFiltros.Igual, new TValue(Cols.Centro_Costo));

            //Preguntando si fue todo exitoso
            if (SQLSelect.Open())
            {
                // With rows, only the first is mapped into Cols. An empty result counts as a
                // failure: the log says the record was not found, while MsgError gets the no-data
                // text.
                if (SQLSelect.RowCount > 0)
                {
                    _Eof = false;
                    // Record_Load reads _Data.Tables[0], so the result table is added after
                    // Clear() and read immediately afterwards.
                    Clear();
                    _Data.Tables.Add(SQLSelect.Data);
                    // Record_Load replaces Cols with a new record built from the row, so values
                    // set on Cols before the call are discarded, key fields included.
                    Record_Load();
                    return true;
                }
                else
                {
                    Metodos.Save_Msg(this, "No se encontró el registro", "ListKey");
                    MsgError = "No hay datos por mostrar";
                    return false;
                }
            }
            else
            {
                Metodos.Save_Msg(this, SQLSelect.MSG_Error, "ListKey");
                MsgError = SQLSelect.MSG_Error;
                return false;
            }
        }
        catch (Exception Ex)
        {
            Metodos.Save_Msg(this, Ex.Message, "ListKey");
            MsgError = Ex.Message;
            return false;
        }
    }
    #endregion
    #region Insertar
    /// <summary>
    /// Metodo para guardar los datos de la clase TPresupuestoHist
    /// </summary>
    public bool Guardar()
    {
        try
        {
            bool Result = true;

            //Guardando
            TInsert SQLInsert = new (_Transaccion.Conexion);
            SQLInsert.Table = "Presupuesto_Hist";
            // Writes all eighteen columns straight from Cols, key included; nothing is computed
            // here, so Fecha_Actualizacion is stored as whatever the caller put in Cols.
            SQLInsert.Into("Empresa", new TValue(Cols.Empresa));
            SQLInsert.Into("InicioPeriodo", new TValue(Cols.InicioPeriodo));
            SQLInsert.Into("FinPeriodo", new TValue(Cols.FinPeriodo));
            SQLInsert.Into("Cuenta", new TValue(Cols.Cuenta));
            SQLInsert.Into("Saldo_01", new TValue(Cols.Saldo_01));
            SQLInsert.Into("Saldo_02", new TValue(Cols.Saldo_02));
            SQLInsert.Into("Saldo_03", new TValue(Cols.Saldo_03));
            SQLInsert.Into("Saldo_04", new TValue(Cols.Saldo_04));
            SQLInsert.Into("Saldo_05", new TValue(Cols.Saldo_05));
            SQLInsert.Into("Saldo_06", new TValue(Cols.Saldo_06));
            SQLInsert.Into("Saldo_07", new TValue(Cols.Saldo_07));
            SQLInsert.Into("Saldo_08", new TValue(Cols.Saldo_08));
            SQLInsert.Into("Saldo_09", new TValue(Cols.Saldo_09));
            SQLInsert.Into("Saldo_10", new TValue(Cols.Saldo_10));
            SQLInsert.Into("Saldo_11", new TValue(Cols.Saldo_11));
            SQLInsert.Into("Saldo_12", new TValue(Cols.Saldo_12));
            SQLInsert.Into("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
            SQLInsert.Into("Centro_Costo", new TValue(Cols.Centro_Costo));

            // Same failure handling as Modificar and Eliminar.
            if (!SQLInsert.Execute())
            {
                Metodos.Save_Msg(this, SQLInsert.MSG_Error, "Guardar");
                MsgError = SQLInsert.MSG_Error;
                Result = false;
            }

            //Retornando
            return Result;
        }
        catch (Exception Ex)
        {
            Metodos.Save_Msg(this, Ex.Message, "Guardar");
            MsgError = Ex.Message;
            return false;
        }
    }
    #endregion
    #region "GuardarDesdePresupuesto"
    /// <summary>
    /// Metodo para guardar los datos recien modificados en presupuesto
    /// hacia la tabla de historico del mismo
    /// </summary>
    public bool GuardarDesdePresupuesto()
    {
        try
        {
            bool Result = true;

            //Guardando
            TInsert SQLInsert = new (_Transaccion.Conexion);

            // This select over Presupuesto is nested as the source B of the insert, so rows are
            // copied by the one statement without ever being read into _Data, Cols or ColsList.
            TQuery SQLSelect = new (_Transaccion.Conexion);
            SQLSelect.Selected(new TField("A", "Empresa"));
            // The period does not come from Presupuesto. Cols.InicioPeriodo and Cols.FinPeriodo
            // are formatted as yyyyMMdd text and selected as constant columns aliased
            // InicioPeriodo and FinPeriodo. The outer B.InicioPeriodo and B.FinPeriodo then
            // resolve to them, so every copied row gets the same period.
            SQLSelect.Selected(new TValue(String.Format("{0:yyyyMMdd}", Cols.InicioPeriodo), "InicioPeriodo"));
            SQLSelect.Selected(new TValue(String.Format("{0:yyyyMMdd}", Cols.FinPeriodo), "FinPeriodo"));

            SQLSelect.Selected(new TField("A", "Cuenta"));
            SQLSelect.Selected(new TField("A", "Saldo_01"));
            SQLSelect.Selected(new TField("A", "Saldo_02"));
            SQLSelect.Selected(new TField("A", "Saldo_03"));
            SQLSelect.Selected(new TField("A", "Saldo_04"));
            SQLSelect.Selected(new TField("A", "Saldo_05"));
            SQLSelect.Selected(new TField("A", "Saldo_06"));
            SQLSelect.Selected(new TField("A", "Saldo_07"));
            SQLSelect.Selected(new TField("A", "Saldo_08"));
            SQLSelect.Selected(new TField("A", "Saldo_09"));
            SQLSelect.Selected(new TField("A", "Saldo_10"));
            SQLSelect.Selected(new TField("A", "Saldo_11"));
            SQLSelect.Selected(new TField("A", "Saldo_12"));
            SQLSelect.Selected(new TField("A", "Centro_Costo"));
            SQLSelect.From(new("Presupuesto", "A"));
            // Only Empresa filters the source, so every account and cost center of that company is
            // copied; history rows already present are not removed first.
            SQLSelect.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));

            SQLInsert.Table = "Presupuesto_Hist";
            // Each target column is fed from the same-named column of subquery B, so the names
            // selected above must match these.
            SQLInsert.Into("Empresa", new TField("B", "Empresa"));
            SQLInsert.Into("InicioPeriodo", new TField("B", "InicioPeriodo"));
            SQLInsert.Into("FinPeriodo", new TField("B", "FinPeriodo"));
            SQLInsert.Into("Cuenta", new TField("B", "Cuenta"));
            SQLInsert.Into("Saldo_01", new TField("B", "Saldo_01"));
            SQLInsert.Into("Saldo_02", new TField("B", "Saldo_02"));
            SQLInsert.Into("Saldo_03", new TField("B", "Saldo_03"));
            SQLInsert.Into("Saldo_04", new TField("B", "Saldo_04"));
            SQLInsert.Into("Saldo_05", new TField("B", "Saldo_05"));
            SQLInsert.Into("Saldo_06", new TField("B", "Saldo_06"));
            SQLInsert.Into("Saldo_07", new TField("B", "Saldo_07"));
            SQLInsert.Into("Saldo_08", new TField("B", "Saldo_08"));
            SQLInsert.Into("Saldo_09", new TField("B", "Saldo_09"));
            SQLInsert.Into("Saldo_10", new TField("B", "Saldo_10"));
            SQLInsert.Into("Saldo_11", new TField("B", "Saldo_11"));
            SQLInsert.Into("Saldo_12", new TField("B", "Saldo_12"));
            SQLInsert.Into("Centro_Costo", new TField("B", "Centro_Costo"));
            // The subquery is aliased B, which is why every Into source above names B.
            SQLInsert.From(new TFrom(SQLSelect, "B"));

            if (!SQLInsert.Execute())
            {
                Metodos.Save_Msg(this, SQLInsert.MSG_Error, "GuardarDesdePresupuesto");
                MsgError = SQLInsert.MSG_Error;
                Result = false;
            }

            //Retornando
            return Result;
        }
        catch (Exception Ex)
        {
            Metodos.Save_Msg(this, Ex.Message, "GuardarDesdePresupuesto");
            MsgError = Ex.Message;
            return false;
        }
    }
    #endregion
    #region "Listar"
    /// <summary>
    /// Hace un listado de los campos y los guarda en la propiedad ColsList
    /// </summary>
    public bool Listar(ParamFilter pParam)
    {
        try
        {
            //Declarando Variables

            //Consultando
            TQuery SQLSelect = new (_Transaccion.Conexion);
            // Same eighteen columns as ListKey, which Record_Col needs in order to map each row.
            SQLSelect.Selected(new TField("A", "Empresa"));
            SQLSelect.Selected(new TField("A", "InicioPeriodo"));
            SQLSelect.Selected(new TField("A", "FinPeriodo"));
            SQLSelect.Selected(new TField("A", "Cuenta"));
            SQLSelect.Selected(new TField("A", "Saldo_01"));
            SQLSelect.Selected(new TField("A", "Saldo_02"));
            SQLSelect.Selected(new TField("A", "Saldo_03"));
            SQLSelect.Selected(new TField("A", "Saldo_04"));
            SQLSelect.Selected(new TField("A", "Saldo_05"));
            SQLSelect.Selected(new TField("A", "Saldo_06"));
            SQLSelect.Selected(new TField("A", "Saldo_07"));
            SQLSelect.Selected(new TField("A", "Saldo_08"));
            SQLSelect.Selected(new TField("A", "Saldo_09"));
            SQLSelect.Selected(new TField("A", "Saldo_10"));
            SQLSelect.Selected(new TField("A", "Saldo_11"));
            SQLSelect.Selected(new TField("A", "Saldo_12"));
            SQLSelect.Selected(new TField("A", "Fecha_Actualizacion"));
            SQLSelect.Selected(new TField("A", "Centro_Costo"));
            SQLSelect.From(new("Presupuesto_Hist", "A"));

            //Filtros Opcionales
            if (pParam.Empresa > 0)
            {
                // Each filter is added only when its parameter is above zero, so zero or a
                // negative value means no filter on that column; with all three at zero the whole
                // table is listed.
                SQLSelect.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
            }

            //Filtros Opcionales
            if (pParam.CtaContable > 0)
            {
                SQLSelect.Where(new TField("A", "Cuenta"), OperadoresFiltros.Igual, new TValue(pParam.CtaContable));
            }

            //Filtros Opcionales
            if (pParam.Centro_Costo > 0)
            {
                SQLSelect.Where(new TField("A", "Centro_Costo"), OperadoresFiltros.Igual, new TValue(pParam.Centro_Costo));
            }

            //Preguntando si fue todo exitoso
            if (SQLSelect.Open())
            {
                // An empty result returns false with the no-data text in MsgError but, unlike
                // ListKey, is not logged through Save_Msg.
                if (SQLSelect.RowCount > 0)
                {
                    _Eof = false;
                    Clear();
                    _Data.Tables.Add(SQLSelect.Data);
                    // The rows replace what ColsList held before.
                    Record_Load_List();
                    // Because Record_Col also assigns Cols, after a successful Listar Cols holds
                    // the last listed row.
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
                Metodos.Save_Msg(this, SQLSelect.MSG_Error, "Listar");
                MsgError = SQLSelect.MSG_Error;
                return false;
            }
        }
        catch (Exception Ex)
        {
            Metodos.Save_Msg(this, Ex.Message, "Listar");
            MsgError = Ex.Message;
            return false;
        }
    }
    #endregion
    #region "Métodos de los registros"
    /// <summary>
    /// Función para extraer los datos de la lista para cargarlos en la propiedad ColsList
    /// </summary>
    private void Record_Load_List()
    {
        // A new list is created rather than cleared, so a list a caller took from ColsList earlier
        // keeps its old entries.
        ColsList = new List<TRegPresupuestoHist>();
        //Recorriendo los registos
        foreach (DataRow Item in _Data.Tables[0].Rows)
        {
            // Record_Col returns a fresh record for each row, so the entries in ColsList are
            // separate objects.
            TRegPresupuestoHist Reg = Record_Col(Item);
            ColsList.Add(Reg);
        }
    }
    /// <summary>
    /// Configura el los datos del Datatable en los campos de la Clase TPresupuestoHist
    /// </summary>
    private void Record_Load()
    {
        Cols = new TRegPresupuestoHist();
        // Only row 0 is read; both callers check RowCount above zero first, because an empty table
        // would throw here.
        Cols = Record_Col(_Data.Tables[0].Rows[0]);
    }
    /// <summary>
    /// Carga los campos de una fila con los valores del datatable
    /// </summary>
    private TRegPresupuestoHist Record_Col(DataRow pItem)
    {
        // The result is built in the Cols property itself and that same object is returned, so
        // each call also leaves Cols pointing at the row just mapped.
        Cols = new TRegPresupuestoHist();
        // Field<T> throws when a column is missing, has another type, or holds NULL for int,
        // decimal or DateTime. A NULL Saldo_05, for example, makes the whole read fail in the
        // caller's catch rather than yield zero.
        Cols.Empresa = pItem.Field<int>("Empresa");
        Cols.InicioPeriodo = pItem.Field<DateTime>("InicioPeriodo");
        Cols.FinPeriodo = pItem.Field<DateTime>("FinPeriodo");
        Cols.Cuenta = pItem.Field<int>("Cuenta");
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
        Cols.Centro_Costo = pItem.Field<int>("Centro_Costo");

        //Retornando
        return Cols;
    }
    #endregion
    #region "Consecutivo"
    /// <summary>
    /// Nos proporciona el Siguiente Consecutivo que tiene la Tabla.
    /// El valor es retornado por el método.
    /// </summary>
    public int Next_Identity()
    {
        try
        {
            //Declarando Variables
            int Result = -1;

            //Extrayendo el siguiente consecutivo
            TStoreProcedure SQLProcedure = new (_Transaccion.Conexion);
            // The result set of the procedure is read back from SQLProcedure.Data once Execute
            // succeeds.
            SQLProcedure.ResultData = true;
            // PL_Consecutivo is called with no parameters, so nothing about this table or Cols is
            // passed to it.
            SQLProcedure.SpName = "PL_Consecutivo";
            if (SQLProcedure.Execute())
            {
                SQLProcedure.Data.TableName = "Consecutivo";
                // A DataSet refuses a second table with the same name, so an earlier Consecutivo
                // table is removed before the new one is added.
                if (_Data.Tables.Contains("Consecutivo")) _Data.Tables.Remove("Consecutivo");
                _Data.Tables.Add(SQLProcedure.Data);
                // The number is the first column of the first row; an empty result or a NULL there
                // throws, and the catch returns -1.
                Result = SQLProcedure.Data.Rows[0].Field<int>(0);
            }
            else
            {
                // This path sets MsgError without logging through Save_Msg. Callers must check for
                // -1 before using the number.
                MsgError = SQLProcedure.MSG_Error;
                Result = -1;
            }

            //Retornando
            return Result;
        }
        catch (Exception Ex)
        {
            // Any exception also yields -1, the same value as a failed Execute.
            Metodos.Save_Msg(this, Ex.Message, "Next_Identity");
            MsgError = Ex.Message;
            return -1;
        }
    }
    #endregion
    #endregion
}
