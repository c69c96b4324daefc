/*
 * Reads and writes rows of the Centros_Costos table through query, insert, update, delete and
 * stored-procedure builders, all bound to _Transaccion.Conexion. Cols is the working record and
 * ColsList holds the result of a filtered listing. ListKey and Listar first put the query result
 * into _Data, then map its rows through Record_Col, which also assigns Cols as it goes. Guardar,
 * Modificar and Eliminar take every value, and the ID key, from Cols. No public method lets an
 * exception escape: failure comes back as false or -1 with the text in MsgError, so callers must
 * test the result before using Cols or ColsList.
 */
using WELVAVEX.AccesoTablas;
using WELVAVEX.Mensajes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Works on Centros_Costos. _Transaccion, _Data, _Eof, Clear and MsgError are not declared in
    /// this class and are used as inherited state.
    /// </summary>
    public class TCentrosCost : TManagerTable
    {
        /// <summary>
        /// Supplies the values for Guardar and Modificar and the key for Eliminar and ListKey.
        /// Record_Col overwrites it for each row it maps, so after a Listar it holds the last row
        /// listed.
        /// </summary>
        public TRegCentrosCost Cols { get; set; }
        /// <summary>
        /// Replaced only by a Listar that finds at least one row; a failed or empty Listar leaves
        /// the previous list in place.
        /// </summary>
        public List<TRegCentrosCost> ColsList { get; set; }
        /// <summary>
        /// Cols and ColsList start as empty, non-null objects and MsgError as "", so a caller can
        /// read them before the first call without hitting null.
        /// </summary>
        public TCentrosCost(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegCentrosCost();
            ColsList = new List<TRegCentrosCost>();
            MsgError = "";
        }

        /// <summary>
        /// Writes the values in Cols over the row whose ID equals Cols.ID. Returns true when the
        /// update's Execute succeeds, and false when it fails or throws.
        /// </summary>
        public bool Modificar()
        {
            try
            {
                var vResult = true;

                TUpdate vUpdate = new TUpdate(_Transaccion.Conexion);
                vUpdate.Table = "Centros_Costos";
                // ID appears only in the Where below, so this update never changes a row's key.
                vUpdate.SetValue("Empresa", new TValue(Cols.Empresa));
                vUpdate.SetValue("Numero", new TValue(Cols.Numero));
                vUpdate.SetValue("Nombre", new TValue(Cols.Nombre));
                vUpdate.SetValue("Titulo", new TValue(Cols.Titulo));
                vUpdate.SetValue("Descripcion", new TValue(Cols.Descripcion));
                vUpdate.SetValue("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
                vUpdate.SetValue("Usuario_Modifica", new TValue(Cols.Usuario_Modifica));
                // Cols.Usuario_Fecha_Actualiza is not read here: the column receives a TGetDate
                // value, so whatever the caller stored in that field is not written.
                vUpdate.SetValue("Usuario_Fecha_Actualiza", new TGetDate());
                vUpdate.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                // On failure the builder's error text goes to Metodos.Save_Msg under the method
                // name and into MsgError, and the method returns false. The catch below does the
                // same with the exception text.
                if (!vUpdate.Execute())
                {
                    Metodos.Save_Msg(this, vUpdate.MSG_Error, "Modificar");
                    MsgError = vUpdate.MSG_Error;
                    vResult = false;
                }

                return vResult;

            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Modificar");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Removes the row keyed by Cols.ID. No other field of Cols is used, so setting ID alone is
        /// enough.
        /// </summary>
        public bool Eliminar()
        {
            try
            {
                var vResult = true;

                TDelete vDelete = new TDelete(_Transaccion.Conexion);
                vDelete.Table = "Centros_Costos";
                vDelete.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                if (!vDelete.Execute())
                {
                    Metodos.Save_Msg(this, vDelete.MSG_Error, "Eliminar");
                    MsgError = vDelete.MSG_Error;
                    vResult = false;
                }

                return vResult;

            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Eliminar");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Fetches one row by key, so Cols.ID must be set first. On success Cols is rebuilt from
        /// the row found. On a query failure, an exception or no match, Cols is left as it was and
        /// the method returns false.
        /// </summary>
        public bool ListKey()
        {
            try
            {
                //Creacion ado
                TQuery vQuery = new TQuery(_Transaccion.Conexion);
                vQuery.Selected(new TField("A", "ID"));
                vQuery.Selected(new TField("A", "Empresa"));
                vQuery.Selected(new TField("A", "Numero"));
                vQuery.Selected(new TField("A", "Nombre"));
                vQuery.Selected(new TField("A", "Titulo"));
                vQuery.Selected(new TField("A", "Descripcion"));
                vQuery.Selected(new TField("A", "Fecha_Actualizacion"));
                vQuery.Selected(new TField("A", "Usuario_Modifica"));
                vQuery.Selected(new TField("A", "Usuario_Fecha_Actualiza"));
                vQuery.From(new TFrom("Centros_Costos", "A", true));
                vQuery.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                //abrir el acceso a datos
                if (vQuery.Open())
                {
                    // When nothing matches, the text passed to Save_Msg ("No se encontró el
                    // registro") differs from the text put in MsgError ("No hay datos por
                    // mostrar").
                    if (vQuery.RowCount > 0)
                    {
                        //Estado de _Eof
                        _Eof = false;
                        //Datatable
                        Clear();
                        // Record_Load reads _Data.Tables[0], so the table added here has to be the
                        // first one in _Data after Clear() when that read happens.
                        _Data.Tables.Add(vQuery.Data);
                        //Datos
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
                    Metodos.Save_Msg(this, vQuery.MSG_Error, "ListKey");
                    MsgError = vQuery.MSG_Error;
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
        /// Inserts Cols as a new row. The ID is written exactly as Cols.ID holds it and is not
        /// produced here, so it must be set before the call; Next_Identity is the shown way to get
        /// a number from the database.
        /// </summary>
        public bool Guardar()
        {
            try
            {
                var vResult = true;

                //Add el objeto
                TInsert vInsert = new TInsert(_Transaccion.Conexion);
                vInsert.Table = "Centros_Costos";
                vInsert.Into("ID", new TValue(Cols.ID));
                vInsert.Into("Empresa", new TValue(Cols.Empresa));
                vInsert.Into("Numero", new TValue(Cols.Numero));
                vInsert.Into("Nombre", new TValue(Cols.Nombre));
                vInsert.Into("Titulo", new TValue(Cols.Titulo));
                vInsert.Into("Descripcion", new TValue(Cols.Descripcion));
                vInsert.Into("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
                vInsert.Into("Usuario_Modifica", new TValue(Cols.Usuario_Modifica));
                // As in Modificar, the stamp column gets TGetDate, not
                // Cols.Usuario_Fecha_Actualiza.
                vInsert.Into("Usuario_Fecha_Actualiza", new TGetDate());
                if (!vInsert.Execute())
                {
                    Metodos.Save_Msg(this, vInsert.MSG_Error, "Guardar");
                    MsgError = vInsert.MSG_Error;
                    vResult = false;
                }
                return vResult;

            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Guardar");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Adds a filter for each pParam field that is set, and no Where at all when none is set,
        /// in which case the query returns every row. Example: Id 0, Empresa 3, NumeroInt 0 and
        /// Nombre null add only the Empresa = 3 filter.
        /// </summary>
        public bool Listar(ParamFilter pParam)
        {
            try
            {
                //Creacion ado
                TQuery vQuery = new TQuery(_Transaccion.Conexion);
                vQuery.Selected(new TField("A", "ID"));
                vQuery.Selected(new TField("A", "Empresa"));
                vQuery.Selected(new TField("A", "Numero"));
                vQuery.Selected(new TField("A", "Nombre"));
                vQuery.Selected(new TField("A", "Titulo"));
                vQuery.Selected(new TField("A", "Descripcion"));
                vQuery.Selected(new TField("A", "Fecha_Actualizacion"));
                vQuery.Selected(new TField("A", "Usuario_Modifica"));
                vQuery.Selected(new TField("A", "Usuario_Fecha_Actualiza"));
                vQuery.From(new TFrom("Centros_Costos", "A", true));
                // Id, Empresa and NumeroInt count as unset at zero or below, so they cannot be
                // used to match a stored value of 0.
                if (pParam.Id > 0)
                {
                    vQuery.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(pParam.Id));
                }
                if (pParam.Empresa > 0)
                {
                    vQuery.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                }
                if (pParam.NumeroInt > 0)
                {
                    vQuery.Where(new TField("A", "Numero"), OperadoresFiltros.Igual, new TValue(pParam.NumeroInt));
                }
                // Both null and "" mean no name filter.
                if (pParam.Nombre != null && pParam.Nombre != "")
                {
                    vQuery.Where(new TField("A", "Nombre"), OperadoresFiltros.Igual, new TValue(pParam.Nombre));
                }
                //abrir el acceso a datos
                if (vQuery.Open())
                {
                    // On an empty result nothing is passed to Save_Msg, unlike in ListKey. Only
                    // MsgError is set, and ColsList and Cols keep their earlier contents.
                    if (vQuery.RowCount > 0)
                    {
                        //Estado de _Eof
                        _Eof = false;
                        //Datatable
                        Clear();
                        _Data.Tables.Add(vQuery.Data);
                        // The matching rows replace what ColsList held before.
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
                    Metodos.Save_Msg(this, vQuery.MSG_Error, "Listar");
                    MsgError = vQuery.MSG_Error;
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

        #region Ayudas Tabla
        /// <summary>
        /// Converts every row of the first table in _Data and puts it in a new ColsList in row order.
        /// </summary>
        private void Record_Load_List()
        {
            // Because Record_Col also assigns Cols for every row, after this loop Cols is the very
            // object stored last in ColsList, so editing Cols changes that list entry too.
            ColsList = new List<TRegCentrosCost>();
            foreach (DataRow vItem in _Data.Tables[0].Rows)
            {
                TRegCentrosCost vClase = Record_Col(vItem);
                ColsList.Add(vClase);
            }
        }
        /// <summary>
        /// Maps only row 0 of _Data.Tables[0], so any later rows are ignored. A row must exist;
        /// ListKey checks RowCount before calling this.
        /// </summary>
        private void Record_Load()
        {
            Cols = new TRegCentrosCost();
            Cols = Record_Col(_Data.Tables[0].Rows[0]);
        }
        /// <summary>
        /// Builds a new record from pItem, stores it in Cols and returns it. Field&lt;int&gt; and
        /// Field&lt;DateTime&gt; throw when the column is NULL or stored as another type, while the
        /// string columns become null for NULL. Such an exception reaches the calling method's
        /// catch, which returns false.
        /// </summary>
        private TRegCentrosCost Record_Col(DataRow pItem)
        {
            Cols = new TRegCentrosCost();
            Cols.ID = pItem.Field<int>("ID");
            Cols.Empresa = pItem.Field<int>("Empresa");
            Cols.Numero = pItem.Field<int>("Numero");
            Cols.Nombre = pItem.Field<string>("Nombre");
            Cols.Titulo = pItem.Field<string>("Titulo");
            Cols.Descripcion = pItem.Field<string>("Descripcion");
            Cols.Fecha_Actualizacion = pItem.Field<DateTime>("Fecha_Actualizacion");
            Cols.Usuario_Modifica = pItem.Field<string>("Usuario_Modifica");
            Cols.Usuario_Fecha_Actualiza = pItem.Field<DateTime>("Usuario_Fecha_Actualiza");
            return Cols;

        }
        #endregion

        /// <summary>
        /// Runs stored procedure PL_Consecutivo with no parameters and returns the int in column 0
        /// of row 0. Returns -1 on failure or exception. The result table also stays in _Data under
        /// the name "Consecutivo".
        /// </summary>
        public int Next_Identity()
        {
            try
            {
                var vResult = -1;
                TStoreProcedure vStore = new TStoreProcedure(_Transaccion.Conexion);
                vStore.ResultData = true;
                vStore.SpName = "PL_Consecutivo";
                if (vStore.Execute())
                {
                    vStore.Data.TableName = "Consecutivo";
                    // A table collection rejects a second table with the same name, so without
                    // this removal every call after the first would fail.
                    if (_Data.Tables.Contains("Consecutivo")) _Data.Tables.Remove("Consecutivo");
                    _Data.Tables.Add(vStore.Data);
                    // If the procedure returns no rows, Rows[0] throws and the catch returns -1. A
                    // non-int first column throws the same way.
                    vResult = vStore.Data.Rows[0].Field<int>(0);
                }
                else
                {
                    // On this path MsgError is set but nothing is passed to Save_Msg, unlike the
                    // exception path below.
                    MsgError = vStore.MSG_Error;
                    vResult = -1;
                }

                return vResult;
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
