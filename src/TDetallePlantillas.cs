/*
 * Reads and writes the lines of Detalle_Plantillas, where Plantilla groups the lines and Linea
 * numbers them within a Plantilla. Guardar inserts the line held in Cols, and Eliminar removes
 * every line of Cols.Plantilla. ListKey loads the first line of that Plantilla into Cols, while
 * PlantillasDetalle_Listar loads all of a Plantilla's lines into ColsList along with names from
 * Catalogo and Catalogo_Centro_Costo. Record_Col fills any absent column with a default, so the
 * two query shapes can share it.
 */
using WELVAVEX.AccesoTablas;
using WELVAVEX.AccesoDatos;
using System.Data;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Data.SqlTypes;

namespace WELVAVEX.Contabilidad
{
    public class TDetallePlantillas : TManagerTable
    {
        /// <summary>
        /// Holds the line that Guardar inserts and the Plantilla that ListKey and Eliminar filter
        /// on; Record_Col overwrites it for every row it maps.
        /// </summary>
        public TRegDetallePlantillas Cols { get; set; }
        public List<TRegDetallePlantillas> ColsList { get; set; }
        public TDetallePlantillas(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegDetallePlantillas();
            ColsList = new List<TRegDetallePlantillas>();
            MsgError = "";
        }

        /// <summary>
        /// Filters on Plantilla alone, so when a Plantilla has several lines only the first
        /// returned row reaches Cols. Unlike PlantillasDetalle_Listar, it selects
        /// Fecha_Actualizacion and joins no catalogue.
        /// </summary>
        public bool ListKey()
        {
            try
            {

                TQuery query = new TQuery(_Transaccion.Conexion);
                query.Selected(new TField("A", "Plantilla"));
                query.Selected(new TField("A", "Linea"));
                query.Selected(new TField("A", "Cuenta"));
                query.Selected(new TField("A", "Fecha"));
                query.Selected(new TField("A", "Documento"));
                query.Selected(new TField("A", "Descripcion"));
                query.Selected(new TField("A", "Credito"));
                query.Selected(new TField("A", "Debito"));
                query.Selected(new TField("A", "Fecha_Actualizacion"));
                query.Selected(new TField("A", "Centro_Costo"));
                query.From(new TFrom("Detalle_plantillas", "A"));
                query.Where(new TField("A", "Plantilla"), OperadoresFiltros.Igual, new TValue(Cols.Plantilla));

                if (query.Open())
                {
                    if (query.RowCount > 0)
                    {
                        // Record_Load maps _Data.Tables[0].Rows[0], so this result has to be the
                        // first table in _Data when it runs.
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(query.Data);
                        Record_Load();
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
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, query.MSG_Error, "Listar");
                    MsgError = query.MSG_Error;
                    return false;
                }
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Listar");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Inserts one line from Cols; nothing here assigns Plantilla or Linea, so the caller sets
        /// them. Fecha_Actualizacion is not written.
        /// </summary>
        public bool Guardar()
        {
            try
            {
                bool vRetorno = true;
                TInsert query = new TInsert(_Transaccion.Conexion);
                query.Table = "Detalle_Plantillas";
                query.Into("Plantilla", new TValue(Cols.Plantilla));
                query.Into("Linea", new TValue(Cols.Linea));
                query.Into("Cuenta", new TValue(Cols.Cuenta));
                // Fecha is written only when it is set and later than the 1900 default that
                // Record_Col gives to an absent column. It is sent as an eight-digit yyyyMMdd
                // string with no separators; otherwise the column is left out of the INSERT.
                if(Cols.Fecha!=null && Cols.Fecha > new DateTime(1900,1,1)) query.Into("Fecha", new TValue(string.Format("{0:yyyyMMdd}", Cols.Fecha)));                
                query.Into("Descripcion", new TValue(Cols.Descripcion));
                query.Into("Documento", new TValue(Cols.Documento));
                query.Into("Credito", new TValue(Cols.Credito));
                query.Into("Debito", new TValue(Cols.Debito));             
                query.Into("Centro_Costo", new TValue(Cols.Centro_Costo));
                if (!query.Execute())
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, query.MSG_Error, "Guardar");
                    MsgError = query.MSG_Error;
                    vRetorno = false;
                }
                return vRetorno;
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Guardar");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Filters on Plantilla only, so every line of that Plantilla is deleted at once, whatever
        /// Cols.Linea holds.
        /// </summary>
        public bool Eliminar()
        {
            try
            {

                bool vRetorno = true;
                TDelete query = new TDelete(_Transaccion.Conexion);
                query.Table = "Detalle_Plantillas";
                query.Where(new TField("Plantilla"), OperadoresFiltros.Igual, new TValue(Cols.Plantilla));


                if (!query.Execute())
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, query.MSG_Error, "Eliminar");
                    MsgError = query.MSG_Error;
                    vRetorno = false;
                }
                return vRetorno;
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Eliminar");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// The LEFT JOINs keep lines whose Cuenta or Centro_Costo has no match in Catalogo or
        /// Catalogo_Centro_Costo. For those lines CuentaStr, NombreCuenta and Centro_CostoStr come
        /// back null, and Record_Col maps them to null strings.
        /// </summary>
        public bool PlantillasDetalle_Listar(int pPlantilla)
        {
            try
            {

                TQuery query = new TQuery(_Transaccion.Conexion);

                TJoin cta_contable = new TJoin(TTipoJoin.LeftJoin, "Catalogo", "B");
                cta_contable.Where(new TField("B", "ID"), OperadoresFiltros.Igual, new TField("A", "Cuenta"));

                TJoin centro_costo = new TJoin(TTipoJoin.LeftJoin, "Catalogo_Centro_Costo", "C");
                centro_costo.Where(new TField("C", "Id"), OperadoresFiltros.Igual, new TField("A", "Centro_Costo")); 

                query.Selected(new TField("A", "Linea"));
                query.Selected(new TField("A", "Plantilla"));
                query.Selected(new TField("A", "Cuenta"));
                query.Selected(new TField("B", "Cuenta", "CuentaStr"));
                query.Selected(new TField("B", "Nombre", "NombreCuenta"));
                query.Selected(new TField("A", "Debito"));
                query.Selected(new TField("A", "Credito"));
                query.Selected(new TField("A", "Descripcion"));
                query.Selected(new TField("A", "Fecha"));
                query.Selected(new TField("A", "Documento"));
                query.Selected(new TField("A", "Centro_Costo"));
                query.Selected(new TField("C", "Centro_Costo", "Centro_CostoStr"));

                query.From(new TFrom("Detalle_Plantillas", "A"));
                query.From(cta_contable);
                query.From(centro_costo);                
                query.Where(new TField("A", "Plantilla"), OperadoresFiltros.Igual, new TValue(pPlantilla));

                if (query.Open())
                {
                    if (query.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(query.Data);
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
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, query.MSG_Error, "Listar");
                    MsgError = query.MSG_Error;
                    return false;
                }
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Listar");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// This replaces ColsList with the rows.
        /// </summary>
        private void Record_Load_List()
        {
            // Record_Col assigns Cols as it runs, so afterwards Cols refers to the same object as
            // the last element of ColsList.
            ColsList = _Data.Tables[0].AsEnumerable().Select(x => Record_Col(x)).ToList();
        }
        private void Record_Load()
        {
            Cols = new TRegDetallePlantillas();
            Cols = Record_Col(_Data.Tables[0].Rows[0]);
        }

        /// <summary>
        /// Reads each column only when the row's table contains it and otherwise uses a default: 0,
        /// an empty string, or the 1900 date. This lets ListKey's columns and
        /// PlantillasDetalle_Listar's joined columns both map here.
        /// </summary>
        private TRegDetallePlantillas Record_Col(DataRow pItem)
        {
            Cols = new TRegDetallePlantillas();
            Cols.Plantilla = pItem.Table.Columns.Contains("Plantilla") ? pItem.Field<Int32>("Plantilla") : 0;
            Cols.Linea = pItem.Table.Columns.Contains("Linea") ? pItem.Field<Int32>("Linea") : 0;
            Cols.Cuenta = pItem.Table.Columns.Contains("Cuenta") ? pItem.Field<Int32>("Cuenta") : 0;
            Cols.CuentaStr = pItem.Table.Columns.Contains("CuentaStr") ? pItem.Field<string>("CuentaStr") : "";
            Cols.NombreCuenta = pItem.Table.Columns.Contains("NombreCuenta") ? pItem.Field<string>("NombreCuenta") : "";
            // Fecha is read as nullable, so a database NULL gives null, while a missing column
            // gives the 1900 default, which Guardar does not write.
            Cols.Fecha = pItem.Table.Columns.Contains("Fecha") ? pItem.Field<DateTime?>("Fecha") : new DateTime(1900, 1, 1);
            Cols.Documento = pItem.Table.Columns.Contains("Documento") ? pItem.Field<string>("Documento") : "";
            Cols.Descripcion = pItem.Table.Columns.Contains("Descripcion") ? pItem.Field<string>("Descripcion") : "";
            // Credito and Debito are decimal amounts here, not a flag as in
            // Detalle_Interfaz_Auxiliares.
            Cols.Credito = pItem.Table.Columns.Contains("Credito") ? pItem.Field<decimal>("Credito") : 0;
            Cols.Debito = pItem.Table.Columns.Contains("Debito") ? pItem.Field<decimal>("Debito") : 0;
            Cols.Fecha_Actualizacion = pItem.Table.Columns.Contains("Fecha_Actualizacion") ? pItem.Field<DateTime>("Fecha_Actualizacion") : new DateTime(1900,1,1);
            Cols.Centro_Costo = pItem.Table.Columns.Contains("Centro_Costo") ? pItem.Field<Int32>("Centro_Costo") : 0;
            Cols.Centro_CostoStr = pItem.Table.Columns.Contains("Centro_CostoStr") ? pItem.Field<string>("Centro_CostoStr") : "";
            return Cols;
        }


    }
}
