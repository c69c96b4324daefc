/*
 * Reads exchange rates from the Tipo_Cambios table into ColsList, filtered by company, currency
 * and date. It also computes the next ID from the largest existing one for the company in Cols.
 * When the filtered query finds no row, Listar retries without the date condition and keeps only
 * the newest row for the same company and currency, so a caller still gets the latest known rate.
 * Listar reports failures as false with MsgError set. Next_Identity returns -1 on a failed query.
 */
using System;
using System.Collections.Generic;
using WELVAVEX.AccesoTablas;
using WELVAVEX.Mensajes;
using System.Data;

namespace WELVAVEX.Contabilidad
{
    public class TTipoCambio : TManagerTable
    {
        #region Propiedades
        /// <summary>
        /// Record_Col replaces this record for every mapped row and does not copy Empresa.
        /// Next_Identity filters by Cols.Empresa, so the caller sets that value directly.
        /// </summary>
        public TRegTipoCambio Cols { get; set; }
        /// <summary>
        /// Filled by Listar from either the filtered query or the one-row fallback.
        /// </summary>
        public List<TRegTipoCambio> ColsList { get; set; }

        #endregion Propiedades

        #region constructor

        public TTipoCambio(Acceso_Generico pConexion)
        : base(pConexion)
        {
            Cols = new TRegTipoCambio();
            ColsList = new List<TRegTipoCambio>();
            MsgError = "";
        }
        #endregion

        #region Métodos Fjos

