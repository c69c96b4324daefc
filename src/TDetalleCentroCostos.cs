/*
 * Keeps the Detalle_CentroCostos table in step with a TRegDetalleCentroCostos record through the
 * base class's transaction connection. Guardar inserts the record held in Cols, and Modificar or
 * Eliminar act on the row whose Centro and Cuenta match it. ListKey loads one row back into Cols,
 * and Listar loads a filtered set into ColsList. Every public method returns false or -1 on
 * failure and leaves the reason in MsgError rather than throwing. Query results go into the shared
 * _Data set, and the Record_ helpers read them from its first table.
 */
using WELVAVEX.AccesoTablas;
using WELVAVEX.Mensajes;
using System;
using System.Collections.Generic;
using System.Data;

namespace WELVAVEX.Contabilidad
{
    public class TDetalleCentroCostos : TManagerTable
    {
        
        /// <summary>
        /// Acts as both input and output: Guardar, Modificar, Eliminar and ListKey read their key
        /// from Centro and Cuenta here, while ListKey, Listar and the Record_ helpers replace the
        /// object with one built from fetched rows.
        /// </summary>
        public TRegDetalleCentroCostos Cols { get; set; }

        /// <summary>
        /// Rows loaded by Listar; each Listar replaces them.
        /// </summary>
        public List<TRegDetalleCentroCostos> ColsList { get; set; }


        /// <summary>
        /// Starts with an empty record and list and a blank MsgError, so a caller can read either
        /// collection before any query has run.
        /// </summary>
        public TDetalleCentroCostos(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegDetalleCentroCostos();
            ColsList = new List<TRegDetalleCentroCostos>();
            base.MsgError = "";
        }

