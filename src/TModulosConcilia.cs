/*
 * Reads and writes rows of the Modulos_Concilia table, keyed by the pair Modulo_Nombre and
 * Modulo_Constante, through query, insert, update and delete builders on the inherited
 * transaction's connection. Callers fill Cols before Guardar, Modificar, Eliminar or ListKey.
 * ListKey fills Cols from the first matching row, while Listar fills ColsList from every row that
 * passes optional filters. Query results go in as the first table of the inherited _Data set,
 * where the private loaders read them back. Failures come back as false or -1 with a message in
 * MsgError, and most are also logged with Save_Msg under the method's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using WELVAVEX.Contabilidad;
using WELVAVEX.AccesoTablas;
using WELVAVEX.Mensajes;

namespace WELVAVEX.Contabilidad
{
    public class TModulosConcilia : WELVAVEX.AccesoTablas.TManagerTable
    {
        /// <summary>
        /// Supplies the key for ListKey, Modificar and Eliminar and the values for Guardar; the
        /// private loaders overwrite it with records built from result rows.
        /// </summary>
        public TRegModulosConcilia Cols { get; set; }

        /// <summary>
        /// Filled by Listar; each Listar replaces the rows of the one before.
        /// </summary>
        public List<TRegModulosConcilia> ColsList { get; set; }

        /// <summary>
        /// Starts with an empty record, an empty list and an empty MsgError, so callers can read
        /// them before any query has run.
        /// </summary>
        public TModulosConcilia(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegModulosConcilia();
            ColsList = new List<TRegModulosConcilia>();
            MsgError = "";
        }

        /// <summary>
        /// Writes only Modulo_Despliegue, on rows whose Modulo_Nombre and Modulo_Constante equal
        /// those in Cols; the two key columns are never changed here. When Execute fails or throws,
        /// the error is logged, copied to MsgError and false is returned.
        /// </summary>
        public bool Modificar()
        {
            try
            {
                bool _isOk = true;
                TUpdate _update = new TUpdate(_Transaccion.Conexion);
                _update.Table = "Modulos_Concilia";
                _update.SetValue("Modulo_Despliegue", new TValue(Cols.Modulo_Despliegue));
                _update.Where(new TField("Modulo_Nombre"), OperadoresFiltros.Igual, new TValue(Cols.Modulo_Nombre));
                _update.Where(new TField("Modulo_Constante"), OperadoresFiltros.Igual, new TValue(Cols.Modulo_Constante));
                if (!_update.Execute())
                {
                    Metodos.Save_Msg(this, _update.MSG_Error, "Modificar");
                    base.MsgError = _update.MSG_Error;
                    _isOk = false;
                }
                return _isOk;
            }
            catch (Exception error)
            {
                Metodos.Save_Msg(this, error.Message, "Modificar");
                base.MsgError = error.Message;
                return false;
            }
        }

        /// <summary>
        /// Deletes the rows whose Modulo_Nombre and Modulo_Constante both equal the values in Cols;
        /// both conditions are always added.
        /// </summary>
        public bool Eliminar()
        {
            try
            {
                bool _isOk = true;
                TDelete _delete = new TDelete(_Transaccion.Conexion);
                _delete.Table = "Modulos_Concilia";
                _delete.Where(new TField("Modulo_Nombre"), OperadoresFiltros.Igual, new TValue(Cols.Modulo_Nombre));
                _delete.Where(new TField("Modulo_Constante"), OperadoresFiltros.Igual, new TValue(Cols.Modulo_Constante));
                if (!_delete.Execute())
                {
                    Metodos.Save_Msg(this, _delete.MSG_Error, "Eliminar");
                    base.MsgError = _delete.MSG_Error;
                    _isOk = false;
                }
                return _isOk;
            }
            catch (Exception error)
            {
                Metodos.Save_Msg(this, error.Message, "Eliminar");
                base.MsgError = error.Message;
                return false;
            }
        }

        /// <summary>
        /// Looks up the row that matches both key values in Cols and, when one is found, replaces
        /// Cols with that row's values.
        /// </summary>
        public bool ListKey()
        {

            try
            {
                TQuery _Query = new TQuery(_Transaccion.Conexion);
                _Query.Selected(new TField("A", "Modulo_Nombre"));
                _Query.Selected(new TField("A", "Modulo_Constante"));
                _Query.Selected(new TField("A", "Modulo_Despliegue"));
                _Query.From(new TFrom("Modulos_Concilia", "A",true));
                _Query.Where(new TField("A", "Modulo_Nombre"), OperadoresFiltros.Igual, new TValue(Cols.Modulo_Nombre));
                _Query.Where(new TField("A", "Modulo_Constante"), OperadoresFiltros.Igual, new TValue(Cols.Modulo_Constante));
                if (_Query.Open())
                {
                    if (_Query.RowCount > 0)
                    {
                        // Record_Load reads row 0 of Tables[0], so the query table is added right
                        // after Clear, and only the first returned row reaches Cols.
                        _Eof = false;
                        this.Clear();
                        this._Data.Tables.Add(_Query.Data);
                        Record_Load();
                        return true;

                    }
                    else
                    {
                        // Finding no row is not treated as an exception: it is logged, MsgError
                        // gets a fixed message, and Cols keeps the key values the caller set.
                        Metodos.Save_Msg(this, "No se encontró el registro", "ListKey");
                        this.MsgError = "No hay datos por mostrar";
                        return false;
                    }

                }
                else
                {
                    Metodos.Save_Msg(this, _Query.MSG_Error, "ListKey");
                    this.MsgError = _Query.MSG_Error;
                    return false;
                }

            }
            catch (Exception exc)
            {
                Metodos.Save_Msg(this, exc.Message, "ListKey");
                this.MsgError = exc.Message;
                return false;
            }
        }

        /// <summary>
        /// Inserts one row from the three fields of Cols. When Execute fails or throws, the error
        /// is logged, copied to MsgError and false is returned.
        /// </summary>
        public bool Guardar()
        {
            try
            {
                bool _isOk = true;
                TInsert _insert = new TInsert(_Transaccion.Conexion);
                _insert.Table = "Modulos_Concilia";
                _insert.Into("Modulo_Nombre", new TValue(Cols.Modulo_Nombre));
                _insert.Into("Modulo_Constante", new TValue(Cols.Modulo_Constante));
                _insert.Into("Modulo_Despliegue", new TValue(Cols.Modulo_Despliegue));

                if (!_insert.Execute())
                {
                    Metodos.Save_Msg(this, _insert.MSG_Error, "Guardar");
                    base.MsgError = _insert.MSG_Error;
                    _isOk = false;
                }
                return _isOk;
            }
            catch (Exception error)
            {
                Metodos.Save_Msg(this, error.Message, "Guardar");
                base.MsgError = error.Message;
                return false;
            }
        }

        /// <summary>
        /// Each filter is optional. A null or empty Nombre skips the name condition, and a
        /// NumeroInt of zero or below skips the constant condition, so a ParamFilter with neither
        /// lists the whole table. For example, Nombre "" and NumeroInt 3 select every row whose
        /// Modulo_Constante is 3.
        /// </summary>
        public bool Listar(ParamFilter pParam)
        {
            try
            {


                TQuery _Query = new TQuery(_Transaccion.Conexion);
                _Query.Selected(new TField("A", "Modulo_Nombre"));
                _Query.Selected(new TField("A", "Modulo_Constante"));
                _Query.Selected(new TField("A", "Modulo_Despliegue"));
                _Query.From(new TFrom("Modulos_Concilia", "A", true));
                if ((pParam.Nombre != null) && (pParam.Nombre != ""))
                {
                    _Query.Where(new TField("A", "Modulo_Nombre"), OperadoresFiltros.Igual, new TValue(pParam.Nombre));
                }
                if (pParam.NumeroInt > 0)
                {
                    _Query.Where(new TField("A", "Modulo_Constante"), OperadoresFiltros.Igual, new TValue(pParam.NumeroInt));
                }
                if (_Query.Open())
                {
                    if (_Query.RowCount > 0)
                    {
                        _Eof = false;
                        this.Clear();
                        this._Data.Tables.Add(_Query.Data);
                        Record_Load_List();
                        return true;
                    }
                    else
                    {
                        // An empty result sets MsgError without logging and leaves ColsList and
                        // Cols as they were, so callers should check the return value before
                        // reading ColsList.
                        this.MsgError = "No hay datos por mostrar";
                        return false;
                    }

                }
                else
                {
                    Metodos.Save_Msg(this, _Query.MSG_Error, "Listar");
                    this.MsgError = _Query.MSG_Error;
                    return false;
                }

            }
            catch (Exception error)
            {
                Metodos.Save_Msg(this, error.Message, "Listar");
                this.MsgError = error.Message;
                return false;
            }
        }

        /// <summary>
        /// Replaces ColsList with one record per row of the current result table.
        /// </summary>
        private void Record_Load_List()
        {

            // Record_Col also writes each row into Cols, so after this loop Cols holds the last
            // row's values. The list items are still separate records because Record_Col creates a
            // new one for each row.
            ColsList = new List<TRegModulosConcilia>();
            foreach (DataRow _Item in this._Data.Tables[0].Rows)
            {
                TRegModulosConcilia _Cols = Record_Col(_Item);
                ColsList.Add(_Cols);
            }
        }

        private void Record_Load()
        {

            Cols = new TRegModulosConcilia();
            Cols = Record_Col(this._Data.Tables[0].Rows[0]);

        }

        /// <summary>
        /// Builds a new record from the three columns and also stores it in Cols. Field&lt;int&gt;
        /// throws on a null Modulo_Constante, and the calling ListKey or Listar catches that and
        /// returns false.
        /// </summary>
        private TRegModulosConcilia Record_Col(DataRow pItem)
        {

            Cols = new TRegModulosConcilia();
            Cols.Modulo_Nombre = pItem.Field<string>("Modulo_Nombre");
            Cols.Modulo_Constante = pItem.Field<int>("Modulo_Constante");
            Cols.Modulo_Despliegue = pItem.Field<string>("Modulo_Despliegue");
            return Cols;
        }

        /// <summary>
        /// Runs PL_Consecutivo and returns the int in the first column of its first result row. It
        /// returns -1 when Execute fails, and also when the result has no rows or holds a null,
        /// because Rows[0] or Field&lt;int&gt; then throws into the catch.
        /// </summary>
        public int Next_Identity()
        {
            try
            {
                int _number = -1;

                TStoreProcedure _sp = new TStoreProcedure(_Transaccion.Conexion);
                _sp.ResultData = true;
                _sp.SpName = "PL_Consecutivo";
                if (_sp.Execute())
                {
                    _sp.Data.TableName = "Consecutivo";
                    // The result table replaces an earlier Consecutivo table, next to whatever
                    // else _Data holds.
                    if (this._Data.Tables.Contains("Consecutivo")) this._Data.Tables.Remove("Consecutivo");
                    this._Data.Tables.Add(_sp.Data);
                    _number = _sp.Data.Rows[0].Field<int>(0);
                }
                else
                {
                    // This failure path sets MsgError but skips Save_Msg, so only thrown errors
                    // are logged.
                    MsgError = _sp.MSG_Error;
                    _number = -1;

                }
                return _number;

            }
            catch (Exception error)
            {

                Metodos.Save_Msg(this, error.Message, "Next_Identity");
                base.MsgError = error.Message;
                return -1;
            }


        }

    }
}
