/*
 * Reads and writes rows of the Catalogo_RestriccionFAS table, keyed by company, user, role and
 * account, through the query builders of the data-access layer and the connection held in
 * _Transaccion. Cols is the shared working record: Guardar and Eliminar take their values from it,
 * and ListKey refills it from the row it finds. Listar and ListarRestricciones fill ColsList
 * instead. Every query result first goes into _Data and is then turned into records by Record_Col.
 * Each method returns false rather than throwing, leaving the reason in MsgError and, on most
 * failure paths, in the log written by Metodos.Save_Msg.
 */
using System;
using System.Collections.Generic;
using System.Data;

using WELVAVEX.AccesoDatos;
using WELVAVEX.Mensajes;
using WELVAVEX.AccesoTablas;

namespace WELVAVEX.Contabilidad
{
    public class TCatalogoRestriccionFAS : TManagerTable
    {
        /// <summary>
        /// Current record, whose key Guardar, Eliminar and ListKey use. Every call of Record_Col
        /// overwrites it, so after a list load it holds the last row converted.
        /// </summary>
        public TRegCatalogoRestriccionFAS Cols { get; set; }
        /// <summary>
        /// Records from the latest successful Listar or ListarRestricciones. A query that finds no
        /// rows or fails returns before reloading, so the previous list stays in place.
        /// </summary>
        public List<TRegCatalogoRestriccionFAS> ColsList { get; set; }

        public TCatalogoRestriccionFAS(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegCatalogoRestriccionFAS();
            ColsList = new List<TRegCatalogoRestriccionFAS>();
            MsgError = "";
        }

