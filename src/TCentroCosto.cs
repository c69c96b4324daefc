/*
 * Reads and writes the cost-center catalog table Catalogo_Centro_Costo and its link table
 * Catalogo_x_Centro_Costo, using the data layer's query builder classes. Cols is both the input
 * record and the output record: updates, deletes and key lookups take their keys and values from
 * it, and successful loads overwrite it. Listings fill ColsList instead. Every lookup and listing
 * follows the same path: build a TQuery, open it, check RowCount, call Clear(), add the result to
 * _Data, then map rows with Record_Col. Each data method catches its own exceptions and signals
 * failure through its return value (false, or -1 for Next_Identity), with the text left in
 * MsgError.
 */
using WELVAVEX.AccesoDatos;
using WELVAVEX.AccesoTablas;
using WELVAVEX.Mensajes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Relies on TManagerTable for _Transaccion, _Data, _Eof, MsgError and Clear(). The methods
    /// here set _Eof to false after each successful load but never read it.
    /// </summary>
    public class TCentroCosto : TManagerTable
    {
        /// <summary>
        /// Modificar, Eliminar, EliminarEmpresa, Guardar and the key lookups read from this record.
        /// Every successful lookup or listing replaces it with a new instance, so a reference a
        /// caller kept from before no longer sees the loaded data.
        /// </summary>
        public TRegCentroCosto Cols { get; set; }
        /// <summary>
        /// Only Listar, Listar_CXCC and Listar_CXCCXE fill this list, and each swaps in a new one.
        /// The single-row lookups leave it as it was.
        /// </summary>
        public List<TRegCentroCosto> ColsList { get; set; }
        /// <summary>
        /// Starts with an empty record and list so callers can set Cols fields before the first
        /// query. Every statement runs on _Transaccion.Conexion, which is inherited from the base
        /// class.
        /// </summary>
        public TCentroCosto(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegCentroCosto();
            ColsList = new List<TRegCentroCosto>();
            // No method clears MsgError after a success, so it can still hold an earlier error
            // after a later call succeeds. The Boolean or -1 result is what actually signals
            // failure.
            MsgError = "";
        }
        /// <summary>
        /// Updates the row whose ID equals Cols.ID and rewrites every other listed column from
        /// Cols. Cols should therefore be fully loaded, for example by ListKey, before fields are
        /// changed and saved. Otherwise unset fields overwrite stored values.
        /// </summary>
        public Boolean Modificar()
        {
            try
            {
                Boolean lRes = true;
                TUpdate vSql = new TUpdate(_Transaccion.Conexion);
                vSql.Table = "Catalogo_Centro_Costo";
                // Empresa and Centro_Costo are rewritten as well. Changing them in Cols moves the
                // row to another company or code while its ID stays the same.
                vSql.SetValue("Empresa", new TValue(Cols.Empresa));
                vSql.SetValue("Centro_Costo", new TValue(Cols.Centro_Costo));
                vSql.SetValue("Nombre", new TValue(Cols.Nombre));
                vSql.SetValue("Padres", new TValue(Cols.Padres));
                vSql.SetValue("Nivel", new TValue(Cols.Nivel));
                vSql.SetValue("Estado", new TValue(Cols.Estado));
                vSql.SetValue("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
                vSql.SetValue("Usuario_Modifica", new TValue(Cols.Usuario_Modifica));
                // This column takes a TGetDate value rather than anything from Cols, so whatever
                // the caller put in Cols.Usuario_Fecha_Actualiza is ignored here.
                vSql.SetValue("Usuario_Fecha_Actualiza", new TGetDate());
                vSql.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                if (!vSql.Execute())
                {
                    // Errors are logged with the method name as the tag and copied into MsgError.
                    // The method then returns false instead of throwing.
                    Metodos.Save_Msg(this, vSql.MSG_Error, "Modificar");
                    MsgError = vSql.MSG_Error;
                    lRes = false;
                }
                return lRes;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Modificar");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Deletes by Cols.ID alone, without checking Cols.Empresa. No other field of Cols affects
        /// which row is removed.
        /// </summary>
        public Boolean Eliminar()
        {
            try
            {
                Boolean lRes = true;
                TDelete vSql = new TDelete(_Transaccion.Conexion);
                vSql.Table = "Catalogo_Centro_Costo";
                vSql.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                if (!vSql.Execute())
                {
                    Metodos.Save_Msg(this, vSql.MSG_Error, "Eliminar");
                    MsgError = vSql.MSG_Error;
                    lRes = false;
                }
                return lRes;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Eliminar");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Deletes every cost center whose Empresa equals Cols.Empresa, whatever its ID. Errors are
        /// logged under the tag "Eliminar", the same tag Eliminar uses.
        /// </summary>
        public Boolean EliminarEmpresa()
        {
            try
            {
                Boolean lRes = true;
                TDelete vSql = new TDelete(_Transaccion.Conexion);
                vSql.Table = "Catalogo_Centro_Costo";
                vSql.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                if (!vSql.Execute())
                {
                    Metodos.Save_Msg(this, vSql.MSG_Error, "Eliminar");
                    MsgError = vSql.MSG_Error;
                    lRes = false;
                }
                return lRes;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Eliminar");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Looks up one cost center by Cols.Empresa and Cols.ID and, on a hit, replaces Cols with
        /// that row. On a miss Cols keeps the caller's values and false is returned.
        /// </summary>
        public Boolean ListKey()
        {
            try
            {
                TQuery vSql = new TQuery(_Transaccion.Conexion);
                vSql.Selected(new TField("A", "Empresa"));
                vSql.Selected(new TField("A", "ID"));
                vSql.Selected(new TField("A", "Centro_Costo"));
                vSql.Selected(new TField("A", "Nombre"));
                vSql.Selected(new TField("A", "Padres"));
                vSql.Selected(new TField("A", "Nivel"));
                vSql.Selected(new TField("A", "Estado"));
                vSql.Selected(new TField("A", "Fecha_Actualizacion"));
                vSql.Selected(new TField("A", "Usuario_Modifica"));
                vSql.Selected(new TField("A", "Usuario_Fecha_Actualiza"));
                // Record_Col always reads Estado_CXCC as text and converts it. Selecting the
                // literal "-1" makes rows taken straight from Catalogo_Centro_Costo come back with
                // Estado_CXCC = -1.
                vSql.Selected(new TValue("-1", "Estado_CXCC"));
                vSql.From(new TFrom("Catalogo_Centro_Costo", "A", true));
                vSql.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                vSql.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                // A failed Open and an empty result both return false. Only MsgError tells them
                // apart: it holds either the query's error text or "No hay datos por mostrar".
                if (vSql.Open())
                {
                    if (vSql.RowCount > 0)
                    {
                        _Eof = false;
                        // The result is added to _Data after Clear(), and Record_Load then maps
                        // only _Data.Tables[0].Rows[0]. If several rows share the same Empresa and
                        // ID, only the first one is loaded.
                        Clear();
                        _Data.Tables.Add(vSql.Data);
                        Record_Load();
                        return true;
                    } else
                    {
                        Metodos.Save_Msg(this, "No se encontró el registro", "ListKey");
                        MsgError = "No hay datos por mostrar";
                        return false;
                    }

                } else
                {
                    Metodos.Save_Msg(this, vSql.MSG_Error, "ListKey");
                    MsgError = vSql.MSG_Error;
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
        /// Same lookup as ListKey, but keyed on the Centro_Costo code instead of ID, with both keys
        /// read from Cols. Messages are logged under the tag "ListKey".
        /// </summary>
        public Boolean ListKeyCentroCosto()
        {
            try
            {
                TQuery vSql = new TQuery(_Transaccion.Conexion);
                vSql.Selected(new TField("A", "Empresa"));
                vSql.Selected(new TField("A", "ID"));
                vSql.Selected(new TField("A", "Centro_Costo"));
                vSql.Selected(new TField("A", "Nombre"));
                vSql.Selected(new TField("A", "Padres"));
                vSql.Selected(new TField("A", "Nivel"));
                vSql.Selected(new TField("A", "Estado"));
                vSql.Selected(new TField("A", "Fecha_Actualizacion"));
                vSql.Selected(new TField("A", "Usuario_Modifica"));
                vSql.Selected(new TField("A", "Usuario_Fecha_Actualiza"));
                vSql.Selected(new TValue("-1", "Estado_CXCC"));
                vSql.From(new TFrom("Catalogo_Centro_Costo", "A", true));
                vSql.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                vSql.Where(new TField("A", "Centro_Costo"), OperadoresFiltros.Igual, new TValue(Cols.Centro_Costo));
                if (vSql.Open())
                {
                    if (vSql.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(vSql.Data);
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
                    Metodos.Save_Msg(this, vSql.MSG_Error, "ListKey");
                    MsgError = vSql.MSG_Error;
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
        /// Finds the link row in Catalogo_x_Centro_Costo for record Cols.Cuenta and cost center
        /// Cols.ID that has Estado = 1 and EsHijo = 1, and loads the joined catalog row into Cols.
        /// </summary>
        public Boolean ListKey_CXCC()
        {
            try
            {
                // The join matches the link row's Centro_Costo column to the catalog's ID, not to
                // the catalog's Centro_Costo code. Because it is a left join, a link row with no
                // catalog match leaves the B columns null. Field<int> then throws on those nulls,
                // and the catch turns that into false.
                TJoin vJoin = new TJoin(TTipoJoin.LeftJoin, "Catalogo_Centro_Costo", "B");
                vJoin.Where(new TField("B", "Empresa"), OperadoresFiltros.Igual, new TField("A", "Empresa"));
                vJoin.Where(new TField("B", "ID"), OperadoresFiltros.Igual, new TField("A", "Centro_Costo"));

                TQuery vSql = new TQuery(_Transaccion.Conexion);
                vSql.Selected(new TField("B", "Empresa"));
                vSql.Selected(new TField("B", "ID"));
                vSql.Selected(new TField("B", "Centro_Costo"));
                vSql.Selected(new TField("B", "Nombre"));
                vSql.Selected(new TField("B", "Padres"));
                vSql.Selected(new TField("B", "Nivel"));
                vSql.Selected(new TField("B", "Estado"));
                vSql.Selected(new TField("B", "Fecha_Actualizacion"));
                vSql.Selected(new TField("B", "Usuario_Modifica"));
                vSql.Selected(new TField("B", "Usuario_Fecha_Actualiza"));
                // Estado_CXCC comes from the link row's Estado, which the filter below fixes at 1.
                vSql.Selected(new TField("A", "Estado", "Estado_CXCC"));
                vSql.From(new TFrom("Catalogo_x_Centro_Costo", "A", true));
                vSql.From(vJoin);
                vSql.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                // Cols.Cuenta is compared with the link table's ID and Cols.ID with its
                // centro_costo column, so both must be set before the call.
                vSql.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(Cols.Cuenta));
                vSql.Where(new TField("A", "centro_costo"), OperadoresFiltros.Igual, new TValue(Cols.ID));
                vSql.Where(new TField("A", "Estado"), OperadoresFiltros.Igual, new TValue(1));
                vSql.Where(new TField("A", "EsHijo"), OperadoresFiltros.Igual, new TValue(1));
                if (vSql.Open())
                {
                    if (vSql.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(vSql.Data);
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
                    Metodos.Save_Msg(this, vSql.MSG_Error, "ListKey");
                    MsgError = vSql.MSG_Error;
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
        /// Inserts a new row from Cols. ID, Fecha_Actualizacion and Usuario_Fecha_Actualiza are not
        /// written, and the new row's ID is not copied back into Cols. It has to be read again, for
        /// example with ListKeyCentroCosto, if it is needed.
        /// </summary>
        public Boolean Guardar()
        {
            try
            {
                Boolean lRes = true;
                TInsert vSql = new TInsert(_Transaccion.Conexion);
                vSql.Table = "Catalogo_Centro_Costo";
                vSql.Into("Empresa", new TValue(Cols.Empresa));
                vSql.Into("Centro_Costo", new TValue(Cols.Centro_Costo));
                vSql.Into("Nombre", new TValue(Cols.Nombre));
                vSql.Into("Padres", new TValue(Cols.Padres));
                vSql.Into("Nivel", new TValue(Cols.Nivel));
                vSql.Into("Estado", new TValue(Cols.Estado));
                vSql.Into("Usuario_Modifica", new TValue(Cols.Usuario_Modifica));
                if (!vSql.Execute())
                {
                    Metodos.Save_Msg(this, vSql.MSG_Error, "Guardar");
                    MsgError = vSql.MSG_Error;
                    lRes = false;
                }
                return lRes;
            } catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Guardar");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Builds a filtered listing of Catalogo_Centro_Costo into ColsList. Each condition is
        /// added only when its ParamFilter field holds a real value, so with none set every row of
        /// the table is returned.
        /// </summary>
        public Boolean Listar(ParamFilter pParam)
        {
            try
            {
                TQuery vSql = new TQuery(_Transaccion.Conexion);
                vSql.Selected(new TField("A", "Empresa"));
                vSql.Selected(new TField("A", "ID"));
                vSql.Selected(new TField("A", "Centro_Costo"));
                vSql.Selected(new TField("A", "Nombre"));
                vSql.Selected(new TField("A", "Padres"));
                vSql.Selected(new TField("A", "Nivel"));
                vSql.Selected(new TField("A", "Estado"));
                vSql.Selected(new TField("A", "Fecha_Actualizacion"));
                vSql.Selected(new TField("A", "Usuario_Modifica"));
                vSql.Selected(new TField("A", "Usuario_Fecha_Actualiza"));
                vSql.Selected(new TValue("-1", "Estado_CXCC"));
                vSql.From(new TFrom("Catalogo_Centro_Costo", "A", true));
                // Example: Empresa = 2, Id = 0, Centro_Costo = -1, Nombre = "" and Estado = -1
                // adds only the Empresa condition. Estado = 0 would add Estado = 0, because -1
                // rather than 0 means "no filter" for Estado and Centro_Costo.
                if (pParam.Empresa > 0)
                {
                    vSql.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                }
                if (pParam.Id > 0)
                {
                    vSql.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(pParam.Id));
                }
                if (pParam.Centro_Costo != -1)
                {
                    vSql.Where(new TField("A", "Centro_Costo"), OperadoresFiltros.Igual, new TValue(pParam.Centro_Costo));
                }
                // Nombre is matched by equality, not as a partial match. Null and the empty string
                // both skip this filter.
                if (pParam.Nombre != null && pParam.Nombre != "")
                {
                    vSql.Where(new TField("A", "Nombre"), OperadoresFiltros.Igual, new TValue(pParam.Nombre));
                }
                if (pParam.Estado > -1)
                {
                    vSql.Where(new TField("A", "Estado"), OperadoresFiltros.Igual, new TValue(pParam.Estado));
                }
                if (vSql.Open())
                {
                    if (vSql.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(vSql.Data);
                        // Record_Load_List maps every returned row, not just the first, and leaves
                        // Cols set to the last row's record.
                        Record_Load_List();
                        return true;
                    }
                    else
                    {
                        // An empty result is not passed to Save_Msg; MsgError is set, and ColsList
                        // and Cols keep their previous contents.
                        MsgError = "No hay datos por mostrar";
                        return false;
                    }

                }
                else
                {
                    Metodos.Save_Msg(this, vSql.MSG_Error, "Listar");
                    MsgError = vSql.MSG_Error;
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
        /// Lists cost centers in one of two shapes, chosen by pParam.Exporta. Both shapes produce
        /// the same column names, so Record_Col can map either into ColsList. Unlike Listar, every
        /// filter here is applied unconditionally, so a zero Id or Dimension still filters on that
        /// value.
        /// </summary>
        public Boolean Listar_CXCC(ParamFilter pParam)
        {
            try
            {
                TQuery vSql = new TQuery(_Transaccion.Conexion);
                TJoin vJoin = new TJoin(TTipoJoin.LeftJoin, "Catalogo_Centro_Costo", "B");
                vJoin.Where(new TField("B", "Empresa"), OperadoresFiltros.Igual, new TField("A", "Empresa"));
                vJoin.Where(new TField("B", "ID"), OperadoresFiltros.Igual, new TField("A", "Centro_Costo"));
                // Without Exporta: the cost centers linked to record pParam.Id with Estado = 1 and
                // EsHijo = 1. Estado_CXCC comes from the link row, and rows are ordered by the
                // link's Centro_Costo column, which holds the catalog ID.
                if (!pParam.Exporta){
                    vSql.Selected(new TField("B", "Empresa"));
                    vSql.Selected(new TField("B", "ID"));
                    vSql.Selected(new TField("B", "Centro_Costo"));
                    vSql.Selected(new TField("B", "Nombre"));
                    vSql.Selected(new TField("B", "Padres"));
                    vSql.Selected(new TField("B", "Nivel"));
                    vSql.Selected(new TField("B", "Estado"));
                    vSql.Selected(new TField("B", "Fecha_Actualizacion"));
                    vSql.Selected(new TField("B", "Usuario_Modifica"));
                    vSql.Selected(new TField("B", "Usuario_Fecha_Actualiza"));
                    vSql.Selected(new TField("A", "Estado", "Estado_CXCC"));
                    vSql.From(new TFrom("Catalogo_x_Centro_Costo", "A", true));
                    vSql.From(vJoin);
                    vSql.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                    // pParam.Id is compared with the link table's ID, the same column that
                    // ListKey_CXCC matches against Cols.Cuenta.
                    vSql.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(pParam.Id));
                    vSql.Where(new TField("A", "Estado"), OperadoresFiltros.Igual, new TValue(1));
                    vSql.Where(new TField("A", "EsHijo"), OperadoresFiltros.Igual, new TValue(1));
                    vSql.OrdenBy(new TField("A", "Centro_Costo"), TipoOrden.Asc);
                } else
                {
                    // With Exporta: every catalog cost center of the company in dimension
                    // pParam.Dimension, ordered by the Centro_Costo code, with Estado_CXCC fixed
                    // at -1 as in ListKey.
                    vSql.Selected(new TField("A", "Empresa"));
                    vSql.Selected(new TField("A", "ID"));
                    vSql.Selected(new TField("A", "Centro_Costo"));
                    vSql.Selected(new TField("A", "Nombre"));
                    vSql.Selected(new TField("A", "Padres"));
                    vSql.Selected(new TField("A", "Nivel"));
                    vSql.Selected(new TField("A", "Estado"));
                    vSql.Selected(new TField("A", "Fecha_Actualizacion"));
                    vSql.Selected(new TField("A", "Usuario_Modifica"));
                    vSql.Selected(new TField("A", "Usuario_Fecha_Actualiza"));
                    vSql.Selected(new TValue("-1", "Estado_CXCC"));
                    vSql.From(new TFrom("Catalogo_Centro_Costo", "A", true));
                    vSql.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                    // Only this branch filters by Dimension_ID; the non-export branch takes no
                    // dimension into account.
                    vSql.Where(new TField("A", "Dimension_ID"), OperadoresFiltros.Igual, new TValue(pParam.Dimension));
                    vSql.OrdenBy(new TField("A", "Centro_Costo"), TipoOrden.Asc);
                }
                if (vSql.Open())
                {
                    if (vSql.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(vSql.Data);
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
                    Metodos.Save_Msg(this, vSql.MSG_Error, "Listar");
                    MsgError = vSql.MSG_Error;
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
        /// Lists every Catalogo_x_Centro_Costo row of pParam.Empresa, with no join and no Estado or
        /// EsHijo filter, unlike Listar_CXCC. Each record holds the link's own ID, with the cost
        /// center ID as text in Centro_Costo.
        /// </summary>
        public Boolean Listar_CXCCXE(ParamFilter pParam)
        {
            try
            {
                TQuery vSql = new TQuery(_Transaccion.Conexion);
                vSql.Selected(new TField("A", "Empresa"));
                vSql.Selected(new TField("A", "ID"));
                // The casts and blank literals make this query fit the column names and types that
                // Record_Col expects. Centro_Costo and Estado_CXCC become varchar, Estado becomes
                // int, and Nombre, Padres and Usuario_Modifica become empty strings.
                // Fecha_Actualizacion is reused for Usuario_Fecha_Actualiza.
                vSql.Selected(new TCast(new TField("A", "Centro_Costo") , TypeField.Varchar, "Centro_Costo"));
                vSql.Selected(new TValue("", "Nombre"));
                vSql.Selected(new TValue("", "Padres"));
                // Nivel is the literal 0, so every record from this listing has Nivel = 0.
                vSql.Selected(new TValue(0, "Nivel"));
                vSql.Selected(new TCast(new TField("A", "Estado"), TypeField.Int, "Estado"));
                vSql.Selected(new TField("A", "Fecha_Actualizacion"));
                vSql.Selected(new TValue("", "Usuario_Modifica"));
                vSql.Selected(new TField("A", "Fecha_Actualizacion", "Usuario_Fecha_Actualiza"));
                // Record_Col parses this text back with Convert.ToInt32, so Estado_CXCC ends up
                // equal to Estado; a link row with Estado 1 gives 1 for both.
                vSql.Selected(new TCast(new TField("A", "Estado"), TypeField.Varchar, "Estado_CXCC"));
                vSql.From(new TFrom("Catalogo_x_Centro_Costo", "A", true));
                vSql.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                vSql.OrdenBy(new TField("A", "Centro_Costo"), TipoOrden.Asc);
                
                if (vSql.Open())
                {
                    if (vSql.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(vSql.Data);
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
                    Metodos.Save_Msg(this, vSql.MSG_Error, "Listar");
                    MsgError = vSql.MSG_Error;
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
        /// Does what ListKeyCentroCosto does, but takes the company and code as arguments instead
        /// of reading them from Cols. Cols is still overwritten on a hit and left alone on a miss,
        /// and messages are logged under this method's own name.
        /// </summary>
        public Boolean BuscarXCentroCostoStr(int pEmpresa, string pCentroCosto)
        {
            try
            {
                TQuery vSql = new TQuery(_Transaccion.Conexion);
                vSql.Selected(new TField("A", "Empresa"));
                vSql.Selected(new TField("A", "ID"));
                vSql.Selected(new TField("A", "Centro_Costo"));
                vSql.Selected(new TField("A", "Nombre"));
                vSql.Selected(new TField("A", "Padres"));
                vSql.Selected(new TField("A", "Nivel"));
                vSql.Selected(new TField("A", "Estado"));
                vSql.Selected(new TField("A", "Fecha_Actualizacion"));
                vSql.Selected(new TField("A", "Usuario_Modifica"));
                vSql.Selected(new TField("A", "Usuario_Fecha_Actualiza"));
                vSql.Selected(new TValue("-1", "Estado_CXCC"));
                vSql.From(new TFrom("Catalogo_Centro_Costo", "A", true));
                vSql.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pEmpresa));
                vSql.Where(new TField("A", "Centro_Costo"), OperadoresFiltros.Igual, new TValue(pCentroCosto));
                if (vSql.Open())
                {
                    if (vSql.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(vSql.Data);
                        Record_Load();
                        return true;
                    }
                    else
                    {
                        Metodos.Save_Msg(this, "No se encontró el registro", "BuscarXCentroCostoStr");
                        MsgError = "No hay datos por mostrar";
                        return false;
                    }

                }
                else
                {
                    Metodos.Save_Msg(this, vSql.MSG_Error, "BuscarXCentroCostoStr");
                    MsgError = vSql.MSG_Error;
                    return false;
                }
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "BuscarXCentroCostoStr");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Replaces ColsList with the rows, so a listing holds only its own rows.
        /// </summary>
        private void Record_Load_List()
        {
            ColsList = new List<TRegCentroCosto>();
            // Record_Col builds a new record for each row, so every list entry is a separate
            // object. As a side effect Cols is left pointing at the same object as the last entry
            // in ColsList.
            foreach (System.Data.DataRow Item in _Data.Tables[0].Rows)
            {
                TRegCentroCosto vCol = Record_Col(Item);
                ColsList.Add(vCol);
            }
        }
        /// <summary>
        /// Maps only the first row of _Data.Tables[0]. Every caller checks RowCount &gt; 0 first;
        /// without rows, Rows[0] would throw.
        /// </summary>
        private void Record_Load()
        {
            Cols = new TRegCentroCosto();
            // Record_Col sets Cols itself and returns that same object, so after this line Cols is
            // the record built from the row.
            Cols = Record_Col(_Data.Tables[0].Rows[0]);
        }
        /// <summary>
        /// Builds a new record from one row and stores it in Cols before returning it, so every
        /// call replaces Cols. Field&lt;int&gt; and Field&lt;DateTime&gt; throw
        /// InvalidCastException on a database null, while Field&lt;string&gt; returns null. Any
        /// such throw reaches the caller's catch and becomes a false result.
        /// </summary>
        private TRegCentroCosto Record_Col(System.Data.DataRow pItem)
        {
            Cols = new TRegCentroCosto();
            Cols.Empresa = pItem.Field<int>("Empresa");
            Cols.ID = pItem.Field<int>("ID");
            Cols.Centro_Costo = pItem.Field<string>("Centro_Costo");
            Cols.Nombre = pItem.Field<string>("Nombre");
            Cols.Padres = pItem.Field<string>("Padres");
            Cols.Nivel = pItem.Field<int>("Nivel");
            Cols.Estado = pItem.Field<int>("Estado");
            Cols.Fecha_Actualizacion = pItem.Field<DateTime>("Fecha_Actualizacion");
            Cols.Usuario_Modifica = pItem.Field<string>("Usuario_Modifica");
            Cols.Usuario_Fecha_Actualiza = pItem.Field<DateTime>("Usuario_Fecha_Actualiza");
            // Estado_CXCC is always read as text and parsed. "-1" becomes -1, a null string
            // becomes 0, and text that is not a number throws FormatException.
            Cols.Estado_CXCC = Convert.ToInt32(pItem.Field<string>("Estado_CXCC"));
            return Cols;
        }
        /// <summary>
        /// Runs the stored procedure PL_Consecutivo and returns the integer in the first column of
        /// its first row, or -1 on any failure. The result table is also kept in _Data under the
        /// name "Consecutivo", and Cols is not touched.
        /// </summary>
        public Int32 Next_Identity()
        {
            try
            {
                Int32 lRes = -1;
                TStoreProcedure vSp = new TStoreProcedure(_Transaccion.Conexion);
                vSp.ResultData = true;
                vSp.SpName = "PL_Consecutivo";
                if (vSp.Execute())
                {
                    vSp.Data.TableName = "Consecutivo";
                    // DataTableCollection.Add throws DuplicateNameException when a table with the
                    // same name is already present. Removing any earlier "Consecutivo" table first
                    // lets this method be called repeatedly on one instance.
                    if (_Data.Tables.Contains("Consecutivo")) _Data.Tables.Remove("Consecutivo");
                    _Data.Tables.Add(vSp.Data);
                    // An empty result makes Rows[0] throw, and a null or non-int first column
                    // makes Field<int> throw. Either way the catch returns -1.
                    lRes = vSp.Data.Rows[0].Field<int>(0);
                } else
                {
                    // A failed Execute sets MsgError but, unlike the catch path, is not passed to
                    // Save_Msg.
                    MsgError = vSp.MSG_Error;
                    lRes = -1;
                }
                return lRes;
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