        /// <summary>
        /// Writes only Fecha_Actualizacion; Centro and Cuenta come from Cols and serve just as the
        /// row key, so to change either one the row must be deleted and saved again.
        /// </summary>
        public bool Modificar()
        {
            try
            {
                var _Result = true;
                TUpdate _Sentencia = new TUpdate(this._Transaccion.Conexion);
                _Sentencia.Table = "Detalle_CentroCostos";
                _Sentencia.SetValue("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
                _Sentencia.Where(new TField("Centro"), OperadoresFiltros.Igual, new TValue(Cols.Centro));
                _Sentencia.Where(new TField("Cuenta"), OperadoresFiltros.Igual, new TValue(Cols.Cuenta));
                // A false Execute is logged with the method name and copied into MsgError; a
                // statement that matches no row is not treated as a failure here.
                if (!_Sentencia.Execute())
                {
                    Metodos.Save_Msg(this, _Sentencia.MSG_Error, "Modificar");
                    MsgError = _Sentencia.MSG_Error;
                    _Result = false;
                }
                return _Result;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Modificar");
                MsgError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Deletes the row keyed by Cols.Centro and Cols.Cuenta, so set both before calling.
        /// </summary>
        public bool Eliminar()
        {
            try
            {
                var _Result = true;
                TDelete _Sentencia = new TDelete(this._Transaccion.Conexion);
                _Sentencia.Table = "Detalle_CentroCostos";
                _Sentencia.Where(new TField("Centro"), OperadoresFiltros.Igual, new TValue(Cols.Centro));
                _Sentencia.Where(new TField("Cuenta"), OperadoresFiltros.Igual, new TValue(Cols.Cuenta));                
                if (!_Sentencia.Execute())
                {
                    Metodos.Save_Msg(this, _Sentencia.MSG_Error, "Eliminar");
                    MsgError = _Sentencia.MSG_Error;
                    _Result = false;
                }
                return _Result;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Eliminar");
                MsgError = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Looks up the single row for Cols.Centro and Cols.Cuenta and, when it exists, replaces
        /// Cols with the values read back from the database.
        /// </summary>
        public bool ListKey()
        {
            try
            {
                TQuery _Consulta = new TQuery(this._Transaccion.Conexion);
                _Consulta.Selected(new TField("A", "Centro"));
                _Consulta.Selected(new TField("A", "Cuenta"));                
                _Consulta.Selected(new TField("A", "Fecha_Actualizacion"));
                _Consulta.From(new TFrom("Detalle_CentroCostos", "A", true));
                _Consulta.Where(new TField("A", "Centro"), OperadoresFiltros.Igual, new TValue(Cols.Centro));
                _Consulta.Where(new TField("A", "Cuenta"), OperadoresFiltros.Igual, new TValue(Cols.Cuenta));


                // There are three outcomes: a found row returns true, an empty result returns
                // false with a not-found message, and a failed Open returns false with the query's
                // own error.
                if (_Consulta.Open())
                {
                    if (_Consulta.RowCount > 0)
                    {
                        this._Eof = false;
                        Clear();
                        // Record_Load reads _Data.Tables[0], so this only works if the query table
                        // is the first one left in _Data after Clear.
                        _Data.Tables.Add(_Consulta.Data);
                        Record_Load();
                        return true;
                    }
                    else
                    {
                        // The logged text and the MsgError text differ here; callers see only
                        // MsgError.
                        Metodos.Save_Msg(this, "No se encontró el registro", "ListKey");
                        MsgError = "No hay datos por mostrar";
                        return false;
                    }
                }
                else
                {
                    Metodos.Save_Msg(this, _Consulta.MSG_Error, "ListKey");
                    MsgError = _Consulta.MSG_Error;
                    return false;
                }
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "ListKey");
                MsgError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Inserts all three columns from Cols, so Fecha_Actualizacion must be set by the caller
        /// because nothing here fills it in.
        /// </summary>
        public bool Guardar()
        {
            try
            {
                var _Result = true;
                TInsert _Insert = new TInsert(this._Transaccion.Conexion);

                _Insert.Table = "Detalle_CentroCostos";
                _Insert.Into("Centro", new TValue(Cols.Centro));
                _Insert.Into("Cuenta", new TValue(Cols.Cuenta));
                _Insert.Into("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
                if (!_Insert.Execute())
                {
                    Metodos.Save_Msg(this, _Insert.MSG_Error, "Guardar");
                    MsgError = _Insert.MSG_Error;
                    _Result = false;
                }
                return _Result;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Guardar");
                MsgError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Filters only on the ParamFilter values that are above zero. For example, Centro_Costo 5
        /// with CtaContable 0 lists every account of centre 5, and if both are zero the whole table
        /// is listed.
        /// </summary>
        public bool Listar(ParamFilter pParam)
        {
            try
            {
                TQuery _Consulta = new TQuery(this._Transaccion.Conexion);
                _Consulta.Selected(new TField("A", "Centro"));
                _Consulta.Selected(new TField("A", "Cuenta"));
                _Consulta.Selected(new TField("A", "Fecha_Actualizacion"));
                _Consulta.From(new TFrom("Detalle_CentroCostos", "A", true));
                if (pParam.Centro_Costo > 0)
                {
                    _Consulta.Where(new TField("A", "Centro"), OperadoresFiltros.Igual, new TValue(pParam.Centro_Costo));
                }

                if (pParam.CtaContable > 0)
                {
                    _Consulta.Where(new TField("A", "Cuenta"), OperadoresFiltros.Igual, new TValue(pParam.CtaContable));
                }

                if (_Consulta.Open())
                {
                    
                    if (_Consulta.RowCount > 0)
                    {
                        this._Eof = false;
                        Clear();
                        _Data.Tables.Add(_Consulta.Data);
                        Record_Load_List();
                        return true;
                    }
                    else
                    {
                        // An empty result is reported in MsgError but, unlike ListKey, is not
                        // passed to Save_Msg.
                        MsgError = "No hay datos por mostrar";
                        return false;
                    }
                }
                else
                {
                   Metodos.Save_Msg(this, _Consulta.MSG_Error, "Listar");
                    MsgError = _Consulta.MSG_Error;
                    return false;
                }
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Listar");
                MsgError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Replaces ColsList with one record per row. Record_Col also replaces Cols, so Cols is
        /// left holding the last row.
        /// </summary>
        private void Record_Load_List()
        {
            this.ColsList = new List<TRegDetalleCentroCostos>();
            foreach (System.Data.DataRow _Item in _Data.Tables[0].Rows)
            {
                var _Registro = Record_Col(_Item);
                this.ColsList.Add(_Registro);
            }
        }

        /// <summary>
        /// Takes only the first row of the first table; Record_Col already assigns Cols, so the
        /// assignment here just stores the same object again.
        /// </summary>
        private void Record_Load()
        {
            this.Cols = new TRegDetalleCentroCostos();
            this.Cols = Record_Col(this._Data.Tables[0].Rows[0]);
        }

        /// <summary>
        /// Field&lt;int&gt; and Field&lt;DateTime&gt; throw on a null cell or a different stored
        /// type, so any such row aborts the caller into its catch block.
        /// </summary>
        private TRegDetalleCentroCostos Record_Col(System.Data.DataRow pItem)
        {
            this.Cols = new TRegDetalleCentroCostos();
            this.Cols.Centro = pItem.Field<int>("Centro");
            this.Cols.Cuenta = pItem.Field<int>("Cuenta");
            this.Cols.Fecha_Actualizacion = pItem.Field<DateTime>("Fecha_Actualizacion");
            return Cols;
        }

        /// <summary>
        /// Runs the PL_Consecutivo procedure and returns the first column of its first row, or -1
        /// on failure or exception.
        /// </summary>
        public Int32 Next_Identity()
        {
            try
            {
                Int32 _Result = -1;
                TStoreProcedure _sentencia = new TStoreProcedure(this._Transaccion.Conexion);
                _sentencia.ResultData = true;
                _sentencia.SpName = "PL_Consecutivo";
                if (_sentencia.Execute())
                {
                    _sentencia.Data.TableName = "Consecutivo";
                    // Removes any earlier Consecutivo table first, because DataTableCollection.Add
                    // rejects a second table with the same name.
                    if (this._Data.Tables.Contains("Consecutivo")) this._Data.Tables.Remove("Consecutivo");
                    this._Data.Tables.Add(_sentencia.Data);
                    _Result = _sentencia.Data.Rows[0].Field<Int32>(0);
                }
                else
                {
                    // This failure path sets MsgError without calling Save_Msg.
                    this.MsgError = _sentencia.MSG_Error;
                    _Result = -1;
                }
                return _Result;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Next_Identity");
                MsgError = ex.Message;
                return -1;
            }
        }        
    }
}
