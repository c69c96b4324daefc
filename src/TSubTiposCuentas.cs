/*
 * Reads and writes rows of the SubTipos_Cuentas table through the base TManagerTable connection,
 * using the TQuery, TInsert, TUpdate and TDelete builders. Writes take their values from the
 * single record in Cols. ListKey and ListKeyEmpresa load one row back into Cols, and Listar loads
 * every matching row into ColsList. Fetched results pass through the shared _Data set. Each data
 * method catches its own exceptions, stores the text in MsgError, usually logs it with
 * Metodos.Save_Msg, and reports failure through its return value, false or -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using WELVAVEX.AccesoTablas;
using WELVAVEX.Mensajes;

namespace WELVAVEX.Contabilidad
{
    public class TSubTiposCuentas : TManagerTable
    {
        #region Propiedades
        /// <summary>
        /// The current record. Guardar, Modificar, Eliminar and the key lookups read it, and
        /// ListKey and ListKeyEmpresa fill it. Record_Col also replaces it for every row it maps,
        /// so Listar changes it too.
        /// </summary>
        public TRegSubTiposCuentas Cols { get; set; }
        /// <summary>
        /// Result of Listar. A successful Listar replaces it with a new list. It is left unchanged
        /// when no rows match or the query fails.
        /// </summary>
        public List<TRegSubTiposCuentas> ColsList { get; set; }

        #endregion Propiedades

        #region constructor

        public TSubTiposCuentas(Acceso_Generico pConexion)
        : base(pConexion)
        {
            // Starting with an empty record and list lets callers fill Cols before the first write
            // and read ColsList before any query has run.
            Cols = new TRegSubTiposCuentas();
            ColsList = new List<TRegSubTiposCuentas>();
            MsgError = "";
        }
        #endregion

        #region Métodos Fjos

        /// <summary>
        /// Editar un registro
        /// </summary>
        /// <returns></returns>
        public bool Modificar()
        {
            try
            {
                bool Result = true;
                // Matches the row on ID only. Empresa is one of the values written, not part of
                // the match, so this update can change the company a row belongs to.
                TUpdate sqlComm = new(_Transaccion.Conexion);
                sqlComm.Table = "SubTipos_Cuentas";
                sqlComm.SetValue("Tipo", new TValue(Cols.Tipo));
                sqlComm.SetValue("Empresa", new TValue(Cols.Empresa));
                sqlComm.SetValue("Nombre", new TValue(Cols.Nombre));
                sqlComm.SetValue("OrdenadoX", new TValue(Cols.OrdenadoX));
                sqlComm.SetValue("OrdenFiscal", new TValue(Cols.OrdenFiscal));
                // Both timestamp columns take TGetDate rather than values from Cols, so any dates
                // set in Cols are ignored on update.
                sqlComm.SetValue("Fecha_Actualizacion", new TGetDate());
                sqlComm.SetValue("Usuario_Modifica", new TValue(Cols.Usuario_Modifica));
                sqlComm.SetValue("Usuario_Fecha_Actualiza", new TGetDate());
                sqlComm.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                // A false Execute and a thrown exception end the same way: the message is logged,
                // copied to MsgError and the method returns false.
                if (!sqlComm.Execute())
                {
                    Metodos.Save_Msg(this, sqlComm.MSG_Error, "Modificar");
                    MsgError = sqlComm.MSG_Error;
                    Result = false;
                }
                return Result;
            }
            catch (Exception E)
            {
                Metodos.Save_Msg(this, E.Message, "Modificar");
                MsgError = E.Message;
                return false;
            }
        }
        /// <summary>
        /// Eliminar un registro
        /// </summary>
        /// <returns></returns>
        public bool Eliminar()
        {
            try
            {
                bool Result = true;
                // Deletes by ID alone, so Cols.ID must be set before the call. Cols.Empresa plays
                // no part in which row is removed.
                TDelete sqlComm = new(_Transaccion.Conexion);
                sqlComm.Table = "SubTipos_Cuentas";
                sqlComm.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                if (!sqlComm.Execute())
                {
                    Metodos.Save_Msg(this, sqlComm.MSG_Error, "Eliminar");
                    MsgError = sqlComm.MSG_Error;
                    Result = false;
                }
                return Result;
            }
            catch (Exception E)
            {
                Metodos.Save_Msg(this, E.Message, "Eliminar");
                MsgError = E.Message;
                return false;
            }
        }
        /// <summary>
        /// Busco un registro, usando toda la llave
        /// </summary>
        /// <returns></returns>
        public bool ListKey()
        {
            try
            {
                // Looks up by ID alone, unlike ListKeyEmpresa, which also requires Cols.Empresa to
                // match.
                TQuery sqlComm = new(_Transaccion.Conexion);
                sqlComm.Selected(new TField("A", "ID"));
                sqlComm.Selected(new TField("A", "Tipo"));
                sqlComm.Selected(new TField("A", "Empresa"));
                sqlComm.Selected(new TField("A", "Nombre"));
                sqlComm.Selected(new TField("A", "OrdenadoX"));
                sqlComm.Selected(new TField("A", "OrdenFiscal"));
                sqlComm.Selected(new TField("A", "Fecha_Actualizacion"));
                sqlComm.Selected(new TField("A", "Usuario_Modifica"));
                sqlComm.Selected(new TField("A", "Usuario_Fecha_Actualiza"));
                sqlComm.From(new TFrom("SubTipos_Cuentas", "A", true));
                sqlComm.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                // A failed Open, an empty result and an exception each return false. Only the
                // empty result puts a fixed message in MsgError instead of the builder's error
                // text.
                if (sqlComm.Open())
                {
                    if (sqlComm.RowCount > 0)
                    {
                        // Clear runs before the new table is added because Record_Load reads
                        // _Data.Tables[0]. Only the first returned row goes into Cols.
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(sqlComm.Data);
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
                    Metodos.Save_Msg(this, sqlComm.MSG_Error, "ListKey");
                    MsgError = sqlComm.MSG_Error;
                    return false;
                }
            }
            catch (Exception E)
            {
                Metodos.Save_Msg(this, E.Message, "ListKey");
                MsgError = E.Message;
                return false;
            }

        }
        /// <summary>
        /// Busco un registro, usando la llave principal
        /// </summary>
        /// <returns></returns>
        public bool ListKeyEmpresa()
        {
            try
            {
                // Both ID and Empresa come from Cols. If Cols.Empresa holds another company, no
                // row is returned even when the ID exists.
                TQuery sqlComm = new(_Transaccion.Conexion);
                sqlComm.Selected(new TField("A", "ID"));
                sqlComm.Selected(new TField("A", "Tipo"));
                sqlComm.Selected(new TField("A", "Empresa"));
                sqlComm.Selected(new TField("A", "Nombre"));
                sqlComm.Selected(new TField("A", "OrdenadoX"));
                sqlComm.Selected(new TField("A", "OrdenFiscal"));
                sqlComm.Selected(new TField("A", "Fecha_Actualizacion"));
                sqlComm.Selected(new TField("A", "Usuario_Modifica"));
                sqlComm.Selected(new TField("A", "Usuario_Fecha_Actualiza"));
                sqlComm.From(new TFrom("SubTipos_Cuentas", "A", true));
                sqlComm.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                sqlComm.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                if (sqlComm.Open())
                {
                    if (sqlComm.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(sqlComm.Data);
                        Record_Load();
                        return true;
                    }
                    else
                    {
                        // Logged under the name ListKey, so log entries from both lookups share
                        // that label.
                        Metodos.Save_Msg(this, "No se encontró el registro", "ListKey");
                        MsgError = "No hay datos por mostrar";
                        return false;
                    }
                }
                else
                {
                    Metodos.Save_Msg(this, sqlComm.MSG_Error, "ListKey");
                    MsgError = sqlComm.MSG_Error;
                    return false;
                }
            }
            catch (Exception E)
            {
                Metodos.Save_Msg(this, E.Message, "ListKey");
                MsgError = E.Message;
                return false;
            }

        }
        /// <summary>
        /// Guarda un registro
        /// </summary>
        public bool Guardar()
        {
            try
            {
                bool Result = true;
                // Inserts a new row from Cols without an ID column. Cols.ID is not written and is
                // not updated after the insert.
                TInsert sqlComm = new(_Transaccion.Conexion);
                sqlComm.Table = "SubTipos_Cuentas";
                sqlComm.Into("Tipo", new TValue(Cols.Tipo));
                sqlComm.Into("Empresa", new TValue(Cols.Empresa));
                sqlComm.Into("Nombre", new TValue(Cols.Nombre));
                sqlComm.Into("OrdenadoX", new TValue(Cols.OrdenadoX));
                sqlComm.Into("OrdenFiscal", new TValue(Cols.OrdenFiscal));
                sqlComm.Into("Fecha_Actualizacion", new TGetDate());
                sqlComm.Into("Usuario_Modifica", new TValue(Cols.Usuario_Modifica));
                sqlComm.Into("Usuario_Fecha_Actualiza", new TGetDate());
                if (!sqlComm.Execute())
                {
                    Metodos.Save_Msg(this, sqlComm.MSG_Error, "Guardar");
                    MsgError = sqlComm.MSG_Error;
                    Result = false;
                }
                return Result;
            }
            catch (Exception E)
            {
                Metodos.Save_Msg(this, E.Message, "Guardar");
                MsgError = E.Message;
                return false;
            }

        }


        /// <summary>
        /// Listado con filtro opcional
        /// </summary>
        /// <returns></returns>
        public bool Listar(ParamFilter pParam)
        {
            try
            {
                TQuery sqlComm = new(_Transaccion.Conexion);
                sqlComm.Selected(new TField("A", "ID"));
                sqlComm.Selected(new TField("A", "Tipo"));
                sqlComm.Selected(new TField("A", "Empresa"));
                sqlComm.Selected(new TField("A", "Nombre"));
                sqlComm.Selected(new TField("A", "OrdenadoX"));
                sqlComm.Selected(new TField("A", "OrdenFiscal"));
                sqlComm.Selected(new TField("A", "Fecha_Actualizacion"));
                sqlComm.Selected(new TField("A", "Usuario_Modifica"));
                sqlComm.Selected(new TField("A", "Usuario_Fecha_Actualiza"));
                sqlComm.From(new TFrom("SubTipos_Cuentas", "A", true));
                // Each filter is added only for a positive number or a non-empty name, so a
                // ParamFilter left at zeros and null lists the whole table. For example, Id 0,
                // intTipo 3 and Empresa 2 add conditions on Tipo and Empresa only. A null pParam
                // throws here, and the catch returns false.
                if (pParam.Id > 0)
                {
                    sqlComm.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(pParam.Id));
                }
                if (pParam.intTipo > 0)
                {
                    sqlComm.Where(new TField("A", "Tipo"), OperadoresFiltros.Igual, new TValue(pParam.intTipo));
                }
                if (pParam.Empresa > 0)
                {
                    sqlComm.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                }
                // The non-short-circuit & evaluates both comparisons, which does not throw because
                // comparing a null string with != is allowed. Nombre must match exactly.
                if (pParam.Nombre != null & pParam.Nombre != "")
                {
                    sqlComm.Where(new TField("A", "Nombre"), OperadoresFiltros.Igual, new TValue(pParam.Nombre));
                }
                if (sqlComm.Open())
                {
                    if (sqlComm.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(sqlComm.Data);
                        // The rows replace what ColsList held before.
                        Record_Load_List();
                        return true;
                    }
                    else
                    {
                        // An empty result is not logged and leaves ColsList and Cols as they were.
                        MsgError = "No hay datos por mostrar";
                        return false;
                    }
                }
                else
                {
                    Metodos.Save_Msg(this, sqlComm.MSG_Error, "Listar");
                    MsgError = sqlComm.MSG_Error;
                    return false;
                }

            }
            catch (Exception E)
            {
                Metodos.Save_Msg(this, E.Message, "Listar");
                MsgError = E.Message;
                return false;
            }

        }
        /// <summary>
        /// Pasamos la lista a ColsList
        /// </summary>
        private void Record_Load_List()
        {
            // Builds a fresh list from every row of _Data.Tables[0]. Because Record_Col reassigns
            // Cols for each row, afterward Cols is the same object as the last element of
            // ColsList.
            ColsList = new List<TRegSubTiposCuentas>();
            foreach (DataRow Item in _Data.Tables[0].Rows)
            {
                TRegSubTiposCuentas Reg = Record_Col(Item);

                ColsList.Add(Reg);
            }
        }
        /// <summary>
        /// Coloca en Cols extrayendo de la posición [0], el valor del campo
        /// </summary>
        private void Record_Load()
        {
            // The new record is replaced at once by the one Record_Col returns, which Record_Col
            // has already stored in Cols. The caller must make sure Tables[0] has at least one
            // row.
            Cols = new TRegSubTiposCuentas();
            Cols = Record_Col(_Data.Tables[0].Rows[0]);
        }
        private TRegSubTiposCuentas Record_Col(System.Data.DataRow pItem)
        {
            // Field<T> throws when the column holds DBNull for a non-nullable type such as int or
            // DateTime, or when the column type differs. A null Tipo or date in the database
            // therefore surfaces as an exception that the calling method catches.
            Cols = new TRegSubTiposCuentas();
            Cols.ID = pItem.Field<int>("ID");
            Cols.Tipo = pItem.Field<int>("Tipo");
            Cols.Empresa = pItem.Field<int>("Empresa");
            Cols.Nombre = pItem.Field<string>("Nombre");
            Cols.OrdenadoX = pItem.Field<int>("OrdenadoX");
            Cols.OrdenFiscal = pItem.Field<int>("OrdenFiscal");
            Cols.Fecha_Actualizacion = pItem.Field<DateTime>("Fecha_Actualizacion");
            Cols.Usuario_Modifica = pItem.Field<string>("Usuario_Modifica");
            Cols.Usuario_Fecha_Actualiza = pItem.Field<DateTime>("Usuario_Fecha_Actualiza");
            return Cols;
        }
        /// <summary>
        /// Optiene un numero consecutivo
        /// </summary>
        /// <returns></returns>
        public int Next_Identity()
        {
            try
            {
                // Runs the stored procedure with no parameters. It returns the integer in the
                // first column of the first row, or -1 when the call fails.
                int Result = -1;
                TStoreProcedure sqlComm = new(_Transaccion.Conexion);
                sqlComm.ResultData = true;
                sqlComm.SpName = "PL_Consecutivo";
                if (sqlComm.Execute())
                {

                    // The result is kept in _Data under the name Consecutivo. An earlier table of
                    // that name is removed first because a DataSet rejects two tables with the
                    // same name.
                    sqlComm.Data.TableName = "Consecutivo";
                    if (_Data.Tables.Contains("Consecutivo")) _Data.Tables.Remove("Consecutivo");
                    _Data.Tables.Add(sqlComm.Data);
                    // If the procedure returns no rows, Rows[0] throws and the catch returns -1.
                    Result = sqlComm.Data.Rows[0].Field<int>(0);
                }
                else
                {
                    // This branch sets MsgError without logging, unlike the catch below.
                    MsgError = sqlComm.MSG_Error;
                    Result = -1;
                }


                return Result;
            }
            catch (Exception E)
            {
                Metodos.Save_Msg(this, E.Message, "Next_Identity");
                MsgError = E.Message;
                return -1;
            }

        }
        #endregion
    }
}
