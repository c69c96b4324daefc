/*
 * Gives insert, update, delete and lookup operations on the Detalle_CentroUtilidad table for a
 * TRegDetalleCentroUtilidad record. Each row is keyed by the three columns Centro, TipoRef and
 * Referencia, and it holds Porcentaje and Fecha_Actualizacion as data. Cols carries the key and
 * values into Guardar, Modificar and Eliminar. ListKey and Listar fill Cols or ColsList from the
 * shared _Data set through the Record_ helpers. Errors are logged with Save_Msg and put in
 * MsgError, and the method returns false instead of throwing.
 */
using WELVAVEX.AccesoTablas;
using WELVAVEX.Mensajes;
using System;
using System.Collections.Generic;
using System.Data;

namespace WELVAVEX.Contabilidad
{
    public class TDetalleCentroUtilidad : TManagerTable
    {
        
        /// <summary>
        /// Must hold all three key parts (Centro, TipoRef, Referencia) before Modificar, Eliminar
        /// or ListKey is called; any one left at its default would target a different row.
        /// </summary>
        public TRegDetalleCentroUtilidad Cols { get; set; }

        /// <summary>
        /// Rows loaded by Listar; each Listar replaces them.
        /// </summary>
        public List<TRegDetalleCentroUtilidad> ColsList { get; set; }


        /// <summary>
        /// Creates empty holders and clears MsgError, so a fresh instance reports no error until an
        /// operation fails.
        /// </summary>
        public TDetalleCentroUtilidad(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegDetalleCentroUtilidad();
            ColsList = new List<TRegDetalleCentroUtilidad>();
            base.MsgError = "";
        }

