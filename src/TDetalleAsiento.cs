/*
 * Reads, inserts, copies and deletes rows of Detalle_Asiento, the lines of one accounting entry
 * (asiento). The two listing methods run a TQuery, put its result table into _Data and map each
 * row through Record_Col into ColsList. The write methods take their keys and values from the
 * shared Cols property and report failure by returning false and setting MsgError. Record_Col
 * replaces Cols on every row it maps, so after a listing Cols holds the last row read, not what
 * the caller had set, and must be reset before Guardar, GuardarDuplicado or Eliminar.
 */
using WELVAVEX.AccesoTablas;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Objeto TDetalleAsiento que extiende de la clase TManagerTable y 
    /// proporciona metodos requeridos para la administración de la información
    /// relacionada con la tabla DETALLE_ASIENTO;
    ///
    /// </summary>    
    public class TDetalleAsiento : TManagerTable
    {
        //--- Controlador de la tabla  

        #region TDetalleAsiento          

        public TRegDetalleAsiento Cols { get; set; }
        /// <summary>
        /// Replaced as a whole by each successful listing; a failed or empty listing leaves the
        /// previous list in place.
        /// </summary>
        public List<TRegDetalleAsiento> ColsList { get; set; }

        //Crear instancia
        public TDetalleAsiento(Acceso_Generico pConexion):base(pConexion)
        {
            Cols = new TRegDetalleAsiento();
            ColsList= new List<TRegDetalleAsiento>();
            MsgError = "";
        }

        /// <summary>
        /// Listar el detalle de un asiento
        /// </summary>
        /// <param name="pAsiento">Asiento</param>        
        /// <returns></returns>
        public bool AsientoDetalle_Listar(int pAsiento)
        {
            try
            {
                TQuery q = new TQuery(_Transaccion.Conexion);

                // Left joins keep every detail line even when its Cuenta or Centro_Costo has no
                // catalog row; the joined text columns then come back null.
                TJoin C_Cuentas = new TJoin(TTipoJoin.LeftJoin, "Catalogo", "B");
                C_Cuentas.Where(new TField("B", "ID"), OperadoresFiltros.Igual, new TField("A", "Cuenta"));

                TJoin C_Costo = new TJoin(TTipoJoin.LeftJoin, "Catalogo_Centro_Costo", "C");
                C_Costo.Where(new TField("C", "Id"), OperadoresFiltros.Igual, new TField("A", "Centro_Costo"));


                //Buscar por linea del detalle, cuenta contable, monto, tipo (débito o credito), cuenta padre del asiento (cabecera), fecha
                //centro de costo 

                q.Selected(new TField("A", "Linea"));
                q.Selected(new TField("A", "Asiento"));
                q.Selected(new TField("A", "Cuenta"));
                // Catalog text is selected under aliases (CuentaStr, NombreCuenta,
                // Centro_CostoStr) so it does not clash with the numeric ids in A, and Record_Col
                // reads these exact alias names.
                q.Selected(new TField("B", "Cuenta", "CuentaStr"));
                q.Selected(new TField("B", "Nombre", "NombreCuenta"));
                q.Selected(new TField("A", "Monto"));
                q.Selected(new TField("A", "Credito"));
                q.Selected(new TField("A", "Referencia"));
                q.Selected(new TField("A", "Fecha"));
                q.Selected(new TField("A", "Documento"));
                q.Selected(new TField("A", "Centro_Costo"));
                q.Selected(new TField("C", "Centro_Costo", "Centro_CostoStr"));
                q.Selected(new TField("A", "TipoDoc"));

                q.From(new TFrom("Detalle_asiento", "A", true));
                q.From(C_Cuentas);                
                q.From(C_Costo);
                q.Where(new TField("A", "Asiento"), OperadoresFiltros.Igual, new TValue(pAsiento));

                // A failed query is logged through Save_Msg, while zero rows only sets MsgError;
                // in both cases _Data and ColsList keep their earlier contents.
                if (q.Open())
                {
                    if (q.RowCount > 0)
                    {
                        _Eof = false;
                        // Record_Load_List reads _Data.Tables[0], so this query's table has to be
                        // the first one there; Clear is called before adding it.
                        Clear();
                        _Data.Tables.Add(q.Data);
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
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, q.MSG_Error, "Listar");
                    MsgError = q.MSG_Error;
                    return false;
                }


            }
            catch (Exception ex)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "Listar");
                MsgError = ex.Message;
                return false;
            }


        }

        /// <summary>
        /// Guardar linea Detalle mayorización
        /// </summary>
        /// <returns></returns>
        public bool Guardar()
        {
            try
            {
                bool result = true;
                TInsert ins = new TInsert(_Transaccion.Conexion);
                ins.Table = "Detalle_Asiento";
                ins.Into("Asiento", new TValue(Cols.Asiento));
                ins.Into("Linea", new TValue(Cols.Linea));
                ins.Into("Cuenta", new TValue(Cols.Cuenta));
                // Fecha is only written when later than 1900-01-01, the default Record_Col gives a
                // missing date, so an unset date leaves the column out of the insert. The value is
                // sent as an eight-digit yyyyMMdd string.
                if (Cols.Fecha > new DateTime(1900,1,1)) ins.Into("Fecha", new TValue(String.Format("{0:yyyyMMdd}", Cols.Fecha)));
                ins.Into("Referencia", new TValue(Cols.Referencia));
                ins.Into("Documento", new TValue(Cols.Documento));

                // Debe takes priority. Debe 100 with Haber 50 stores Monto 100 and Credito false,
                // and the Haber is dropped. Debe 0 with Haber 150 stores Monto 150 and Credito
                // true. A zero or negative Debe always goes to the credit branch, even when Haber
                // is also zero.
                if (Cols.Debe > 0)
                {
                    ins.Into("Monto", new TValue(Cols.Debe));
                    ins.Into("Credito", new TValue(false));
                }
                else
                {
                    ins.Into("Monto", new TValue(Cols.Haber));
                    ins.Into("Credito", new TValue(true));
                }

                ins.Into("Centro_Costo", new TValue(Cols.Centro_Costo));
                ins.Into("TipoDoc", new TValue(Cols.TipoDoc));

                if (!ins.Execute())
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, ins.MSG_Error, "Guardar");
                    MsgError = ins.MSG_Error;
                    result = false;
                }

                return result;

            }
            catch (Exception ex)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "Guardar");
                MsgError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Guardar linea de detalle duplicada, busca en un select y copia en el insert
        /// </summary>
        /// <param name="AsientoNuevo">Nuevo asiento para asignar en insert</param>
        /// <returns></returns>
        public bool GuardarDuplicado(int AsientoNuevo)
        {
            try
            {


                // This query is not opened here. It becomes the source of the insert through
                // ins.From, and each Into maps a column of alias A to the target column.
                TQuery q = new TQuery(_Transaccion.Conexion);

                q.Selected(new TField("A", "Linea"));                
                q.Selected(new TField("A", "Cuenta"));                
                q.Selected(new TField("A", "Monto"));
                q.Selected(new TField("A", "Credito"));
                q.Selected(new TField("A", "Referencia"));
                q.Selected(new TField("A", "Fecha"));
                q.Selected(new TField("A", "Documento"));
                q.Selected(new TField("A", "Centro_Costo"));
                q.Selected(new TField("A", "TipoDoc"));

                q.From(new TFrom("Detalle_Asiento", "A", true));
                // The source entry is Cols.Asiento, which must be set before the call. Copied
                // lines keep their Linea, amounts, dates and documents; only Asiento changes to
                // AsientoNuevo.
                q.Where(new TField("A", "Asiento"), OperadoresFiltros.Igual, new TValue(Cols.Asiento));


                bool result = true;
                TInsert ins = new TInsert(_Transaccion.Conexion);
                ins.Table = "Detalle_Asiento";
                ins.Into("Asiento", new TValue(AsientoNuevo));
                ins.Into("Linea", new TField("A", "Linea"));                
                ins.Into("Cuenta", new TField("A", "Cuenta"));
                ins.Into("Monto", new TField("A", "Monto"));
                ins.Into("Credito", new TField("A", "Credito"));
                ins.Into("Referencia", new TField("A", "Referencia"));
                ins.Into("Fecha", new TField("A", "Fecha"));
                ins.Into("Documento", new TField("A", "Documento"));
                ins.Into("Centro_Costo", new TField("A", "Centro_Costo"));
                ins.Into("TipoDoc", new TField("A", "TipoDoc"));
                ins.From(new TFrom(q, "A"));

                if (!ins.Execute())
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, ins.MSG_Error, "GuardarDuplicado");
                    MsgError = ins.MSG_Error;
                    result = false;
                }

                return result;

            }
            catch (Exception ex)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "GuardarDuplicado");
                MsgError = ex.Message;
                return false;
            }

        }

        /// <summary>
        /// Eliminar las líneas de detalle del asiento
        /// </summary>
        /// <returns></returns>
        public bool Eliminar()
        {


            // Removes every line whose Asiento equals Cols.Asiento. Unlike the other methods here
            // there is no try/catch, so exceptions from TDelete reach the caller.
            bool result = true;
            TDelete del = new TDelete(_Transaccion.Conexion);
            del.Table = "Detalle_Asiento";
            del.Where(new TField("Asiento"), OperadoresFiltros.Igual, new TValue(Cols.Asiento));

            if (!del.Execute())
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, del.MSG_Error, "Eliminar");
                MsgError = del.MSG_Error;
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Retorna si hay un asiento contable que esta desbalanceado
        /// </summary>
        /// <returns></returns>
        public bool AsientoCuadrado()
        {
            try
            {
                TQuery q = new TQuery(_Transaccion.Conexion);


                // The raw text with an empty alias provides the whole select list, source,
                // grouping and having clause. Credits count negative and debits positive. For
                // example, lines of debit 100 and credit 90 sum to 10, so that entry's pNumero is
                // returned. Only entries whose id is in Encabezado_Asiento_Mayoriza are checked.
                q.Selected (new TField("", " dbo.FNumeroAsientoConta(Asiento) pNumero \r\n" +
                    "                                                from Detalle_asiento with (nolock)\r\n" +
                    "                                                where asiento in (select id from Encabezado_Asiento_Mayoriza with(nolock))\r\n" +
                    "                                                group by asiento\r\n" +
                    "                                                having sum(case when credito =1 then monto * -1 else monto end) <> 0 "));



                // A true result means at least one unbalanced entry was found and listed. False
                // means either none were found (MsgError is set to the no-data text) or the query
                // failed.
                if (q.Open())
                {
                    if (q.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(q.Data);
                        // Only pNumero is selected, so each ColsList item has pNumero filled and
                        // every other field at Record_Col's defaults.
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
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, q.MSG_Error, "Listar");
                    MsgError = q.MSG_Error;
                    return false;
                }


            }
            catch (Exception ex)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "Listar");
                MsgError = ex.Message;
                return false;
            }


        }
        

        /// <summary>
        /// Recibe un registro del result set y lo carga en  la propiedad private
        /// de la clase, de tipo DTO. Método utilizado para evitar
        /// la repetición de código del register set;
        /// </summary>
        private void Record_Load_List()
        {
            // Record_Col assigns Cols for each row, so when this finishes Cols is the same object
            // as the last list element.
            ColsList = (from item in _Data.Tables[0].AsEnumerable() select Record_Col(item)).ToList();
        }

        /// <summary>
        /// Recibe un registro del result set y lo carga en  la propiedad private
        /// de la clase, de tipo DTO. Método utilizado para evitar
        /// la repetición de código del register set;
        /// </summary>
        private void Record_Load()
        {
            // Reads only the first row; an empty table throws when Rows[0] is indexed.
            Cols = new TRegDetalleAsiento();
            Cols = Record_Col(_Data.Tables[0].Rows[0]);

        }


        /// <summary>
        /// Cargar los registros de la tabla detalle_asiento
        /// </summary>
        /// <param name="pItem"></param>
        /// <returns></returns>
        private TRegDetalleAsiento Record_Col(DataRow pItem)
        {
            Cols = new TRegDetalleAsiento();

            // The Columns.Contains checks let one mapper serve queries with different select
            // lists. Absent columns get 0, "", false or 1900-01-01. A column that is present but
            // NULL throws for the int, decimal, bool and DateTime reads, while string reads return
            // null.
            Cols.Asiento = pItem.Table.Columns.Contains("Asiento") ? pItem.Field<int>("Asiento") : 0;
            Cols.Linea = pItem.Table.Columns.Contains("Linea") ? pItem.Field<int>("Linea") : 0;
            Cols.Cuenta = pItem.Table.Columns.Contains("Cuenta") ? pItem.Field<int>("Cuenta") : 0;
            Cols.CuentaStr = pItem.Table.Columns.Contains("CuentaStr") ? pItem.Field<string>("CuentaStr") : "";
            Cols.NombreCuenta = pItem.Table.Columns.Contains("NombreCuenta") ? pItem.Field<string>("NombreCuenta") : "";
            Cols.Monto = pItem.Table.Columns.Contains("Monto") ? pItem.Field<decimal>("Monto") : 0;
            Cols.Credito = pItem.Table.Columns.Contains("Credito") ? pItem.Field<bool>("Credito") : false;
            Cols.Referencia = pItem.Table.Columns.Contains("Referencia") ? pItem.Field<string>("Referencia") : "";
            Cols.Referencia2 = pItem.Table.Columns.Contains("Referencia2") ? pItem.Field<string>("Referencia2") : "";
            // This default matches Guardar's 1900-01-01 cutoff, so a row read without Fecha and
            // then saved leaves Fecha out of the insert.
            Cols.Fecha = pItem.Table.Columns.Contains("Fecha") ? pItem.Field<DateTime>("Fecha") : new DateTime(1900, 1, 1);
            Cols.Documento = pItem.Table.Columns.Contains("Documento") ? pItem.Field<string>("Documento") : "";
            Cols.Centro_Costo = pItem.Table.Columns.Contains("Centro_Costo") ? pItem.Field<int>("Centro_Costo") : 0;
            Cols.Centro_CostoStr = pItem.Table.Columns.Contains("Centro_CostoStr") ? pItem.Field<string>("Centro_CostoStr") : "";
            Cols.Fecha_Actualizacion = pItem.Table.Columns.Contains("Fecha_Actualizacion") ? pItem.Field<DateTime>("Fecha_Actualizacion") : new DateTime(1900, 1, 1);
            Cols.TipoDoc = pItem.Table.Columns.Contains("TipoDoc") ? pItem.Field<int>("TipoDoc") : 0;
            Cols.pNumero = pItem.Table.Columns.Contains("pNumero") ? pItem.Field<string>("pNumero") : "";

            // This is the reverse of Guardar's split. Monto 250 with Credito true sets Haber 250,
            // and with Credito false it sets Debe 250; the other side keeps whatever value a new
            // TRegDetalleAsiento starts with.
            if (Cols.Credito)
            {
                Cols.Haber = Cols.Monto;
            }
            else
            {
                Cols.Debe = Cols.Monto;
            }

            return Cols;
        }

        #endregion
    }
}
