/*
 * Reads and writes rows of the Parametros table, keyed by Empresa and TipoAsiento, through query,
 * insert, update and delete builders on the inherited transaction's connection. Callers set Cols
 * before Guardar, Modificar, Eliminar or ListKey. ListKey replaces Cols with the first matching
 * row, and Listar fills ColsList from every row that passes optional company and type filters.
 * Query results go in as the first table of the inherited _Data set, where the private loaders
 * read them back. On insert and update, Usuario_Fecha_Actualiza comes from TGetDate instead of
 * Cols. Failures return false or -1 and leave a message in MsgError.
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
    public class TParametros : WELVAVEX.AccesoTablas.TManagerTable
    {
        /// <summary>
        /// Supplies the key and values for the write methods and ListKey; ListKey, Listar and
        /// Record_Col overwrite it with records built from result rows.
        /// </summary>
        public TRegParametros Cols { get; set; }

        /// <summary>
        /// Filled by Listar; each Listar replaces the rows of the one before.
        /// </summary>
        public List<TRegParametros> ColsList { get; set; }

        public TParametros(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegParametros();
            ColsList = new List<TRegParametros>();
            MsgError = "";
        }

        /// <summary>
        /// Rewrites every non-key column on the rows whose Empresa and TipoAsiento equal those in
        /// Cols, taking Fecha_Actualizacion as given in Cols. When Execute fails or throws, the
        /// error is logged, copied to MsgError and false is returned.
        /// </summary>
        public bool Modificar()
        {
            try
            {
                bool _isOk = true;
                TUpdate _update = new TUpdate(_Transaccion.Conexion);
                _update.Table = "Parametros";
                _update.SetValue("EstadAsienInterface", new TValue(Cols.EstadAsienInterface));
                _update.SetValue("CaractReport", new TValue(Cols.CaractReport));
                _update.SetValue("RepAsientos", new TValue(Cols.RepAsientos));
                _update.SetValue("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
                _update.SetValue("Rep_BalanceSit", new TValue(Cols.Rep_BalanceSit));
                _update.SetValue("Rep_DiarioGral", new TValue(Cols.Rep_DiarioGral));
                _update.SetValue("Usuario_Modifica", new TValue(Cols.Usuario_Modifica));
                // TGetDate is used here in place of Cols.Usuario_Fecha_Actualiza, so any value the
                // caller put in that field is not written.
                _update.SetValue("Usuario_Fecha_Actualiza", new TGetDate());
                _update.SetValue("Rep_AsientoDiario", new TValue(Cols.Rep_AsientoDiario));
                _update.SetValue("Rep_EstadoResult", new TValue(Cols.Rep_EstadoResult));
                _update.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                _update.Where(new TField("TipoAsiento"), OperadoresFiltros.Igual, new TValue(Cols.TipoAsiento));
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
        /// Deletes the rows matching both Empresa and TipoAsiento from Cols. Both conditions are
        /// always added, unlike ListKey, which drops the TipoAsiento condition when it is zero or
        /// below.
        /// </summary>
        public bool Eliminar()
        {
            try
            {
                bool _isOk = true;
                TDelete _delete = new TDelete(_Transaccion.Conexion);
                _delete.Table = "Parametros";
                _delete.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                _delete.Where(new TField("TipoAsiento"), OperadoresFiltros.Igual, new TValue(Cols.TipoAsiento));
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
        /// Empresa is always filtered, but TipoAsiento only when it is above zero. With
        /// Cols.Empresa 1 and TipoAsiento 0, the query may return rows for several types of company
        /// 1. Record_Load keeps only the first of them, so which row lands in Cols then depends on
        /// the order the rows come back.
        /// </summary>
        public bool ListKey()
        {

            try
            {
                TQuery _Query = new TQuery(_Transaccion.Conexion);
                _Query.Selected(new TField("A", "Empresa"));
                _Query.Selected(new TField("A", "TipoAsiento"));
                _Query.Selected(new TField("A", "EstadAsienInterface"));
                _Query.Selected(new TField("A", "CaractReport"));
                _Query.Selected(new TField("A", "RepAsientos"));
                _Query.Selected(new TField("A", "Fecha_Actualizacion"));
                _Query.Selected(new TField("A", "Rep_BalanceSit"));
                _Query.Selected(new TField("A", "Rep_DiarioGral"));
                _Query.Selected(new TField("A", "Usuario_Modifica"));
                _Query.Selected(new TField("A", "Usuario_Fecha_Actualiza"));
                _Query.Selected(new TField("A", "Rep_AsientoDiario"));
                _Query.Selected(new TField("A", "Rep_EstadoResult"));
                _Query.From(new TFrom("Parametros", "A",true));
                _Query.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                if (Cols.TipoAsiento > 0)
                {
                    _Query.Where(new TField("A", "TipoAsiento"), OperadoresFiltros.Igual, new TValue(Cols.TipoAsiento));
                }
                if (_Query.Open())
                {
                    if (_Query.RowCount > 0)
                    {
                        // Record_Load reads row 0 of Tables[0], so the result table is added right
                        // after Clear.
                        _Eof = false;
                        this.Clear();
                        this._Data.Tables.Add(_Query.Data);
                        Record_Load();
                        return true;

                    }
                    else
                    {
                        // Finding no row is logged and given a fixed message; Cols keeps the key
                        // values the caller set.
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
        /// Inserts one row using every selected column, with Usuario_Fecha_Actualiza from TGetDate
        /// rather than Cols. When Execute fails or throws, the error is logged, copied to MsgError
        /// and false is returned.
        /// </summary>
        public bool Guardar()
        {
            try
            {
                bool _isOk = true;
                TInsert _insert = new TInsert(_Transaccion.Conexion);
                _insert.Table = "Parametros";
                _insert.Into("Empresa", new TValue(Cols.Empresa));
                _insert.Into("TipoAsiento", new TValue(Cols.TipoAsiento));
                _insert.Into("EstadAsienInterface", new TValue(Cols.EstadAsienInterface));
                _insert.Into("CaractReport", new TValue(Cols.CaractReport));
                _insert.Into("RepAsientos", new TValue(Cols.RepAsientos));
                _insert.Into("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
                _insert.Into("Rep_BalanceSit", new TValue(Cols.Rep_BalanceSit));
                _insert.Into("Rep_DiarioGral", new TValue(Cols.Rep_DiarioGral));
                _insert.Into("Usuario_Modifica", new TValue(Cols.Usuario_Modifica));
                _insert.Into("Usuario_Fecha_Actualiza", new TGetDate());
                _insert.Into("Rep_AsientoDiario", new TValue(Cols.Rep_AsientoDiario));
                _insert.Into("Rep_EstadoResult", new TValue(Cols.Rep_EstadoResult));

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
        /// Builds its filters from ParamFilter. An Empresa above zero filters the Empresa column,
        /// and a TipoDoc above zero filters the TipoAsiento column. Zero or negative values drop a
        /// condition, so both at zero lists every row. For example, Empresa 2 and TipoDoc 0 list
        /// every TipoAsiento of company 2.
        /// </summary>
        public bool Listar(ParamFilter pParam)
        {
            try
            {


                TQuery _Query = new TQuery(_Transaccion.Conexion);
                _Query.Selected(new TField("A", "Empresa"));
                _Query.Selected(new TField("A", "TipoAsiento"));
                _Query.Selected(new TField("A", "EstadAsienInterface"));
                _Query.Selected(new TField("A", "CaractReport"));
                _Query.Selected(new TField("A", "RepAsientos"));
                _Query.Selected(new TField("A", "Fecha_Actualizacion"));
                _Query.Selected(new TField("A", "Rep_BalanceSit"));
                _Query.Selected(new TField("A", "Rep_DiarioGral"));
                _Query.Selected(new TField("A", "Usuario_Modifica"));
                _Query.Selected(new TField("A", "Usuario_Fecha_Actualiza"));
                _Query.Selected(new TField("A", "Rep_AsientoDiario"));
                _Query.Selected(new TField("A", "Rep_EstadoResult"));
                _Query.From(new TFrom("Parametros", "A", true));
                if (pParam.Empresa > 0)
                {
                    _Query.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                }
                if (pParam.TipoDoc > 0)
                {
                    _Query.Where(new TField("A", "TipoAsiento"), OperadoresFiltros.Igual, new TValue(pParam.TipoDoc));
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
                        // An empty result only sets MsgError, without logging, and leaves ColsList
                        // and Cols from the previous call in place.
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
        /// Replaces ColsList with the rows of the current result table; Cols ends up holding the last
        /// row.
        /// </summary>
        private void Record_Load_List()
        {

            // Each pass gets a fresh record from Record_Col, so the list items are distinct
            // objects even though each one is also assigned to Cols along the way.
            ColsList = new List<TRegParametros>();
            foreach (DataRow _Item in this._Data.Tables[0].Rows)
            {
                TRegParametros _Cols = Record_Col(_Item);
                ColsList.Add(_Cols);
            }
        }

        private void Record_Load()
        {

            Cols = new TRegParametros();
            Cols = Record_Col(this._Data.Tables[0].Rows[0]);

        }

        /// <summary>
        /// Copies all twelve columns into a new record and also stores it in Cols. Field&lt;int&gt;
        /// and Field&lt;DateTime&gt; throw on a null Empresa, TipoAsiento, EstadAsienInterface or
        /// either date column; the calling ListKey or Listar catches that and returns false with
        /// the exception message.
        /// </summary>
        private TRegParametros Record_Col(DataRow pItem)
        {

            Cols = new TRegParametros();
            Cols.Empresa = pItem.Field<int>("Empresa");
            Cols.TipoAsiento = pItem.Field<int>("TipoAsiento");
            Cols.EstadAsienInterface = pItem.Field<int>("EstadAsienInterface");
            Cols.CaractReport = pItem.Field<string>("CaractReport");
            Cols.RepAsientos = pItem.Field<string>("RepAsientos");
            Cols.Fecha_Actualizacion = pItem.Field<DateTime>("Fecha_Actualizacion");
            Cols.Rep_BalanceSit = pItem.Field<string>("Rep_BalanceSit");
            Cols.Rep_DiarioGral = pItem.Field<string>("Rep_DiarioGral");
            Cols.Usuario_Modifica = pItem.Field<string>("Usuario_Modifica");
            Cols.Usuario_Fecha_Actualiza = pItem.Field<DateTime>("Usuario_Fecha_Actualiza");
            Cols.Rep_AsientoDiario = pItem.Field<string>("Rep_AsientoDiario");
            Cols.Rep_EstadoResult = pItem.Field<string>("Rep_EstadoResult");
            return Cols;
        }

        /// <summary>
        /// Runs PL_Consecutivo and returns the int in the first column of its first result row. It
        /// returns -1 when Execute fails, and also when the result has no rows or holds a null,
        /// since Rows[0] or Field&lt;int&gt; then throws into the catch.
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
                    // The added table is named Consecutivo and replaces the one of an earlier call.
                    if (this._Data.Tables.Contains("Consecutivo")) this._Data.Tables.Remove("Consecutivo");
                    this._Data.Tables.Add(_sp.Data);
                    _number = _sp.Data.Rows[0].Field<int>(0);
                }
                else
                {
                    // This path sets MsgError but skips Save_Msg, so only thrown errors reach the
                    // log.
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