        /// <summary>
        /// Updates Porcentaje and Fecha_Actualizacion on the row matched by the three key columns
        /// taken from Cols; the key columns themselves are never rewritten.
        /// </summary>
        public bool Modificar()
        {
            try
            {
                var _Result = true;
                TUpdate _Sentencia = new TUpdate(this._Transaccion.Conexion);
                _Sentencia.Table = "Detalle_CentroUtilidad";
                _Sentencia.SetValue("Porcentaje", new TValue(Cols.Porcentaje));
                _Sentencia.SetValue("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
                _Sentencia.Where(new TField("Centro"), OperadoresFiltros.Igual, new TValue(Cols.Centro));
                _Sentencia.Where(new TField("TipoRef"), OperadoresFiltros.Igual, new TValue(Cols.TipoRef));
                _Sentencia.Where(new TField("Referencia"), OperadoresFiltros.Igual, new TValue(Cols.Referencia));
                // A false Execute is logged and copied into MsgError; success does not show
                // whether any row matched the key.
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
        /// Deletes only the row whose Centro, TipoRef and Referencia all equal the values in Cols.
        /// </summary>
        public bool Eliminar()
        {
            try
            {
                var _Result = true;
                TDelete _Sentencia = new TDelete(this._Transaccion.Conexion);
                _Sentencia.Table = "Detalle_CentroUtilidad";
                _Sentencia.Where(new TField("Centro"), OperadoresFiltros.Igual, new TValue(Cols.Centro));
                _Sentencia.Where(new TField("TipoRef"), OperadoresFiltros.Igual, new TValue(Cols.TipoRef));
                _Sentencia.Where(new TField("Referencia"), OperadoresFiltros.Igual, new TValue(Cols.Referencia));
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
        /// Fetches the row for the full three-part key; on a hit, Cols is rebuilt from the database
        /// values, which replaces any Porcentaje the caller had set.
        /// </summary>
        public bool ListKey()
        {
            try
            {
                TQuery _Consulta = new TQuery(this._Transaccion.Conexion);
                _Consulta.Selected(new TField("A", "Centro"));
                _Consulta.Selected(new TField("A", "TipoRef"));
                _Consulta.Selected(new TField("A", "Referencia"));
                _Consulta.Selected(new TField("A", "Porcentaje"));
                _Consulta.Selected(new TField("A", "Fecha_Actualizacion"));
                _Consulta.From(new TFrom("Detalle_CentroUtilidad", "A", true));
                _Consulta.Where(new TField("A", "Centro"), OperadoresFiltros.Igual, new TValue(Cols.Centro));
                _Consulta.Where(new TField("A", "TipoRef"), OperadoresFiltros.Igual, new TValue(Cols.TipoRef));
                _Consulta.Where(new TField("A", "Referencia"), OperadoresFiltros.Igual, new TValue(Cols.Referencia));


                // Returns true only when Open succeeds and at least one row comes back; the two
                // failure cases set different MsgError texts.
                if (_Consulta.Open())
                {
                    if (_Consulta.RowCount > 0)
                    {
                        this._Eof = false;
                        Clear();
                        // The result table must end up first in _Data, because Record_Load reads
                        // Tables[0].
                        _Data.Tables.Add(_Consulta.Data);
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
        /// Inserts every column from Cols, including the key, so duplicates are left for the
        /// database to reject through Execute.
        /// </summary>
        public bool Guardar()
        {
            try
            {
                var _Result = true;
                TInsert _Insert = new TInsert(this._Transaccion.Conexion);

                _Insert.Table = "Detalle_CentroUtilidad";
                _Insert.Into("Centro", new TValue(Cols.Centro));
                _Insert.Into("TipoRef", new TValue(Cols.TipoRef));
                _Insert.Into("Referencia", new TValue(Cols.Referencia));
                _Insert.Into("Porcentaje", new TValue(Cols.Porcentaje));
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
        /// Filters only by Centro and TipoRef, and only when each is above zero; Referencia is
        /// never a filter. For example, Centro_Costo 3 with intTipo 0 returns every row of centre
        /// 3.
        /// </summary>
        public bool Listar(ParamFilter pParam)
        {
            try
            {
                TQuery _Consulta = new TQuery(this._Transaccion.Conexion);
                _Consulta.Selected(new TField("A", "Centro"));
                _Consulta.Selected(new TField("A", "TipoRef"));
                _Consulta.Selected(new TField("A", "Referencia"));
                _Consulta.Selected(new TField("A", "Porcentaje"));
                _Consulta.Selected(new TField("A", "Fecha_Actualizacion"));
                _Consulta.From(new TFrom("Detalle_CentroUtilidad", "A", true));
                if (pParam.Centro_Costo > 0)
                {
                    _Consulta.Where(new TField("A", "Centro"), OperadoresFiltros.Igual, new TValue(pParam.Centro_Costo));
                }

                if (pParam.intTipo > 0)
                {
                    _Consulta.Where(new TField("A", "TipoRef"), OperadoresFiltros.Igual, new TValue(pParam.intTipo));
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
                        // An empty result returns false with MsgError set but no Save_Msg call.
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
        /// Each Record_Col call makes a new record, so the entries in ColsList are separate
        /// objects; Record_Col also overwrites Cols, which ends up as the last row's record.
        /// </summary>
        private void Record_Load_List()
        {
            this.ColsList = new List<TRegDetalleCentroUtilidad>();
            foreach (System.Data.DataRow _Item in _Data.Tables[0].Rows)
            {
                var _Registro = Record_Col(_Item);
                this.ColsList.Add(_Registro);
            }
        }

        /// <summary>
        /// Reads only the first row, even if the table holds more.
        /// </summary>
        private void Record_Load()
        {
            this.Cols = new TRegDetalleCentroUtilidad();
            this.Cols = Record_Col(this._Data.Tables[0].Rows[0]);
        }

        /// <summary>
        /// Porcentaje is read with Field&lt;int&gt;, so the column has to hold an int; a null in
        /// any of these cells makes Field throw.
        /// </summary>
        private TRegDetalleCentroUtilidad Record_Col(System.Data.DataRow pItem)
        {
            this.Cols = new TRegDetalleCentroUtilidad();
            this.Cols.Centro = pItem.Field<int>("Centro");
            this.Cols.TipoRef = pItem.Field<int>("TipoRef");
            this.Cols.Referencia = pItem.Field<int>("Referencia");
            this.Cols.Porcentaje = pItem.Field<int>("Porcentaje");
            this.Cols.Fecha_Actualizacion = pItem.Field<DateTime>("Fecha_Actualizacion");
            return Cols;
        }

        /// <summary>
        /// Returns the first value from the PL_Consecutivo procedure, or -1 when the call fails or
        /// throws; a caller must treat -1 as an error and not as an id.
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
                    // Drops the previous Consecutivo table so that Add does not fail on a
                    // duplicate table name.
                    if (this._Data.Tables.Contains("Consecutivo")) this._Data.Tables.Remove("Consecutivo");
                    this._Data.Tables.Add(_sentencia.Data);
                    _Result = _sentencia.Data.Rows[0].Field<Int32>(0);
                }
                else
                {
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