        /// <summary>
        /// Listado con filtro opcional
        /// </summary>
        /// <returns></returns>
        public bool Listar(ParamFilter pParam)
        {
            try
            {
                TQuery sqlComm = new(_Transaccion.Conexion);
                sqlComm.Selected(new TField("A", "Empresa"));
                sqlComm.Selected(new TField("A", "Moneda"));
                sqlComm.Selected(new TField("A", "Fecha"));
                sqlComm.Selected(new TField("A", "Tipo_Cambio"));
                sqlComm.Selected(new TField("A", "compra"));
                sqlComm.Selected(new TField("A", "Venta"));
                sqlComm.Selected(new TField("A", "Fecha_Actualizacion"));
                sqlComm.From(new TFrom("Tipo_Cambios", "A", true));

                // Empresa and Moneda filters apply only when positive. With both at zero, the
                // query spans every company and currency.
                if (pParam.Empresa > 0)
                {
                    sqlComm.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                }
                if (pParam.Moneda > 0)
                {
                    sqlComm.Where(new TField("A", "Moneda"), OperadoresFiltros.Igual, new TValue(pParam.Moneda));
                }
                //Si el parámetro viene vacío no entra
                if (pParam.Fecha > new DateTime(1900, 1, 1))
                {
                    // The stored Fecha is converted with TConvertToString and the given style
                    // argument before it is compared with pParam.Fecha. The match is therefore
                    // made on the converted form, not on the raw column value.
                    sqlComm.Where(
                         /*Añadimos el campo a filtrar y la función de conversión*/
                         new TConvertToString(new TField("A", "Fecha"), "112", ""),
                         /*tipo de comparación*/
                         OperadoresFiltros.Igual,
                         /*param*/
                         new TValue(pParam.Fecha));
                }
                if (sqlComm.Open())
                {
                    if (sqlComm.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(sqlComm.Data);
                        Record_Load_List();
                        return true;
                    }
                    else
                    {
                        //Sino existe el tipo de Cambio busco el último registrado
                        sqlComm.Clear();
                        // Top 1 with Fecha descending yields the single most recent rate. There is
                        // no date condition here, so that row may be dated before or after the
                        // requested Fecha.
                        sqlComm.Top = 1;
                        sqlComm.Selected(new TField("A", "Empresa"));
                        sqlComm.Selected(new TField("A", "Moneda"));
                        sqlComm.Selected(new TField("A", "Fecha"));
                        sqlComm.Selected(new TField("A", "Tipo_Cambio"));
                        sqlComm.Selected(new TField("A", "compra"));
                        sqlComm.Selected(new TField("A", "Venta"));
                        sqlComm.Selected(new TField("A", "Fecha_Actualizacion"));
                        sqlComm.From(new TFrom("Tipo_Cambios", "A", true));
                        sqlComm.OrdenBy("A", "Fecha", TipoOrden.Desc);
                        // The Empresa and Moneda filters are rebuilt because Clear removed them;
                        // without them the fallback could return another company's or
                        // currency's rate.
                        if (pParam.Empresa > 0)
                        {
                            sqlComm.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                        }
                        if (pParam.Moneda > 0)
                        {
                            sqlComm.Where(new TField("A", "Moneda"), OperadoresFiltros.Igual, new TValue(pParam.Moneda));
                        }
                        // Failures in the fallback only set MsgError and are not logged.
                        if (sqlComm.Open())
                        {
                            if (sqlComm.RowCount > 0)
                            {
                                _Eof = false;
                                Clear();
                                _Data.Tables.Add(sqlComm.Data);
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
                            MsgError = sqlComm.MSG_Error;
                            return false;
                        }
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
            // Each row becomes a new record, and Record_Col also leaves Cols pointing at the last
            // one.
            ColsList = new List<TRegTipoCambio>();
            foreach (DataRow Item in _Data.Tables[0].Rows)
            {
                TRegTipoCambio Reg = Record_Col(Item);

                ColsList.Add(Reg);
            }
        }
        /// <summary>
        /// Coloca en Cols extrayendo de la posición [0], el valor del campo
        /// </summary>
        private void Record_Load()
        {
            // Reads only row 0, so Tables[0] must hold at least one row.
            Cols = new TRegTipoCambio();
            Cols = Record_Col(_Data.Tables[0].Rows[0]);
        }
        private TRegTipoCambio Record_Col(System.Data.DataRow pItem)
        {
            // Empresa is selected by the query but not copied into the record.
            Cols = new TRegTipoCambio();
            // DataRow finds a column case-insensitively when there is no exact match, so "Compra"
            // reaches the column selected as "compra". Tipo_Cambio, Compra and Venta must be
            // stored as double, or Field<double> throws.
            Cols.Moneda = pItem.Field<int>("Moneda");
            Cols.TipoCambio = pItem.Field<double>("Tipo_Cambio");
            Cols.Venta = pItem.Field<double>("Venta");
            Cols.Compra = pItem.Field<double>("Compra");
            Cols.Fecha_Actualizacion = pItem.Field<DateTime>("Fecha_Actualizacion");
            Cols.Fecha = pItem.Field<DateTime>("Fecha");

            return Cols;
        }

        /// <summary>
        /// Devuelve el próximo consecutivo
        /// </summary>
        /// <returns></returns>
        public long Next_Identity()
        {
            // Returns one more than the largest ID for Cols.Empresa, 1 when the company has no
            // rows, or -1 when the query fails. For example, a maximum of 41 gives 42.
            var Result = -1L;
            TQuery sqlComm = new(_Transaccion.Conexion);
            sqlComm.Selected(new TMax(new TField("A", "ID"), "Maximo"));
            sqlComm.From(new TFrom("Tipo_Cambios", "A", true));
            sqlComm.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(this.Cols.Empresa));

            if (sqlComm.Open())
            {
                // MAX over no matching rows yields one row holding null, and that case starts
                // numbering at 1.
                if (sqlComm.Data.Rows[0].IsNull("Maximo"))
                {
                    Result = 1;
                }
                else
                {
                    // Field<long> requires Maximo to be a 64-bit integer. This method has no
                    // try/catch, so exceptions here or in Open reach the caller, unlike in Listar.
                    Result = sqlComm.Data.Rows[0].Field<long>("Maximo") + 1;
                }
            }
            else
            {
                // Logged under the name List, not Next_Identity.
                Metodos.Save_Msg(this, sqlComm.MSG_Error, "List");
                MsgError = sqlComm.MSG_Error;
            }

            return Result;
        }

        #endregion
    }
}
