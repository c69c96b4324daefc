/*
 * Reads and writes rows of the Tipo_Asientos table. The single record in Cols feeds the writes and
 * receives the result of ListKey. Listar fills ColsList sorted by Nombre, and results pass through
 * the shared _Data set. Every update, delete and key lookup matches on both ID and Empresa, and
 * Guardar inserts the ID explicitly. Failures are copied to MsgError, mostly logged with
 * Metodos.Save_Msg, and returned as false or -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using WELVAVEX.AccesoTablas;
using WELVAVEX.Mensajes;

namespace WELVAVEX.Contabilidad
{
    public class TTipoAsientos : TManagerTable
    {
        #region Propiedades
        /// <summary>
        /// The current record. It is the input for Guardar, Modificar, Eliminar and ListKey and the
        /// output of ListKey. Record_Col replaces it for each row it maps.
        /// </summary>
        public TRegTipoAsientos Cols { get; set; }
        /// <summary>
        /// Replaced by a new list on each successful Listar and left untouched otherwise.
        /// </summary>
        public List<TRegTipoAsientos> ColsList { get; set; }

        #endregion Propiedades

        #region constructor

        public TTipoAsientos(Acceso_Generico pConexion)
        : base(pConexion)
        {
            Cols = new TRegTipoAsientos();
            ColsList = new List<TRegTipoAsientos>();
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
                // The row is matched on ID and Empresa together, and Empresa is written back with
                // the same value, so this update never moves a row between companies.
                TUpdate sqlComm = new(_Transaccion.Conexion);
                sqlComm.Table = "Tipo_Asientos";
                sqlComm.SetValue("Empresa", new TValue(Cols.Empresa));
                sqlComm.SetValue("Nombre", new TValue(Cols.Nombre));
                sqlComm.SetValue("Mensual", new TValue(Cols.Mensual));
                sqlComm.SetValue("Auxiliar", new TValue(Cols.Auxiliar));
                // Fecha_Actualizacion is taken from Cols rather than TGetDate, so the caller must
                // set it. Only Usuario_Fecha_Actualiza gets TGetDate.
                sqlComm.SetValue("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
                sqlComm.SetValue("Usuario_Modifica", new TValue(Cols.Usuario_Modifica));
                sqlComm.SetValue("Usuario_Fecha_Actualiza", new TGetDate());
                sqlComm.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                sqlComm.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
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
                // Both ID and Empresa must match, so a correct ID paired with a different
                // Cols.Empresa removes no row.
                TDelete sqlComm = new(_Transaccion.Conexion);
                sqlComm.Table = "Tipo_Asientos";
                sqlComm.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                sqlComm.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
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
                // The key is ID plus Empresa, both read from Cols. On a match, only the first row
                // is loaded into Cols.
                TQuery sqlComm = new(_Transaccion.Conexion);
                sqlComm.Selected(new TField("A", "ID"));
                sqlComm.Selected(new TField("A", "Empresa"));
                sqlComm.Selected(new TField("A", "Nombre"));
                sqlComm.Selected(new TField("A", "Mensual"));
                sqlComm.Selected(new TField("A", "Auxiliar"));
                sqlComm.Selected(new TField("A", "Fecha_Actualizacion"));
                sqlComm.Selected(new TField("A", "Usuario_Modifica"));
                sqlComm.Selected(new TField("A", "Usuario_Fecha_Actualiza"));
                sqlComm.From(new TFrom("Tipo_Asientos", "A", true));
                sqlComm.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                sqlComm.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                if (sqlComm.Open())
                {
                    if (sqlComm.RowCount > 0)
                    {
                        // Clear runs before adding the result because Record_Load reads
                        // _Data.Tables[0].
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
        /// Guarda un registro
        /// </summary>
        public bool Guardar()
        {
            try
            {
                bool Result = true;
                // Unlike TSubTiposCuentas.Guardar, ID is written from Cols.ID, so it must be
                // assigned before the call. Fecha_Actualizacion also comes from Cols, while
                // Usuario_Fecha_Actualiza uses TGetDate.
                TInsert sqlComm = new(_Transaccion.Conexion);
                sqlComm.Table = "Tipo_Asientos";
                sqlComm.Into("ID", new TValue(Cols.ID));
                sqlComm.Into("Empresa", new TValue(Cols.Empresa));
                sqlComm.Into("Nombre", new TValue(Cols.Nombre));
                sqlComm.Into("Mensual", new TValue(Cols.Mensual));
                sqlComm.Into("Auxiliar", new TValue(Cols.Auxiliar));
                sqlComm.Into("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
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
                sqlComm.Selected(new TField("A", "Empresa"));
                sqlComm.Selected(new TField("A", "Nombre"));
                sqlComm.Selected(new TField("A", "Mensual"));
                sqlComm.Selected(new TField("A", "Auxiliar"));
                sqlComm.Selected(new TField("A", "Fecha_Actualizacion"));
                sqlComm.Selected(new TField("A", "Usuario_Modifica"));
                sqlComm.Selected(new TField("A", "Usuario_Fecha_Actualiza"));
                sqlComm.From(new TFrom("Tipo_Asientos", "A", true));
                // Id and Empresa filters apply only when positive. Rows come back ordered by
                // Nombre ascending, and ColsList keeps that order.
                if (pParam.Id > 0)
                {
                    sqlComm.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(pParam.Id));
                }
                if (pParam.Empresa > 0)
                {
                    sqlComm.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                }
                sqlComm.OrdenBy("A", "Nombre", TipoOrden.Asc);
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
                        // An empty result is not logged and leaves ColsList unchanged.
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
            // Because Record_Col reassigns Cols for each row, after the loop Cols is the same
            // object as the last list element.
            ColsList = new List<TRegTipoAsientos>();
            foreach (DataRow Item in _Data.Tables[0].Rows)
            {
                TRegTipoAsientos Reg = Record_Col(Item);

                ColsList.Add(Reg);
            }
        }
        /// <summary>
        /// Coloca en Cols extrayendo de la posición [0], el valor del campo
        /// </summary>
        private void Record_Load()
        {
            // Reads only the first row of Tables[0], so the caller must have checked that a row
            // exists.
            Cols = new TRegTipoAsientos();
            Cols = Record_Col(_Data.Tables[0].Rows[0]);
        }
        private TRegTipoAsientos Record_Col(System.Data.DataRow pItem)
        {
            // Mensual and Auxiliar are read as bool, so their columns must map to System.Boolean.
            // A DBNull in any non-string column makes Field<T> throw.
            Cols = new TRegTipoAsientos();
            Cols.ID = pItem.Field<int>("ID");
            Cols.Empresa = pItem.Field<int>("Empresa");
            Cols.Nombre = pItem.Field<string>("Nombre");
            Cols.Mensual = pItem.Field<bool>("Mensual");
            Cols.Auxiliar = pItem.Field<bool>("Auxiliar");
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
                // Calls the same stored procedure as TSubTiposCuentas.Next_Identity, but with one
                // fixed value passed as TTipoParamSP.tpNinguno. The result is the integer at row
                // 0, column 0, or -1 on failure.
                int Result = -1;
                TStoreProcedure sqlComm = new(_Transaccion.Conexion);
                sqlComm.ResultData = true;
                sqlComm.SpName = "PL_Consecutivo";
                sqlComm.Param(new TValue(11111), TTipoParamSP.tpNinguno);
                if (sqlComm.Execute())
                {

                    // The previous Consecutivo table is removed first because a DataSet refuses a
                    // second table with the same name.
                    sqlComm.Data.TableName = "Consecutivo";
                    if (_Data.Tables.Contains("Consecutivo")) _Data.Tables.Remove("Consecutivo");
                    _Data.Tables.Add(sqlComm.Data);
                    Result = sqlComm.Data.Rows[0].Field<int>(0);
                }
                else
                {
                    // This branch sets MsgError without logging, unlike the catch.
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