        public bool Eliminar()
        {
            try
            {
                bool tplSalida = true;

                TDelete vDelete = new TDelete(_Transaccion.Conexion);
                vDelete.Table = "Catalogo_RestriccionFAS";
                // Each of the four key columns of Cols filters the delete, so the full key
                // identifies the row to remove.
                vDelete.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                vDelete.Where(new TField("Usuario_Id"), OperadoresFiltros.Igual, new TValue(Cols.Usuario_Id));
                vDelete.Where(new TField("Rol_Id"), OperadoresFiltros.Igual, new TValue(Cols.Rol_Id));
                vDelete.Where(new TField("Cuenta"), OperadoresFiltros.Igual, new TValue(Cols.Cuenta));

                // Returns true unless Execute reports failure or throws; whether any row actually
                // matched is not checked here.
                if (!vDelete.Execute())
                {
                    Metodos.Save_Msg(this, vDelete.MSG_Error, "Eliminar");
                    MsgError = vDelete.MSG_Error;
                    tplSalida = false;
                }

                return tplSalida;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Eliminar");
                MsgError = ex.Message;

                return false;
            }
        }
        public bool ListKey()
        {
            try
            {

                TQuery Q = new TQuery(_Transaccion.Conexion);
                Q.Selected(new TField("A", "Empresa"));
                Q.Selected(new TField("A", "Usuario_Id"));
                Q.Selected(new TField("A", "Rol_Id"));
                Q.Selected(new TField("A", "Cuenta"));

                Q.From(new TFrom("Catalogo_RestriccionFAS", "A", true));

                Q.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                Q.Where(new TField("A", "Usuario_Id"), OperadoresFiltros.Igual, new TValue(Cols.Usuario_Id));
                Q.Where(new TField("A", "Rol_Id"), OperadoresFiltros.Igual, new TValue(Cols.Rol_Id));
                Q.Where(new TField("A", "Cuenta"), OperadoresFiltros.Igual, new TValue(Cols.Cuenta));

                // Open returning false means the query failed. RowCount 0 means it ran but found
                // no row with this key, which is logged with a different text from the one put in
                // MsgError.
                if (Q.Open())
                {
                    if (Q.RowCount > 0)
                    {
                        this._Eof = false;
                        this.Clear();
                        // Record_Load and Record_Load_List read only _Data.Tables[0], so the fresh
                        // result is added after Clear.
                        _Data.Tables.Add(Q.Data);
                        // Only the first returned row is loaded, into Cols.
                        Record_Load();
                        return true;
                    }

                    Metodos.Save_Msg(this, "No se encontró el registro", "ListKey");
                    MsgError = "No hay datos por mostrar";
                    return false;
                }

                Metodos.Save_Msg(this, Q.MSG_Error, "ListKey");
                MsgError = Q.MSG_Error;
                return false;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "ListKey");
                MsgError = ex.Message;

                return false;
            }
        }
        /// <summary>
        /// Inserts Cols as a new row, writing only the four key columns; Nombre is not stored.
        /// </summary>
        public bool Guardar()
        {
            try
            {
                bool tplSalida = true;

                TInsert vInsert = new TInsert(_Transaccion.Conexion);
                vInsert.Table = "Catalogo_RestriccionFAS";

                vInsert.Into("Empresa", new TValue(Cols.Empresa));
                vInsert.Into("Usuario_Id", new TValue(Cols.Usuario_Id));
                vInsert.Into("Rol_Id", new TValue(Cols.Rol_Id));
                vInsert.Into("Cuenta", new TValue(Cols.Cuenta));

                if (!vInsert.Execute())
                {
                    Metodos.Save_Msg(this, vInsert.MSG_Error, "Guardar");
                    MsgError = vInsert.MSG_Error;
                    tplSalida = false;
                }

                return tplSalida;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Guardar");
                MsgError = ex.Message;
                return false;
            }
        }
        public bool Listar(ParamFilter pParam)
        {
            try
            {

                TQuery Q = new TQuery(_Transaccion.Conexion);
                Q.Selected(new TField("A", "Empresa"));
                Q.Selected(new TField("A", "Usuario_Id"));
                Q.Selected(new TField("A", "Rol_Id"));
                Q.Selected(new TField("A", "Cuenta"));

                Q.From(new TFrom("Catalogo_RestriccionFAS", "A", true));

                // A filter is added only for a positive value, so zero ids and an empty Cuenta
                // list the whole table. For example, Empresa 3 with every other value zero filters
                // by company alone.
                if (pParam.Empresa > 0)
                {
                    Q.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                }

                if(pParam.Usuario_Id > 0)
                {
                    Q.Where(new TField("A", "Usuario_Id"), OperadoresFiltros.Igual, new TValue(pParam.Usuario_Id));
                }

                if (pParam.Rol_Id > 0)
                {
                    Q.Where(new TField("A", "Rol_Id"), OperadoresFiltros.Igual, new TValue(pParam.Rol_Id));
                }

                // Cuenta arrives as text. Null, empty or "0" adds no filter, while non-numeric
                // text makes int.Parse throw, which the catch turns into a false return with the
                // parse message in MsgError.
                if (pParam.Cuenta != null && pParam.Cuenta != "")
                {
                    if (int.Parse(pParam.Cuenta) > 0)
                    {
                        Q.Where(new TField("A", "Cuenta"), OperadoresFiltros.Igual, new TValue(int.Parse(pParam.Cuenta)));
                    }
                }

                if (Q.Open())
                {
                    if (Q.RowCount > 0)
                    {
                        this._Eof = false;
                        this.Clear();
                        _Data.Tables.Add(Q.Data);
                        // The rows replace what ColsList held before.
                        Record_Load_List();
                        return true;
                    }
                    // Unlike ListKey, finding no rows is not written to the log here.
                    MsgError = "No hay datos por mostrar";
                    return false;
                }

                Metodos.Save_Msg(this, Q.MSG_Error, "Listar");
                MsgError = Q.MSG_Error;
                return false;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "Listar");
                MsgError = ex.Message;

                return false;
            }
        }
        /// <summary>
        /// Lists one user's restrictions on one account in one company, across all roles, adding
        /// the account's name from Catalogo.
        /// </summary>
        public bool ListarRestricciones(int pEmpresa, Int16 pUsuario_Id, int pCuenta)
        {
            try
            {

                TQuery Q = new TQuery(_Transaccion.Conexion);

                // A left join keeps restriction rows whose account has no Catalogo entry for the
                // same company. For those rows the B columns come back as DBNull, and Nombre is
                // read as null.
                TJoin J = new TJoin(TTipoJoin.LeftJoin, "Catalogo", "B");
                J.Where(new TField("B", "id"), OperadoresFiltros.Igual, new TField("A", "Cuenta"));
                J.Where(new TField("B", "Empresa"), OperadoresFiltros.Igual, new TField("A", "Empresa"));

                Q.Selected(new TField("A", "Empresa"));
                Q.Selected(new TField("A", "Usuario_Id"));
                Q.Selected(new TField("A", "Rol_Id"));
                Q.Selected(new TField("A", "Cuenta"));
                // Record_Col fills Nombre only when the result has a column of that name, and this
                // is the only query here that passes Nombre to a selected field.
                Q.Selected(new TField("B", "Cuenta", "Nombre"));

                Q.From(new TFrom("Catalogo_RestriccionFAS", "A", true));
                Q.From(J);

                Q.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pEmpresa));
                Q.Where(new TField("A", "Usuario_Id"), OperadoresFiltros.Igual, new TValue(pUsuario_Id));
                Q.Where(new TField("A", "Cuenta"), OperadoresFiltros.Igual, new TValue(pCuenta));

                if (Q.Open())
                {
                    if (Q.RowCount > 0)
                    {
                        this._Eof = false;
                        this.Clear();
                        _Data.Tables.Add(Q.Data);
                        Record_Load_List();
                        return true;
                    }
                    MsgError = "No hay datos por mostrar";
                    return false;
                }

                Metodos.Save_Msg(this, Q.MSG_Error, "ListarRestricciones");
                MsgError = Q.MSG_Error;
                return false;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "ListarRestricciones");
                MsgError = ex.Message;

                return false;
            }
        }

        /// <summary>
        /// Converts every row of the loaded table into a record of a new ColsList.
        /// </summary>
        private void Record_Load_List()
        {
            // A new list is created rather than cleared, so a list a caller took from ColsList
            // earlier keeps its records.
            ColsList = new List<TRegCatalogoRestriccionFAS>();
            foreach (System.Data.DataRow row in _Data.Tables[0].Rows)
            {

                // Record_Col also assigns each converted row to Cols, so Cols ends as the table's
                // last row.
                TRegCatalogoRestriccionFAS fila = Record_Col(row);

                ColsList.Add(fila);
            }
        }
        private void Record_Load()
        {
            Cols = new TRegCatalogoRestriccionFAS();
            Cols = Record_Col(_Data.Tables[0].Rows[0]);
        }
        private TRegCatalogoRestriccionFAS Record_Col(System.Data.DataRow pItem)
        {
            // A fresh record is built on every call, so list entries are distinct objects, not one
            // shared instance.
            Cols = new TRegCatalogoRestriccionFAS();

            // Field<T> needs the exact column type: Empresa and Cuenta as int, and the two ids as
            // Int16. A type mismatch, or a null in any of these columns, throws; the calling
            // method's catch then returns false.
            Cols.Empresa = pItem.Field<int>("Empresa");
            Cols.Usuario_Id = pItem.Field<Int16>("Usuario_Id");
            Cols.Rol_Id = pItem.Field<Int16>("Rol_Id");
            Cols.Cuenta = pItem.Field<int>("Cuenta");
            // Queries without a Nombre column give an empty string, while a null from the left
            // join stays null.
            Cols.Nombre = pItem.Table.Columns.Contains("Nombre") ? pItem.Field<string>("Nombre") : "";

            return Cols;
        }
    }
}
