/*
 * Reads and writes rows of the Centros_Utilidad table through builders bound to
 * _Transaccion.Conexion, with Cols as the single working record and ColsList as the result of a
 * filtered listing. Reads put rows into _Data and then map them through Record_Col, which also
 * assigns Cols. Writes take every value, and the ID key, from Cols. Public methods catch every
 * exception and report failure as false or -1 with the text in MsgError, so a caller must check
 * the result before trusting Cols or ColsList.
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
    /// Works on Centros_Utilidad, using inherited state (_Transaccion, _Data, _Eof, Clear and
    /// MsgError) that is not declared here.
    /// </summary>
    public class TCentrosUtilidad : TManagerTable
    {
        /// <summary>
        /// Input for writes and the key for ListKey. Every row mapping overwrites it, including
        /// each row of a Listar.
        /// </summary>
        public TRegCentrosUtilidad Cols { get; set; }
        /// <summary>
        /// Replaced only by a Listar that returns rows.
        /// </summary>
        public List<TRegCentrosUtilidad> ColsList { get; set; }
        /// <summary>
        /// Non-null starting values let callers read Cols, ColsList and MsgError before any query.
        /// </summary>
        public TCentrosUtilidad(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegCentrosUtilidad();
            ColsList = new List<TRegCentrosUtilidad>();
            MsgError = "";
        }

        /// <summary>
        /// Overwrites the row whose ID equals Cols.ID. Returns true only when Execute reports
        /// success.
        /// </summary>
        public bool Modificar()
        {
            try
            {
                var vResult = true;

                TUpdate vUpdate = new TUpdate(_Transaccion.Conexion);
                vUpdate.Table = "Centros_Utilidad";
                // The key is only in the Where, so a row's ID cannot be changed through this
                // method.
                vUpdate.SetValue("Empresa", new TValue(Cols.Empresa));
                vUpdate.SetValue("Numero", new TValue(Cols.Numero));
                vUpdate.SetValue("Nombre", new TValue(Cols.Nombre));
                vUpdate.SetValue("Titulo", new TValue(Cols.Titulo));
                vUpdate.SetValue("Descripcion", new TValue(Cols.Descripcion));
                vUpdate.SetValue("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
                vUpdate.SetValue("Usuario_Modifica", new TValue(Cols.Usuario_Modifica));
                // The caller's Cols.Usuario_Fecha_Actualiza is ignored; a TGetDate value is
                // written instead.
                vUpdate.SetValue("Usuario_Fecha_Actualiza", new TGetDate());
                vUpdate.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                // On failure the error goes to Metodos.Save_Msg and to MsgError, and the method
                // returns false. The catch handles exception text the same way.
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
        /// Deletes by Cols.ID; only that field of Cols matters.
        /// </summary>
        public bool Eliminar()
        {
            try
            {
                var vResult = true;

                TDelete vDelete = new TDelete(_Transaccion.Conexion);
                vDelete.Table = "Centros_Utilidad";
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
        /// Set Cols.ID before calling. A match rebuilds Cols from the stored row. Any failure
        /// returns false and leaves Cols untouched.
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
                vQuery.From(new TFrom("Centros_Utilidad", "A", true));
                vQuery.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                //abrir el acceso a datos
                if (vQuery.Open())
                {
                    // No match: Save_Msg receives "No se encontró el registro" while MsgError
                    // receives "No hay datos por mostrar".
                    if (vQuery.RowCount > 0)
                    {
                        //Estado de _Eof
                        _Eof = false;
                        //Datatable
                        Clear();
                        // Record_Load reads _Data.Tables[0], so after Clear() this table must be
                        // the first in _Data.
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
        /// Inserts Cols as a new row with ID taken as given, not generated, so Cols.ID must already
        /// hold the intended key; Next_Identity can supply a number.
        /// </summary>
        public bool Guardar()
        {
            try
            {
                var vResult = true;

                //Add el objeto
                TInsert vInsert = new TInsert(_Transaccion.Conexion);
                vInsert.Table = "Centros_Utilidad";
                vInsert.Into("ID", new TValue(Cols.ID));
                vInsert.Into("Empresa", new TValue(Cols.Empresa));
                vInsert.Into("Numero", new TValue(Cols.Numero));
                vInsert.Into("Nombre", new TValue(Cols.Nombre));
                vInsert.Into("Titulo", new TValue(Cols.Titulo));
                vInsert.Into("Descripcion", new TValue(Cols.Descripcion));
                vInsert.Into("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
                vInsert.Into("Usuario_Modifica", new TValue(Cols.Usuario_Modifica));
                // Stamp column filled from TGetDate, not from Cols.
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
        /// Each of Id, Empresa and NumeroInt adds an Igual filter only when above zero. With none
        /// above zero there is no Where, and all rows come back. Example: Id 7, Empresa 0 and
        /// NumeroInt 2 filter on ID 7 and Numero 2 only.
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
                vQuery.From(new TFrom("Centros_Utilidad", "A", true));
                if (pParam.Id > 0)
                {
                    vQuery.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(pParam.Id));
                }
                if (pParam.Empresa > 0)
                {
                    vQuery.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                }
                // There is no Nombre filter here, unlike in TCentrosCost.Listar, so pParam.Nombre
                // has no effect on this query.
                if (pParam.NumeroInt > 0)
                {
                    vQuery.Where(new TField("A", "Numero"), OperadoresFiltros.Igual, new TValue(pParam.NumeroInt));
                }
                //abrir el acceso a datos
                if (vQuery.Open())
                {
                    // Empty result: only MsgError is set, with no Save_Msg call, and ColsList and
                    // Cols keep their earlier values.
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
        /// Starts a new ColsList and appends one record per row of _Data.Tables[0] in row order.
        /// Because Record_Col writes Cols, Cols ends as the same object as the last list entry.
        /// </summary>
        private void Record_Load_List()
        {
            ColsList = new List<TRegCentrosUtilidad>();
            foreach (DataRow vItem in _Data.Tables[0].Rows)
            {
                TRegCentrosUtilidad vClase = Record_Col(vItem);
                ColsList.Add(vClase);
            }
        }
        /// <summary>
        /// Maps only row 0, so a row must exist; ListKey checks RowCount first.
        /// </summary>
        private void Record_Load()
        {
            Cols = new TRegCentrosUtilidad();
            Cols = Record_Col(_Data.Tables[0].Rows[0]);
        }
        /// <summary>
        /// Creates a record for pItem, assigns it to Cols and returns it. Field&lt;int&gt; and
        /// Field&lt;DateTime&gt; throw on NULL or on a column of another type, and string fields
        /// become null for NULL. Any such exception ends in the caller's catch with false.
        /// </summary>
        private TRegCentrosUtilidad Record_Col(DataRow pItem)
        {
            Cols = new TRegCentrosUtilidad();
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
        /// Calls PL_Consecutivo, the same procedure TCentrosCost uses, with no parameters. Returns
        /// column 0 of row 0 as an int, with -1 meaning failure, and leaves the result in _Data as
        /// "Consecutivo".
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
                    // Dropping the previous "Consecutivo" table keeps the collection from
                    // rejecting a duplicate name on repeated calls.
                    if (_Data.Tables.Contains("Consecutivo")) _Data.Tables.Remove("Consecutivo");
                    _Data.Tables.Add(vStore.Data);
                    // With no rows returned, Rows[0] throws and the catch returns -1 after passing
                    // the text to Save_Msg.
                    vResult = vStore.Data.Rows[0].Field<int>(0);
                }
                else
                {
                    // This failure path sets MsgError only; nothing goes to Save_Msg.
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
