/*
 * Marks entries in Encabezado_Asiento_Mayoriza by Id, either one at a time or in bulk.
 * GuardarMasivo builds a subquery over Encabezado_Asiento and sends its Id values into an INSERT …
 * SELECT, choosing them either from a caller-supplied list or from optional filters. Eliminar
 * clears the table, and Listar reads Id and Fecha back into ColsList through the shared _Data set.
 * As in the other table managers, a failure returns false and is recorded in MsgError.
 */
using WELVAVEX.AccesoTablas;
using WELVAVEX.Mensajes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace WELVAVEX.Contabilidad
{
    public class TEncabezadoAsientoMayoriza : TManagerTable
    {
        
        public TRegEncabezadoAsientoMayoriza Cols { get; set; }

        public List<TRegEncabezadoAsientoMayoriza> ColsList { get; set; }


        public TEncabezadoAsientoMayoriza(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegEncabezadoAsientoMayoriza();
            ColsList = new List<TRegEncabezadoAsientoMayoriza>();
            base.MsgError = "";
        }
        /// <summary>
        /// Inserts only the Id from Cols; no other column is written here.
        /// </summary>
        public bool Guardar()
        {
            try
            {
                var _Result = true;
                TInsert _Insert = new TInsert(this._Transaccion.Conexion);

                _Insert.Table = "Encabezado_Asiento_Mayoriza";
                _Insert.Into("Id", new TValue(Cols.Id));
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
        /// Copies into Encabezado_Asiento_Mayoriza every Encabezado_Asiento Id that appears in
        /// pListaAsientos; listed values with no matching header are skipped by the subquery rather
        /// than inserted.
        /// </summary>
        public bool GuardarMasivo(string pListaAsientos)
        {
            try
            {
                TQuery _SentenciaAux = new TQuery(this._Transaccion.Conexion);
                _SentenciaAux.Selected(new TField("A", "Id"));
                _SentenciaAux.From(new TFrom("Encabezado_Asiento", "A", true));
                _SentenciaAux.Where(new TField("A", "Id"), OperadoresFiltros.In, new TConjunto(pListaAsientos));

                var _Result = true;
                TInsert _Insert = new TInsert(this._Transaccion.Conexion);
                _Insert.Table = "Encabezado_Asiento_Mayoriza";
                // The inserted Id comes from column A.Id of the subquery aliased A, so the insert
                // and the query it reads from run as one statement.
                _Insert.Into("Id", new TField("A", "Id"));
                _Insert.From(new TFrom(_SentenciaAux, "A"));

                if (!_Insert.Execute())
                {
                    Metodos.Save_Msg(this, _Insert.MSG_Error, "GuardarMasivo");
                    MsgError = _Insert.MSG_Error;
                    _Result = false;
                }
                return _Result;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "GuardarMasivo");
                MsgError = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Picks the headers to insert with optional filters, each applied only when its value is
        /// set. With no filters set, every Encabezado_Asiento Id is copied.
        /// </summary>
        public bool GuardarMasivo(ParamFilter pParam)
        {
            try
            {
                TQuery _SentenciaAux = new TQuery(this._Transaccion.Conexion);
                _SentenciaAux.Selected(new TField("A", "Id"));
                _SentenciaAux.From(new TFrom("Encabezado_Asiento", "A", true));

                if (pParam.Empresa > 0)
                {
                    _SentenciaAux.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual , new TValue(pParam.Empresa));
                }

                if (pParam.Estado > 0)
                {
                    _SentenciaAux.Where(new TField("A", "Estado"), OperadoresFiltros.Igual, new TValue(pParam.Estado));
                }

                if (pParam.Fecha > new DateTime(1900, 1, 1))
                {
                    // Fecha is compared as an eight-digit yyyyMMdd string, and the filter only
                    // applies when Fecha is later than the minimum value it is checked against.
                    _SentenciaAux.Where(new TField("A", "Fecha"), OperadoresFiltros.Igual, new TValue(String.Format("{0:yyyyMMdd}", pParam.Fecha)));
                }

                if (pParam.intTipo > 0)
                {
                    _SentenciaAux.Where(new TField("A", "Tipo"), OperadoresFiltros.Igual, new TValue(pParam.intTipo));
                }

                // The Numero range needs both bounds above zero. For example, NumeroInt 10 and
                // NumeroHastaInt 20 keep Numero values from 10 to 20 inclusive, but if only one
                // bound is set there is no Numero filter at all.
                if (pParam.NumeroInt > 0 && pParam.NumeroHastaInt > 0)
                {
                    _SentenciaAux.Where(new TValue(pParam.NumeroInt), OperadoresFiltros.MenorIgual, new TField("A", "Numero"));
                    _SentenciaAux.Where(new TValue(pParam.NumeroHastaInt), OperadoresFiltros.MayorIgual, new TField("A", "Numero"));
                }


                var _Result = true;
                TInsert _Insert = new TInsert(this._Transaccion.Conexion);
                _Insert.Table = "Encabezado_Asiento_Mayoriza";
                _Insert.Into("Id", new TField("A", "Id"));
                _Insert.From(new TFrom(_SentenciaAux, "A"));

                if (!_Insert.Execute())
                {
                    Metodos.Save_Msg(this, _Insert.MSG_Error, "GuardarMasivo");
                    MsgError = _Insert.MSG_Error;
                    _Result = false;
                }
                return _Result;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "GuardarMasivo");
                MsgError = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Adds no Where condition, so the delete is not limited by Cols or by any parameter.
        /// </summary>
        public bool Eliminar()
        {
            try
            {
                var _Result = true;
                TDelete _Sentencia = new TDelete(this._Transaccion.Conexion);
                _Sentencia.Table = "Encabezado_Asiento_Mayoriza";                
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
        /// Filters by Id and by Fecha, each only when set, and fills ColsList with the matching
        /// rows.
        /// </summary>
        public bool Listar(ParamFilter pParam)
        {
            try
            {
                TQuery _QueryExec = new TQuery(this._Transaccion.Conexion);
                _QueryExec.Selected(new TField("A", "Id"));
                _QueryExec.Selected(new TField("A", "Fecha"));
                _QueryExec.From(new TFrom("Encabezado_Asiento_Mayoriza", "A", true));
                if (pParam.Id > 0)
                {
                    _QueryExec.Where(new TField("A", "Id"), OperadoresFiltros.Igual, new TValue(pParam.Id));
                }

                if (pParam.Fecha > new DateTime(1900, 1, 1))
                {                    
                    _QueryExec.Where(new TField("A", "Fecha"), OperadoresFiltros.Igual, new TValue(String.Format("{0:yyyyMMdd}", pParam.Fecha)));
                }

                if (_QueryExec.Open())
                {
                    if (_QueryExec.RowCount > 0)
                    {
                        this._Eof = false;
                        this.Clear();
                        this._Data.Tables.Add(_QueryExec.Data);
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
                    Metodos.Save_Msg(this, _QueryExec.MSG_Error, "Listar");
                    MsgError = _QueryExec.MSG_Error;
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
        /// Replaces ColsList with the rows. Cols is left holding
        /// the last row.
        /// </summary>
        private void Record_Load_List()
        {
                // Record_Col writes Cols for each row as it goes, so once ToList finishes, Cols
                // holds the record for the final row.
                ColsList = this._Data.Tables[0].AsEnumerable().Select(x => Record_Col(x)).ToList();            
        }
        
        private void Record_Load()
        {
            this.Cols = new TRegEncabezadoAsientoMayoriza();
            this.Cols = Record_Col(this._Data.Tables[0].Rows[0]);
        }

        /// <summary>
        /// Each column falls back to a default when it is missing from the result: 0 for Id and the
        /// year-1900 date for Fecha. The lookup by "id" still finds the Id column because DataTable
        /// column names are matched without regard to case when there is no exact match.
        /// </summary>
        private TRegEncabezadoAsientoMayoriza Record_Col(System.Data.DataRow pItem)
        {
            this.Cols = new TRegEncabezadoAsientoMayoriza();
            this.Cols.Id = pItem.Table.Columns.Contains("Id") ? pItem.Field<int>("id") : 0;
            this.Cols.Fecha = pItem.Table.Columns.Contains("Fecha") ? pItem.Field<DateTime>("Fecha") : new DateTime(1900,1,1);
            return Cols;
        }



    }
}
