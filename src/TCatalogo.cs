/*
 * Keeps the Catalogo table in step with a record held in memory. TCatalogo builds select, insert,
 * update, delete and stored-procedure calls with the WELVAVEX.AccesoDatos builders, on the
 * connection of the inherited transaction, from the values held in Cols. Read methods add the
 * query result to the inherited _Data set and turn its rows into TRegCatalogo objects through
 * Record_Col: single-key lookups fill Cols, and list queries fill ColsList. Each public database
 * method reports failure through MsgError and Save_Msg, and returns false (or -1 for
 * Next_Identity) instead of throwing. Record_Col writes straight into Cols, so any read replaces
 * the keys and values that later writes use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using WELVAVEX.AccesoTablas;
using WELVAVEX.AccesoDatos;
using static WELVAVEX.AccesoDatos.TQuery;
namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Table manager for Catalogo. The shown code uses the base class for _Transaccion, _Data,
    /// _Eof, Clear and MsgError. Callers fill Cols, call one method, check its bool result, and
    /// read MsgError when the result is false.
    /// </summary>
    public class TCatalogo:TManagerTable
    {
        /// <summary>
        /// Shared input and output record. The update and delete methods, ListKey and ListKeyCuenta
        /// read their keys and values from it. Record_Col replaces it on every row it converts, so
        /// after a list query it holds the last row.
        /// </summary>
        public TRegCatalogo Cols  { get; set; }

        /// <summary>
        /// Result of the list queries. Record_Load_List rebuilds it, and the single-key lookups
        /// leave it unchanged, so it can still hold an earlier list after ListKey.
        /// </summary>
        public  List<TRegCatalogo> ColsList { get; set; }

        /// <summary>
        /// Starts with an empty record, an empty list and an empty MsgError. Callers can therefore
        /// set Cols fields and read ColsList or MsgError before any query runs.
        /// </summary>
        public TCatalogo(Acceso_Generico pConexion):base(pConexion) {
            this.Cols = new TRegCatalogo();
            this.ColsList = new List<TRegCatalogo>();
            this.MsgError = "";
        }

        /// <summary>
        /// Sets Saldo_00 to the single value Cols.Saldo_00 on every Catalogo row of Cols.Empresa
        /// whose Tipo is an id returned by the subquery. Each matching account gets the same
        /// number; none of them is added to. Returns false and fills MsgError when Execute fails or
        /// throws.
        /// </summary>
        public bool ActualizaCuentasIngresosGastos()
        {
            try
            {
                bool Resp = true;
                // Subquery of SubTipos_Cuentas ids. It is built first because the update below
                // uses it as the right side of its IN filter.
                var selBal = new WELVAVEX.AccesoDatos.TQuery(this._Transaccion.Conexion);
                selBal.Selected(new WELVAVEX.AccesoDatos.TField("A", "id"));
                selBal.From(new WELVAVEX.AccesoDatos.TFrom("SubTipos_Cuentas", "A", true));
                // Both the subquery and the update filter on Cols.Empresa. This keeps the chosen
                // sub-types and the changed accounts within one Empresa.
                selBal.Where(new WELVAVEX.AccesoDatos.TField("A", "Empresa"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(this.Cols.Empresa));
                selBal.Where(new WELVAVEX.AccesoDatos.TField("A", "Tipo"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.In, new WELVAVEX.AccesoDatos.TConjunto("3,4,6,7,8"));

                var upBuild = new WELVAVEX.AccesoDatos.TUpdate(this._Transaccion.Conexion);
                upBuild.Table = "Catalogo";
                upBuild.SetValue("Saldo_00", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_00));
                upBuild.Where(new WELVAVEX.AccesoDatos.TField("Empresa"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(this.Cols.Empresa));
                // A null value together with selBal makes the builder compare Tipo against the
                // subquery instead of a literal list.
                upBuild.Where(new WELVAVEX.AccesoDatos.TField("Tipo"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.In, null, selBal);
                // Success is taken from Execute alone. An update that matches no rows is treated
                // the same as one that changes many.
                if (!upBuild.Execute())
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, upBuild.MSG_Error, "ActualizaCuentasIngresosGastos");
                    this.MsgError = upBuild.MSG_Error;
                    Resp = false;
                }
                return Resp;
            }
            catch (Exception e)
            {
                // Exceptions are logged under this method's label and copied to MsgError. The
                // caller sees false either way, so a failed Execute and a thrown exception can
                // only be told apart from the log.
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "ActualizaCuentasIngresosGastos");
                this.MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Adds Cols.Total to the stored Saldo_00 of the row whose ID is Cols.ID. The sum is done
        /// by the database, so the stored value is read and raised in one statement. Example:
        /// stored 1000 and Total 250.5 give 1250.5.
        /// </summary>
        public bool ActualizaUtilidad()
        {
            try
            {
                bool Resp = true;
                var upBuild = new WELVAVEX.AccesoDatos.TUpdate(this._Transaccion.Conexion);
                upBuild.Table = "Catalogo";
                // The amount goes into the SQL text itself, not a parameter. InvariantCulture
                // makes it print with a dot, so 250.5 becomes "Saldo_00 + 250.5" even under a
                // culture that writes decimal commas. A negative Total such as -40 yields
                // "Saldo_00 + -40".
                upBuild.SetValue("Saldo_00", new WELVAVEX.AccesoDatos.TField("", String.Format(System.Globalization.CultureInfo.InvariantCulture, "Saldo_00 + {0}", this.Cols.Total)));
                // Only ID picks the row here; Empresa is not part of the filter, unlike the other
                // update methods.
                upBuild.Where(new WELVAVEX.AccesoDatos.TField("ID"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(this.Cols.ID));
                if (!upBuild.Execute())
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, upBuild.MSG_Error, "ActualizaUtilidad");
                    this.MsgError = upBuild.MSG_Error;
                    Resp = false;
                }
                return Resp;
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "ActualizaUtilidad");
                this.MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns true when no Catalogo row of pEmpresa has a Padres value equal to pPadres plus
        /// this account's padded ID. In other words, it tests that nothing is stored directly under
        /// the account. Nothing is loaded into _Data or Cols.
        /// </summary>
        public bool CuentaDetalle(int pEmpresa, int pCuentaId, string pPadres)
        {
            try
            {
                // IDs are padded to six digits with leading zeros and appended to the parent path.
                // Example: pPadres "000001" and pCuentaId 42 give "000001000042". An ID longer
                // than six digits is appended unchanged.
                string PadresDet = pPadres + pCuentaId.ToString().PadLeft(6, '0');
               
                var selBuild = new WELVAVEX.AccesoDatos.TQuery(this._Transaccion.Conexion);
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "ID"));
                selBuild.From(new WELVAVEX.AccesoDatos.TFrom("Catalogo", "A", true));
                selBuild.Where(new WELVAVEX.AccesoDatos.TField("A", "Empresa"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(pEmpresa));
                selBuild.Where(new WELVAVEX.AccesoDatos.TField("A", "Padres"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(PadresDet));
                // The query is run only to count rows; its result is not added to _Data.
                if (selBuild.Open())
                {
                    // Zero matches is the success case.
                    if (selBuild.RowCount == 0)
                    {
                        return true;
                    }
                    else
                    {
                        // Rows were found, so the answer is false with an empty MsgError. A query
                        // failure also returns false, but with MsgError filled, so callers need
                        // MsgError to tell the two cases apart.
                        this.MsgError = "";
                        return false;
                    }
        
                }
                else
                {
                    // Log entries from this method carry the label "Listar", not the method name.
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, selBuild.MSG_Error, "Listar");
                    this.MsgError = selBuild.MSG_Error;
                    return false;
                }
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Listar");
                this.MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Lists the active accounts of Cols.Empresa whose sub-type row has a Tipo in the given set
        /// and whose twelve monthly balances do not sum to zero. The list goes into ColsList,
        /// ordered by Cuenta. No row yields false with "No hay datos por mostrar" in MsgError.
        /// </summary>
        public bool CuentasIngresosGastos()
        {
            try
            {
                // Inner join, so accounts without a matching SubTipos_Cuentas row are dropped. The
                // join pairs Catalogo.Tipo with the sub-type's ID within the same Empresa.
                var joinBuild = new TJoin(TTipoJoin.Inner, "SubTipos_Cuentas", "B");
                joinBuild.Where(new TField("A", "Empresa"), TStandarQuery.OperadoresFiltros.Igual, new TField("B", "Empresa"));
                joinBuild.Where(new TField("A", "Tipo"), TStandarQuery.OperadoresFiltros.Igual, new TField("B", "ID"));
                // The Estado = 1 test sits in the join condition. With an inner join this drops
                // inactive accounts just as a WHERE clause would.
                joinBuild.Where(new TField("A", "Estado"), TStandarQuery.OperadoresFiltros.Igual, new TValue(1));

                var selBuild = new WELVAVEX.AccesoDatos.TQuery(this._Transaccion.Conexion);
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Empresa"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "ID"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Cuenta"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Nombre"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Padres"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Tipo"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Nivel"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_00"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_01"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_02"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_03"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_04"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_05"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_06"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_07"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_08"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_09"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_10"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_11"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_12"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Estado"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Fecha_Actualizacion"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "CuentaSAP"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Usuario_Modifica"));
                selBuild.From(new WELVAVEX.AccesoDatos.TFrom("Catalogo", "A", true));
                // Usuario_Fecha_Actualiza is not in the column list, so Record_Col fills it with
                // its 1900-01-01 default for these rows.
                selBuild.From(joinBuild);

                selBuild.Where(new WELVAVEX.AccesoDatos.TField("A", "Empresa"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(this.Cols.Empresa));
                // The set filter applies to B.Tipo, the sub-type's own Tipo column. A.Tipo is the
                // sub-type's ID.
                selBuild.Where(new WELVAVEX.AccesoDatos.TField("B", "Tipo"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.In, new WELVAVEX.AccesoDatos.TConjunto("3,4,6,7,8"));
                // A raw expression with an empty alias. Saldo_00 is left out, so an account whose
                // only nonzero balance is Saldo_00 is excluded. Example: monthly balances 100 and
                // -100 sum to 0 and the row is dropped.
                selBuild.Where(new WELVAVEX.AccesoDatos.TField("", "(Saldo_01+Saldo_02+Saldo_03+Saldo_04+Saldo_05+Saldo_06+Saldo_07+Saldo_08+Saldo_09+Saldo_10+Saldo_11+Saldo_12)"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Diferente, new WELVAVEX.AccesoDatos.TValue(0));

                // Ascending Cuenta order is the order ColsList receives.
                selBuild.OrdenBy(new WELVAVEX.AccesoDatos.TField("A", "Cuenta"), WELVAVEX.AccesoDatos.TQuery.TipoOrden.Asc);
                if (selBuild.Open())
                {
                    // An empty result is reported through MsgError without a log entry. Only query
                    // failures and exceptions are logged.
                    if (selBuild.RowCount > 0)
                    {
                        // The list methods follow the same order of steps: mark data present,
                        // clear, add the fresh result, then convert it. Record_Load_List reads
                        // table 0, so the new table has to be added after Clear.
                        this._Eof = false;
                        this.Clear();
                        this._Data.Tables.Add(selBuild.Data);
                        this.Record_Load_List();
                        return true;
                    }
                    this.MsgError = "No hay datos por mostrar";
                    return false;
                }
                else
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, selBuild.MSG_Error, "Listar");
                    this.MsgError = selBuild.MSG_Error;
                    return false;
                }
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Listar");
                this.MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Overwrites every stored column of the row matching Cols.Empresa and Cols.ID with the
        /// values in Cols. Any Cols field the caller did not set (for example after a fresh
        /// TRegCatalogo) is written as its default. ID itself is not changed.
        /// </summary>
        public bool Modificar()
        {
            try
            {
                bool Resp = true;
                var upBuild = new WELVAVEX.AccesoDatos.TUpdate(this._Transaccion.Conexion);
                upBuild.Table = "Catalogo";
                // Empresa is also in the filter, so setting it here writes the same value back.
                upBuild.SetValue("Empresa", new WELVAVEX.AccesoDatos.TValue(this.Cols.Empresa));
                upBuild.SetValue("Cuenta", new WELVAVEX.AccesoDatos.TValue(this.Cols.Cuenta));
                upBuild.SetValue("Nombre", new WELVAVEX.AccesoDatos.TValue(this.Cols.Nombre));
                upBuild.SetValue("Padres", new WELVAVEX.AccesoDatos.TValue(this.Cols.Padres));
                upBuild.SetValue("Tipo", new WELVAVEX.AccesoDatos.TValue(this.Cols.Tipo));
                upBuild.SetValue("Nivel", new WELVAVEX.AccesoDatos.TValue(this.Cols.Nivel));
                upBuild.SetValue("Saldo_00", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_00));
                upBuild.SetValue("Saldo_01", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_01));
                upBuild.SetValue("Saldo_02", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_02));
                upBuild.SetValue("Saldo_03", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_03));
                upBuild.SetValue("Saldo_04", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_04));
                upBuild.SetValue("Saldo_05", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_05));
                upBuild.SetValue("Saldo_06", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_06));
                upBuild.SetValue("Saldo_07", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_07));
                upBuild.SetValue("Saldo_08", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_08));
                upBuild.SetValue("Saldo_09", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_09));
                upBuild.SetValue("Saldo_10", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_10));
                upBuild.SetValue("Saldo_11", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_11));
                upBuild.SetValue("Saldo_12", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_12));
                upBuild.SetValue("Estado", new WELVAVEX.AccesoDatos.TValue(this.Cols.Estado));
                // Fecha_Actualizacion comes from Cols here, whereas Guardar stamps it with
                // TGetDate.
                upBuild.SetValue("Fecha_Actualizacion", new WELVAVEX.AccesoDatos.TValue(this.Cols.Fecha_Actualizacion));
                upBuild.SetValue("CuentaSAP", new WELVAVEX.AccesoDatos.TValue(this.Cols.CuentaSAP));
                upBuild.SetValue("Usuario_Modifica", new WELVAVEX.AccesoDatos.TValue(this.Cols.Usuario_Modifica));
                // The modification stamp uses TGetDate instead of a value from Cols. This is the
                // same in every update method that records Usuario_Modifica.
                upBuild.SetValue("Usuario_Fecha_Actualiza", new WELVAVEX.AccesoDatos.TGetDate());

                upBuild.Where(new WELVAVEX.AccesoDatos.TField("Empresa"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(this.Cols.Empresa));
                // Empresa and ID together choose the single row to change.
                upBuild.Where(new WELVAVEX.AccesoDatos.TField("ID"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(this.Cols.ID));

                if (!upBuild.Execute())
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, upBuild.MSG_Error, "Modificar");
                    this.MsgError = upBuild.MSG_Error;
                    Resp = false;
                }
                return Resp;
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Modificar");
                this.MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Runs one of two updates, chosen by Cols.CambiaTipo. When it is true, only Tipo changes,
        /// on every row of Cols.Empresa whose Cuenta matches Cols.Cuenta through LIKE. When it is
        /// false, Nombre, Estado and CuentaSAP change on the row with ID Cols.ID. Both branches
        /// also write the modifying user and the stamp.
        /// </summary>
        public bool ModificarCatTipo()
        {
            try
            {
                bool Resp = true;
                var upBuild = new WELVAVEX.AccesoDatos.TUpdate(this._Transaccion.Conexion);
                upBuild.Table = "Catalogo";
                // The same flag is tested again below to pick the matching filter. The value
                // columns and the filter must change together if either branch is edited.
                if (this.Cols.CambiaTipo)
                {
                    upBuild.SetValue("Tipo", new WELVAVEX.AccesoDatos.TValue(this.Cols.Tipo));
                }
                else
                {
                    // In this branch Tipo is left as stored, so a type change and a rename need
                    // two calls.
                    upBuild.SetValue("Nombre", new WELVAVEX.AccesoDatos.TValue(this.Cols.Nombre));
                    upBuild.SetValue("Estado", new WELVAVEX.AccesoDatos.TValue(this.Cols.Estado));
                    upBuild.SetValue("CuentaSAP", new WELVAVEX.AccesoDatos.TValue(this.Cols.CuentaSAP));
                }
                upBuild.SetValue("Usuario_Modifica", new WELVAVEX.AccesoDatos.TValue(this.Cols.Usuario_Modifica));
                upBuild.SetValue("Usuario_Fecha_Actualiza", new WELVAVEX.AccesoDatos.TGetDate());

                upBuild.Where(new WELVAVEX.AccesoDatos.TField("Empresa"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(this.Cols.Empresa));
                if (this.Cols.CambiaTipo)
                {
                    // Cols.Cuenta is passed as a LIKE operand through TConjunto, so the number of
                    // rows changed depends on that text and on how TConjunto renders it. It can be
                    // more than one.
                    upBuild.Where(new WELVAVEX.AccesoDatos.TField("Cuenta"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Like, new WELVAVEX.AccesoDatos.TConjunto(this.Cols.Cuenta));
                }
                else
                {
                    // Without CambiaTipo the update is limited to the one row identified by ID
                    // within Empresa.
                    upBuild.Where(new WELVAVEX.AccesoDatos.TField("ID"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(this.Cols.ID));
                }
                if (!upBuild.Execute())
                {
                    // Logged under the label "Modificar".
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, upBuild.MSG_Error, "Modificar");
                    this.MsgError = upBuild.MSG_Error;
                    Resp = false;
                }
                return Resp;
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Modificar");
                this.MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Replaces one monthly balance of the row with Cols.Empresa and Cols.ID with pMonto. It
        /// does not add to the old value. Example: pMes 7 and pMonto 1500 set Saldo_07 to 1500.
        /// Saldo_00 cannot be reached through this method.
        /// </summary>
        public bool ModificarMontoCuenta(int pMes, decimal pMonto)
        {
            try
            {
                bool Resp = true;
                var upBuild = new WELVAVEX.AccesoDatos.TUpdate(this._Transaccion.Conexion);
                upBuild.Table = "Catalogo";
                // Each month number maps to one column. A pMes outside 1 to 12 adds no column to
                // the update, and the call still goes on to Execute.
                if (pMes == 1)
                {       
                    upBuild.SetValue("Saldo_01", new WELVAVEX.AccesoDatos.TValue(pMonto));
                }
                if (pMes == 2)
                {
                    upBuild.SetValue("Saldo_02", new WELVAVEX.AccesoDatos.TValue(pMonto));
                }
                if (pMes == 3)
                {
                    upBuild.SetValue("Saldo_03", new WELVAVEX.AccesoDatos.TValue(pMonto)); 
                }
                if (pMes == 4)
                {
                    upBuild.SetValue("Saldo_04", new WELVAVEX.AccesoDatos.TValue(pMonto)); 
                }
                if (pMes == 5)
                {
                    upBuild.SetValue("Saldo_05", new WELVAVEX.AccesoDatos.TValue(pMonto)); 
                }
                if (pMes == 6)
                {
                    upBuild.SetValue("Saldo_06", new WELVAVEX.AccesoDatos.TValue(pMonto)); 
                }
                if (pMes == 7)
                {
                    upBuild.SetValue("Saldo_07", new WELVAVEX.AccesoDatos.TValue(pMonto)); 
                }
                if (pMes == 8)
                {
                    upBuild.SetValue("Saldo_08", new WELVAVEX.AccesoDatos.TValue(pMonto)); 
                }
                if (pMes == 9)
                {
                    upBuild.SetValue("Saldo_09", new WELVAVEX.AccesoDatos.TValue(pMonto)); 
                }
                if (pMes == 10)
                {
                    upBuild.SetValue("Saldo_10", new WELVAVEX.AccesoDatos.TValue(pMonto)); 
                }
                if (pMes == 11)
                {
                    upBuild.SetValue("Saldo_11", new WELVAVEX.AccesoDatos.TValue(pMonto)); 
                }
                if (pMes == 12)
                {
                    upBuild.SetValue("Saldo_12", new WELVAVEX.AccesoDatos.TValue(pMonto)); 
                }

                // Empresa and ID select the row, as in Modificar.
                upBuild.Where(new WELVAVEX.AccesoDatos.TField("Empresa"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(this.Cols.Empresa));
                upBuild.Where(new WELVAVEX.AccesoDatos.TField("ID"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(this.Cols.ID));
                if (!upBuild.Execute())
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, upBuild.MSG_Error, "ModificarMontoCuenta");
                    this.MsgError = upBuild.MSG_Error;
                    Resp = false;
                }
                return Resp;
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "ModificarMontoCuenta");
                this.MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Only records who touched the row, with the TGetDate stamp, for the row with Cols.Empresa
        /// and Cols.ID. No account data changes. Log entries use the label "Modificar".
        /// </summary>
        public bool ModificarUsuario()
        {
            try
            {
                bool Resp = true;
                var upBuild = new WELVAVEX.AccesoDatos.TUpdate(this._Transaccion.Conexion);
                upBuild.Table = "Catalogo";
                upBuild.SetValue("Usuario_Modifica", new WELVAVEX.AccesoDatos.TValue(this.Cols.Usuario_Modifica));
                upBuild.SetValue("Usuario_Fecha_Actualiza", new WELVAVEX.AccesoDatos.TGetDate());
                upBuild.Where(new WELVAVEX.AccesoDatos.TField("Empresa"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(this.Cols.Empresa));
                upBuild.Where(new WELVAVEX.AccesoDatos.TField("ID"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(this.Cols.ID));
                if (!upBuild.Execute())
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, upBuild.MSG_Error, "Modificar");
                    this.MsgError = upBuild.MSG_Error;
                    Resp = false;
                }
                return Resp;
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Modificar");
                this.MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Deletes the row with Cols.Empresa and Cols.ID. It does not check for accounts stored
        /// under this one; CuentaDetalle or TieneHijosCuenta can be used for that before calling.
        /// </summary>
        public bool Eliminar()
        {
            try
            {
                bool Resp = true;
                var delBuild = new WELVAVEX.AccesoDatos.TDelete(this._Transaccion.Conexion);
                delBuild.Table = "Catalogo";
               
                delBuild.Where(new WELVAVEX.AccesoDatos.TField("Empresa"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(this.Cols.Empresa));
                delBuild.Where(new WELVAVEX.AccesoDatos.TField("ID"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(this.Cols.ID));
                // Success is taken from Execute alone, so deleting a key that is not present is
                // not reported through MsgError by this code.
                if (!delBuild.Execute())
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, delBuild.MSG_Error, "Eliminar");
                    this.MsgError = delBuild.MSG_Error;
                    Resp = false;
                }
                return Resp;
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Eliminar");
                this.MsgError = e.Message;
                return false;
            }
        }
        
        /// <summary>
        /// Loads the single row of Cols.Empresa with ID Cols.ID into Cols, with all stored columns.
        /// ColsList is not touched. When the row is missing, the method logs and returns false.
        /// </summary>
        public bool ListKey()
        {
            try
            {
                var selBuild = new WELVAVEX.AccesoDatos.TQuery(this._Transaccion.Conexion);

                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Empresa"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "ID"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Cuenta"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Nombre"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Padres"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Tipo"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Nivel"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_00"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_01"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_02"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_03"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_04"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_05"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_06"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_07"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_08"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_09"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_10"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_11"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_12"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Estado"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Fecha_Actualizacion"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "CuentaSAP"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Usuario_Modifica"));
                // Unlike CuentasIngresosGastos and ListarHijosCuenta, this query includes
                // Usuario_Fecha_Actualiza, so Cols gets the stored stamp.
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Usuario_Fecha_Actualiza"));

                selBuild.From(new WELVAVEX.AccesoDatos.TFrom("Catalogo", "A", true));
                selBuild.Where(new WELVAVEX.AccesoDatos.TField("A", "Empresa"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(this.Cols.Empresa));
                // The key values are read from Cols before Record_Load replaces Cols with the
                // loaded row.
                selBuild.Where(new WELVAVEX.AccesoDatos.TField("A", "ID"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(this.Cols.ID));

                if (selBuild.Open())
                {
                    // More than one row is possible only if the key repeats. Record_Load keeps
                    // just the first row.
                    if (selBuild.RowCount > 0)
                    {
                        this._Eof = false;
                        this.Clear();
                        this._Data.Tables.Add(selBuild.Data);
                        // Record_Load fills Cols from row 0.
                        this.Record_Load();
                        return true;
                    }
                    // The log entry and MsgError use different texts for the same missing-row
                    // case.
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, "No se encontró el registro", "ListKey");
                    this.MsgError = "No hay datos por mostrar";
                    return false;
                }
                else
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, selBuild.MSG_Error, "ListKey");
                    this.MsgError = selBuild.MSG_Error;
                    return false;
                }
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "ListKey");
                this.MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Same as ListKey, but looks the account up by Cols.Empresa and the Cuenta text instead of
        /// ID. Log entries use the label "ListKey".
        /// </summary>
        public bool ListKeyCuenta()
        {
            try
            {
                var selBuild = new WELVAVEX.AccesoDatos.TQuery(this._Transaccion.Conexion);

                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Empresa"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "ID"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Cuenta"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Nombre"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Padres"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Tipo"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Nivel"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_00"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_01"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_02"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_03"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_04"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_05"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_06"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_07"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_08"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_09"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_10"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_11"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_12"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Estado"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Fecha_Actualizacion"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "CuentaSAP"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Usuario_Modifica"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Usuario_Fecha_Actualiza"));

                selBuild.From(new WELVAVEX.AccesoDatos.TFrom("Catalogo", "A", true));
                selBuild.Where(new WELVAVEX.AccesoDatos.TField("A", "Empresa"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(this.Cols.Empresa));
                // Exact equality on Cuenta, unlike the LIKE match in ModificarCatTipo.
                selBuild.Where(new WELVAVEX.AccesoDatos.TField("A", "Cuenta"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(this.Cols.Cuenta));

                if (selBuild.Open())
                {
                    if (selBuild.RowCount > 0)
                    {
                        this._Eof = false;
                        this.Clear();
                        this._Data.Tables.Add(selBuild.Data);
                        // When several rows share the Cuenta, only the first one returned is kept
                        // in Cols.
                        this.Record_Load();
                        return true;
                    }
                    // Missing rows are logged under "ListKey" as well.
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, "No se encontró el registro", "ListKey");
                    this.MsgError = "No hay datos por mostrar";
                    return false;
                }
                else
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, selBuild.MSG_Error, "ListKey");
                    this.MsgError = selBuild.MSG_Error;
                    return false;
                }
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "ListKey");
                this.MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Inserts one Catalogo row from Cols. No ID column is written, so ID is not supplied from
        /// Cols here. Returns false with MsgError when Execute fails or throws.
        /// </summary>
        public bool Guardar()
        {
            try
            {
                bool Resp = true;
                var insBld = new WELVAVEX.AccesoDatos.TInsert(this._Transaccion.Conexion);
                insBld.Table = "Catalogo";
                // Columns are written in the same order as Modificar. A column added to the table
                // needs a line here, in Modificar and in the selects to be saved and read back.
                insBld.Into("Empresa", new WELVAVEX.AccesoDatos.TValue(this.Cols.Empresa));
                insBld.Into("Cuenta", new WELVAVEX.AccesoDatos.TValue(this.Cols.Cuenta));
                insBld.Into("Nombre", new WELVAVEX.AccesoDatos.TValue(this.Cols.Nombre));
                insBld.Into("Padres", new WELVAVEX.AccesoDatos.TValue(this.Cols.Padres));
                insBld.Into("Tipo", new WELVAVEX.AccesoDatos.TValue(this.Cols.Tipo));
                insBld.Into("Nivel", new WELVAVEX.AccesoDatos.TValue(this.Cols.Nivel));
                insBld.Into("Saldo_00", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_00));
                insBld.Into("Saldo_01", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_01));
                insBld.Into("Saldo_02", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_02));
                insBld.Into("Saldo_03", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_03));
                insBld.Into("Saldo_04", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_04));
                insBld.Into("Saldo_05", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_05));
                insBld.Into("Saldo_06", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_06));
                insBld.Into("Saldo_07", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_07));
                insBld.Into("Saldo_08", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_08));
                insBld.Into("Saldo_09", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_09));
                insBld.Into("Saldo_10", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_10));
                insBld.Into("Saldo_11", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_11));
                insBld.Into("Saldo_12", new WELVAVEX.AccesoDatos.TValue(this.Cols.Saldo_12));
                insBld.Into("Estado", new WELVAVEX.AccesoDatos.TValue(this.Cols.Estado));
                // Both date columns are stamped with TGetDate, so Cols.Fecha_Actualizacion is
                // ignored on insert.
                insBld.Into("Fecha_Actualizacion", new WELVAVEX.AccesoDatos.TGetDate());
                insBld.Into("CuentaSAP", new WELVAVEX.AccesoDatos.TValue(this.Cols.CuentaSAP));
                insBld.Into("Usuario_Modifica", new WELVAVEX.AccesoDatos.TValue(this.Cols.Usuario_Modifica));
                insBld.Into("Usuario_Fecha_Actualiza", new WELVAVEX.AccesoDatos.TGetDate());
                if (!insBld.Execute())
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, insBld.MSG_Error, "Guardar");
                    this.MsgError = insBld.MSG_Error;
                    Resp = false;
                }
                return Resp;
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Guardar");
                this.MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Lists Catalogo rows into ColsList, applying only the filters pParam fills. Number fields
        /// count when they are greater than zero, and text fields when they are neither null nor
        /// empty. With none set, the query is not limited by Empresa either and returns the whole
        /// table.
        /// </summary>
        public bool Listar(ParamFilter pParam)
        {
            try
            {
                var selBuild = new WELVAVEX.AccesoDatos.TQuery(this._Transaccion.Conexion);

                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Empresa"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "ID"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Cuenta"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Nombre"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Padres"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Tipo"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Nivel"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_00"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_01"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_02"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_03"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_04"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_05"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_06"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_07"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_08"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_09"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_10"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_11"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_12"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Estado"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Fecha_Actualizacion"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "CuentaSAP"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Usuario_Modifica"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Usuario_Fecha_Actualiza"));
               
                selBuild.From(new WELVAVEX.AccesoDatos.TFrom("Catalogo", "A", true));

                // Zero or negative Empresa and Id are read as "no filter", so a row with ID 0
                // cannot be picked out by Id.
                if (pParam.Empresa > 0)
                {
                    selBuild.Where(new WELVAVEX.AccesoDatos.TField("A", "Empresa"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(pParam.Empresa));
                }
                if (pParam.Id > 0)
                {
                    selBuild.Where(new WELVAVEX.AccesoDatos.TField("A", "ID"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(pParam.Id));
                }

                // The non-short-circuit & evaluates both tests, which is harmless for strings
                // because != accepts null. Example: null gives false & true, so the filter is
                // skipped; "" gives true & false, also skipped.
                if (pParam.Cuenta != null & pParam.Cuenta != "")
                {
                    selBuild.Where(new WELVAVEX.AccesoDatos.TField("A", "Cuenta"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(pParam.Cuenta));
                }
                if (pParam.Nombre != null & pParam.Nombre != "")
                {
                    selBuild.Where(new WELVAVEX.AccesoDatos.TField("A", "Nombre"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(pParam.Nombre));
                }
                if (pParam.Padres != null & pParam.Padres != "")
                {
                    selBuild.Where(new WELVAVEX.AccesoDatos.TField("A", "Padres"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(pParam.Padres));
                }  
                // TipoDoc filters the Tipo column.
                if (pParam.TipoDoc > 0)
                {
                    selBuild.Where(new WELVAVEX.AccesoDatos.TField("A", "Tipo"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(pParam.TipoDoc));
                }

                // All chosen filters are combined and matched exactly.
                if (selBuild.Open())
                {
                    if (selBuild.RowCount > 0)
                    {
                        this._Eof = false;
                        this.Clear();
                        this._Data.Tables.Add(selBuild.Data);
                        this.Record_Load_List();
                        return true;
                    }
                    this.MsgError = "No hay datos por mostrar";
                    return false;
                }
                else
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, selBuild.MSG_Error, "Listar");
                    this.MsgError = selBuild.MSG_Error;
                    return false;
                }
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Listar");
                this.MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Builds a three-row report for account pParam.CtaContable of pParam.Empresa: actual
        /// balances ("Monto"), the budget for pParam.Centro_Costo ("Presupuesto"), and their
        /// combination ("Diferencia"). The rows are loaded into ColsList in Orden order. The SQL
        /// text is assembled from the parameter values directly.
        /// </summary>
        public bool ListarTablaSaldos(ParamFilter pParam)
        {
            try
            {
                var SelStr = new StringBuilder("");
                // First branch, Orden 1: the stored balances of the account. Its Total includes
                // Saldo_00 plus all twelve months. The text has no Select keyword of its own and
                // is handed whole to Selected below.
                SelStr.AppendLine(" 1 Orden,Empresa, ID,'Monto' Columna,Saldo_00,Saldo_01,Saldo_02,Saldo_03,Saldo_04,Saldo_05,Saldo_06,Saldo_07,Saldo_08,Saldo_09,Saldo_10,Saldo_11,Saldo_12,0 Centro_Costo,										                                                                                                                                			    ");
                SelStr.AppendLine("	(Saldo_00 +Saldo_01 + Saldo_02 + Saldo_03 + Saldo_04 + Saldo_05 + Saldo_06 + Saldo_07 + Saldo_08 + Saldo_09 + Saldo_10 + Saldo_11 + Saldo_12) Total								                                                                                                                                                                                            ");
                SelStr.AppendLine("From Catalogo								                                                                                                                                                                                                                                                           ");
                SelStr.AppendLine("Where Empresa = " + pParam.Empresa.ToString() + "						                                                                                                                                                                                                                                               ");
                SelStr.AppendLine("and ID = " + pParam.CtaContable.ToString() + "                                                                                                                                                                                                                          ");
                SelStr.AppendLine("union								                                                                                                                                                                                                                                                                   ");
                // Second branch, Orden 2: the budget through a left join. The Centro_Costo test
                // sits in the ON clause, so an account with no budget still gives a row. That row
                // has months 0, Centro_Costo -1 and Total 0. Saldo_00 is always 0 for the budget.
                SelStr.AppendLine("Select 2 Orden, C.Empresa, c.ID, 'Presupuesto' Columna,0 Saldo_00,isnull(p.Saldo_01,0)Saldo_01,isnull(p.Saldo_02,0)Saldo_02,isnull(p.Saldo_03,0)Saldo_03,isnull(p.Saldo_04,0)Saldo_04,isnull(p.Saldo_05,0)Saldo_05,isnull(p.Saldo_06,0)Saldo_06,             ");
                SelStr.AppendLine("isnull(p.Saldo_07,0)Saldo_07,isnull(p.Saldo_08,0)Saldo_08,isnull(p.Saldo_09,0)Saldo_09,isnull(p.Saldo_10,0)Saldo_10,isnull(p.Saldo_11,0)Saldo_11,isnull(p.Saldo_12,0)Saldo_12,isnull(p.Centro_Costo,-1)Centro_Costo,										                                                         ");
                SelStr.AppendLine("	isnull(( p.Saldo_01 + p.Saldo_02 + p.Saldo_03 + p.Saldo_04 + p.Saldo_05 + p.Saldo_06 + p.Saldo_07 + p.Saldo_08 + p.Saldo_09 + p.Saldo_10 + p.Saldo_11 + p.Saldo_12),0) Total								                                                                                                            ");
                SelStr.AppendLine("From catalogo c																                                                                                                                                                                                                                                           ");
                SelStr.AppendLine("left join Presupuesto	P                                                                                                                                                                                                                                                                              ");
                SelStr.AppendLine("on C.empresa = p.Empresa                                                                                                                                                                                                                                                                                ");
                SelStr.AppendLine("and C.ID = p.Cuenta                                                                                                                                                                                                                                                                                     ");
                // The numbers are placed into the SQL text with ToString, as are Empresa and
                // CtaContable.
                SelStr.AppendLine("and p.Centro_Costo = " + pParam.Centro_Costo.ToString() + "    	                                                                                                                                                                                                                                       ");
                SelStr.AppendLine("Where C.Empresa = " + pParam.Empresa.ToString() + "                                                                                                                                                                                                                                                     ");
                SelStr.AppendLine("and C.ID = " + pParam.CtaContable.ToString() + "	         		                                                                                                                                                                                                                                                                                        ");
                SelStr.AppendLine("union								                                                                                                                                                                                                                                                                   ");
                // Third branch, Orden 3: sums the actual row and a negated budget row per Empresa
                // and ID, giving actual minus budget per column. Example: actual Saldo_03 500 and
                // budget Saldo_03 800 give 500 + (-800) = -300. The Total is rebuilt from the
                // summed columns, including Saldo_00.
                SelStr.AppendLine("Select 3 Orden, a.Empresa,a.ID, 'Diferencia' Columna,sum(Saldo_00),sum(Saldo_01)Saldo_01,sum(Saldo_02)Saldo_02,sum(Saldo_03)Saldo_03,sum(Saldo_04)Saldo_04,sum(Saldo_05)Saldo_05,sum(Saldo_06)Saldo_06,sum(Saldo_07)Saldo_07,sum(Saldo_08)Saldo_08,														      ");
                SelStr.AppendLine("sum(Saldo_09)Saldo_09,sum(Saldo_10)Saldo_10,sum(Saldo_11)Saldo_11,sum(Saldo_12) Saldo_12,0 Centro_Costo,								                                                                                                                                 ");
                SelStr.AppendLine("(sum(Saldo_00 ) + sum(Saldo_01) + sum(Saldo_02 ) + sum( Saldo_03 ) + sum( Saldo_04 ) + sum( Saldo_05 ) + sum( Saldo_06 ) + sum( Saldo_07 ) + sum( Saldo_08 ) + sum( Saldo_09 ) + sum( Saldo_10 ) + sum( Saldo_11 ) + sum( Saldo_12)) Total								                                     ");
                SelStr.AppendLine("from (								                                                                                                                                                                                                                                                                   ");
                SelStr.AppendLine("Select Empresa, ID,'Monto' Columna,Saldo_00,Saldo_01,Saldo_02,Saldo_03,Saldo_04,Saldo_05,Saldo_06,Saldo_07,Saldo_08,Saldo_09,Saldo_10,Saldo_11,Saldo_12,0 Centro_Costo,								                                                                                                                ");
                SelStr.AppendLine("	( Saldo_01 + Saldo_02 + Saldo_03 + Saldo_04 + Saldo_05 + Saldo_06 + Saldo_07 + Saldo_08 + Saldo_09 + Saldo_10 + Saldo_11 + Saldo_12) Total								                                                                                                                ");
                SelStr.AppendLine("From Catalogo								                                                                                                                                                                                                                                                           ");
                SelStr.AppendLine("Where Empresa = " + pParam.Empresa.ToString() + "                                                                                                                                                                                                                                                       ");
                SelStr.AppendLine("and ID = " + pParam.CtaContable.ToString() + "                                                                                                                                                                                                                          ");
                SelStr.AppendLine("union								                                                                                                                                                                                                                                                                   ");
                // Each budget month is multiplied by -1 so that the outer sum subtracts it. isnull
                // turns a missing budget into 0 first, so the difference then equals the actual
                // value.
                SelStr.AppendLine("Select C.Empresa, c.ID, 'Presupuesto' Columna,0 Saldo_00,(isnull(p.Saldo_01,0)) *-1 Saldo_01,(isnull(p.Saldo_02,0)) *-1 Saldo_02 ,(isnull(p.Saldo_03,0)) *-1 Saldo_03,(isnull(p.Saldo_04,0)) *-1 Saldo_04,(isnull(p.Saldo_05,0)) *-1 Saldo_05, ");
                SelStr.AppendLine("(isnull(p.Saldo_06,0)) *-1 Saldo_06,(isnull(p.Saldo_07,0)) *-1 Saldo_07,(isnull(p.Saldo_08,0)) *-1 Saldo_08,								                                                                                                                                 ");
                SelStr.AppendLine("(isnull(p.Saldo_09,0)) *-1 Saldo_09,(isnull(p.Saldo_10,0)) *-1 Saldo_10,(isnull(p.Saldo_11,0)) *-1 Saldo_11,(isnull(p.Saldo_12,0) )*-1 Saldo_12,isnull(p.Centro_Costo,-1)Centro_Costo,								                                                                                                      ");
                SelStr.AppendLine("	(isnull(( p.Saldo_01 + p.Saldo_02 + p.Saldo_03 + p.Saldo_04 + p.Saldo_05 + p.Saldo_06 + p.Saldo_07 + p.Saldo_08 + p.Saldo_09 + p.Saldo_10 + p.Saldo_11 + p.Saldo_12),0)) *-1 Total  								                                                                                                                                     ");
                SelStr.AppendLine("From catalogo c																                                                                                                                                                                                                                                           ");
                SelStr.AppendLine("left join Presupuesto	P                                                                                                                                                                                                                                                                              ");
                SelStr.AppendLine("on C.empresa = p.Empresa                                                                                                                                                                                                                                                                                ");
                SelStr.AppendLine("and C.ID = p.Cuenta                                                                                                                                                                                                                                                                                     ");
                SelStr.AppendLine("and p.Centro_Costo = " + pParam.Centro_Costo.ToString() + "    	                                                                                                                                                                                                                                       ");
                SelStr.AppendLine("Where C.Empresa = " + pParam.Empresa.ToString() + "                                                                                                                                                                                                                                                     ");
                SelStr.AppendLine("and C.ID = " + pParam.CtaContable.ToString() + "                                                                                                                                                                                                                        ");
                SelStr.AppendLine(") as A																                                                                                                                                                                                                                                                   ");
                // Grouping by Empresa and ID collapses the inner actual and negated budget rows
                // into the single Diferencia row.
                SelStr.AppendLine("group by a.Empresa, a.ID								                                                                                                                                                                                                                                                   ");
                SelStr.AppendLine("order by Orden asc								                                                                                                                                                                                                                                                       ");

                var selBuild = new WELVAVEX.AccesoDatos.TQuery(this._Transaccion.Conexion);
                // The whole statement goes in as one field expression, and no From or Where is
                // added through the builder.
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField(SelStr.ToString()));


                if (selBuild.Open())
                {
                    if (selBuild.RowCount > 0)
                    {
                        this._Eof = false;
                        this.Clear();
                        this._Data.Tables.Add(selBuild.Data);
                        // Record_Col reads Columna into ColumnaNombre and Total into Total.
                        // Padres, Tipo and the other columns missing from this result get their
                        // defaults; Centro_Costo is not read.
                        this.Record_Load_List();
                        return true;
                    }
                    this.MsgError = "No hay datos por mostrar";
                    return false;
                }
                else
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, selBuild.MSG_Error, "Listar");
                    this.MsgError = selBuild.MSG_Error;
                    return false;
                }
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Listar");
                this.MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Lists the account with Cuenta equal to pCuenta together with the accounts whose Cuenta
        /// matches pCuenta followed by a hyphen through LIKE, within pEmpresa, into ColsList. Log
        /// entries use the label "Listar".
        /// </summary>
        public bool ListarHijosCuenta(int pEmpresa, string pCuenta)
        {
            try
            {
                var selBuild = new WELVAVEX.AccesoDatos.TQuery(this._Transaccion.Conexion);

                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Empresa"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "ID"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Cuenta"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Nombre"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Padres"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Tipo"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Nivel"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_00"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_01"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_02"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_03"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_04"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_05"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_06"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_07"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_08"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_09"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_10"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_11"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_12"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Estado"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Fecha_Actualizacion"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "CuentaSAP"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Usuario_Modifica"));
               
                selBuild.From(new WELVAVEX.AccesoDatos.TFrom("Catalogo", "A", true));
                selBuild.Where(new WELVAVEX.AccesoDatos.TField("A", "Empresa"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(pEmpresa));

                // The first alternative passes pCuenta plus a hyphen as the LIKE operand. Example:
                // pCuenta "1-02" gives the text "1-02-". The meaning of the two bool arguments
                // lies in TQuery.
                selBuild.WhereOR(false, true,
                    new WELVAVEX.AccesoDatos.TWhere(new WELVAVEX.AccesoDatos.TField("A", "Cuenta"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Like, new WELVAVEX.AccesoDatos.TConjunto(pCuenta + "-")));

                // The second alternative takes the account itself by exact match, so a parent with
                // no sub-accounts still returns one row.
                selBuild.WhereOR(false, false,
                    new WELVAVEX.AccesoDatos.TWhere(new WELVAVEX.AccesoDatos.TField("A", "Cuenta"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(pCuenta)));
                if (selBuild.Open())
                {
                    if (selBuild.RowCount > 0)
                    {
                        this._Eof = false;
                        this.Clear();
                        this._Data.Tables.Add(selBuild.Data);
                        this.Record_Load_List();
                        return true;
                    }
                    this.MsgError = "No hay datos por mostrar";
                    return false;
                }
                else
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, selBuild.MSG_Error, "Listar");
                    this.MsgError = selBuild.MSG_Error;
                    return false;
                }
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Listar");
                this.MsgError = e.Message;
                return false;
            }
        }
        /// <summary>
        /// Returns the part of Cta before its last hyphen, or "" when there is none. Examples:
        /// "1-02-003" gives "1-02", "1-02-" gives "1-02", and "105" gives "". A null Cta throws on
        /// Length, because this method has no try block.
        /// </summary>
        public string PadreCta(string Cta)
        {
            string CtaPadre = "";
            int CantC = Cta.Length;
            int i = 0;
            bool encontro = false;

            // Walks backwards from the end. CantC stops at the index of the last hyphen, or
            // reaches 0 when no hyphen exists. Example: in "1-02-003" the loop stops at index 4.
            while (CantC>0 && !encontro)
            {
                CantC--;
                if (Cta[CantC] == '-')
                {
                    encontro = true;
                }
            }

            // Copies the characters before index CantC one by one. For "1-02-003" this is indexes
            // 0 to 3, "1-02".
            for (i=0;i< CantC; i++)
            {
                CtaPadre += Cta[i];
            }

            return CtaPadre;
        }

        /// <summary>
        /// Returns true when at least two rows of pEmpresa have a Padres value matching pPadres
        /// through LIKE, and loads them into ColsList. One match or none returns false with "No hay
        /// datos por mostrar" in MsgError. Only a query failure or an exception is logged, under
        /// "Listar".
        /// </summary>
        public bool TieneHijosCuenta(int pEmpresa, string pPadres)
        {
            try
            {
                var selBuild = new WELVAVEX.AccesoDatos.TQuery(this._Transaccion.Conexion);

                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Empresa"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "ID"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Cuenta"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Nombre"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Padres"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Tipo"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Nivel"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_00"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_01"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_02"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_03"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_04"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_05"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_06"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_07"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_08"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_09"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_10"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_11"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Saldo_12"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Estado"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Fecha_Actualizacion"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "CuentaSAP"));
                selBuild.Selected(new WELVAVEX.AccesoDatos.TField("A", "Usuario_Modifica"));

                selBuild.From(new WELVAVEX.AccesoDatos.TFrom("Catalogo", "A", true));
                selBuild.Where(new WELVAVEX.AccesoDatos.TField("A", "Empresa"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Igual, new WELVAVEX.AccesoDatos.TValue(pEmpresa));
                // The pattern is taken as given through TConjunto, so any wildcard matching
                // depends on the text the caller builds in pPadres.
                selBuild.Where(new WELVAVEX.AccesoDatos.TField("A", "Padres"), WELVAVEX.AccesoDatos.TStandarQuery.OperadoresFiltros.Like, new WELVAVEX.AccesoDatos.TConjunto(pPadres));

               
                if (selBuild.Open())
                {
                    // The threshold is more than one row, unlike the other list methods, which
                    // accept one.
                    if (selBuild.RowCount > 1)
                    {
                        this._Eof = false;
                        this.Clear();
                        this._Data.Tables.Add(selBuild.Data);
                        this.Record_Load_List();
                        return true;
                    }
                    this.MsgError = "No hay datos por mostrar";
                    return false;
                }
                else
                {
                    WELVAVEX.Mensajes.Metodos.Save_Msg(this, selBuild.MSG_Error, "Listar");
                    this.MsgError = selBuild.MSG_Error;
                    return false;
                }
            }
            catch (Exception e)
            {
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Listar");
                this.MsgError = e.Message;
                return false;
            }
        }
        /// <summary>
        /// Replaces ColsList with one record per row. Because Record_Col works through Cols, Cols
        /// holds the last row once the loop ends.
        /// </summary>
        private void Record_Load_List()
        {
            // A fresh list is created each time, so entries from an earlier query never mix with
            // the new ones. Because Record_Col makes a new TRegCatalogo per row, the list entries
            // are distinct objects.
            this.ColsList = new List<TRegCatalogo>();
            foreach (DataRow Item in this._Data.Tables[0].Rows)
            {
                // The returned object is also the current Cols, so the last entry of ColsList and
                // Cols are the same instance after the loop.
                TRegCatalogo Registro = this.Record_Col(Item);
                this.ColsList.Add(Registro);
            }
        }

        /// <summary>
        /// Fills Cols from the first row of table 0. It expects at least one row; ListKey and
        /// ListKeyCuenta call it only after checking RowCount.
        /// </summary>
        private void Record_Load()
        {
            // Record_Col creates its own instance and assigns Cols itself, so the object made on
            // this line is replaced straight away.
            this.Cols = new TRegCatalogo();
            this.Cols = Record_Col(this._Data.Tables[0].Rows[0]);
        }
        /// <summary>
        /// Converts one row into a new TRegCatalogo, stores it in Cols and returns it. Each column
        /// absent from the result gets a default of 0, "", 0.0m or 1900-01-01, which lets results
        /// with different column lists share this method.
        /// </summary>
        private TRegCatalogo Record_Col(DataRow pItem)
        {
            this.Cols = new TRegCatalogo();
            // Field<int> and the other value-type reads throw on a database null, and the
            // exception surfaces through the caller's catch as MsgError. Field<string> returns
            // null for a null value instead.
            this.Cols.Empresa = pItem.Table.Columns.Contains("Empresa") ? pItem.Field<int>("Empresa") : 0;
            this.Cols.ID = pItem.Table.Columns.Contains("ID") ? pItem.Field<int>("ID") : 0;
            this.Cols.Cuenta = pItem.Table.Columns.Contains("Cuenta") ? pItem.Field<string>("Cuenta") : "";
            this.Cols.Nombre = pItem.Table.Columns.Contains("Nombre") ? pItem.Field<string>("Nombre") : "";
            this.Cols.Padres = pItem.Table.Columns.Contains("Padres") ? pItem.Field<string>("Padres") : "";
            this.Cols.Tipo = pItem.Table.Columns.Contains("Tipo") ? pItem.Field<int>("Tipo") : 0;
            this.Cols.Nivel = pItem.Table.Columns.Contains("Nivel") ? pItem.Field<int>("Nivel") : 0;
            this.Cols.Saldo_12 = pItem.Table.Columns.Contains("Saldo_12") ? pItem.Field<decimal>("Saldo_12") : 0.0m;
            this.Cols.Saldo_00 = pItem.Table.Columns.Contains("Saldo_00") ? pItem.Field<decimal>("Saldo_00") : 0.0m;
            this.Cols.Saldo_01 = pItem.Table.Columns.Contains("Saldo_01") ? pItem.Field<decimal>("Saldo_01") : 0.0m;
            this.Cols.Saldo_02 = pItem.Table.Columns.Contains("Saldo_02") ? pItem.Field<decimal>("Saldo_02") : 0.0m;
            this.Cols.Saldo_03 = pItem.Table.Columns.Contains("Saldo_03") ? pItem.Field<decimal>("Saldo_03") : 0.0m;
            this.Cols.Saldo_04 = pItem.Table.Columns.Contains("Saldo_04") ? pItem.Field<decimal>("Saldo_04") : 0.0m;
            this.Cols.Saldo_05 = pItem.Table.Columns.Contains("Saldo_05") ? pItem.Field<decimal>("Saldo_05") : 0.0m;
            this.Cols.Saldo_06 = pItem.Table.Columns.Contains("Saldo_06") ? pItem.Field<decimal>("Saldo_06") : 0.0m;
            this.Cols.Saldo_07 = pItem.Table.Columns.Contains("Saldo_07") ? pItem.Field<decimal>("Saldo_07") : 0.0m;
            this.Cols.Saldo_08 = pItem.Table.Columns.Contains("Saldo_08") ? pItem.Field<decimal>("Saldo_08") : 0.0m;
            this.Cols.Saldo_09 = pItem.Table.Columns.Contains("Saldo_09") ? pItem.Field<decimal>("Saldo_09") : 0.0m;
            this.Cols.Saldo_10 = pItem.Table.Columns.Contains("Saldo_10") ? pItem.Field<decimal>("Saldo_10") : 0.0m;
            this.Cols.Saldo_11 = pItem.Table.Columns.Contains("Saldo_11") ? pItem.Field<decimal>("Saldo_11") : 0.0m;

            this.Cols.Estado = pItem.Table.Columns.Contains("Estado") ? pItem.Field<int>("Estado") : 0;
            // The 1900-01-01 default marks a date column the query did not select, for example
            // Usuario_Fecha_Actualiza in CuentasIngresosGastos.
            this.Cols.Fecha_Actualizacion = pItem.Table.Columns.Contains("Fecha_Actualizacion") ? pItem.Field<DateTime>("Fecha_Actualizacion") : DateTime.Parse("1900/01/01");
            this.Cols.CuentaSAP = pItem.Table.Columns.Contains("CuentaSAP") ? pItem.Field<string>("CuentaSAP") : "";
            this.Cols.Usuario_Modifica = pItem.Table.Columns.Contains("Usuario_Modifica") ? pItem.Field<string>("Usuario_Modifica") : "";
            this.Cols.Usuario_Fecha_Actualiza = pItem.Table.Columns.Contains("Usuario_Fecha_Actualiza") ? pItem.Field<DateTime>("Usuario_Fecha_Actualiza") : DateTime.Parse("1900/01/01");

            // Columna and Total appear only in ListarTablaSaldos results. For other queries they
            // stay "" and 0.
            this.Cols.ColumnaNombre = pItem.Table.Columns.Contains("Columna") ? pItem.Field<string>("Columna") : "";
            this.Cols.Total = pItem.Table.Columns.Contains("Total") ? pItem.Field<decimal>("Total") : 0.0m;
            // Returning Cols itself means the caller and Cols share the same instance until the
            // next call replaces it.
            return this.Cols;
        }
        /// <summary>
        /// Runs the PL_Consecutivo stored procedure and returns the int in the first column of its
        /// first row. The result is also kept in _Data as table "Consecutivo". Returns -1 when the
        /// procedure fails, returns no row, or throws.
        /// </summary>
        public int Next_Identity()
        {
            try
            {
                int Resp = -1;
                // ResultData asks the builder to return the procedure's rows in Data, which the
                // lines below read.
                var spBuild = new WELVAVEX.AccesoDatos.TStoreProcedure(this._Transaccion.Conexion);
                spBuild.ResultData = true;
                spBuild.SpName = "PL_Consecutivo";
                // The procedure gets a single fixed argument.
                spBuild.Param(new WELVAVEX.AccesoDatos.TValue(11111), WELVAVEX.AccesoDatos.TTipoParamSP.tpNinguno);
                if (spBuild.Execute())
                {
                    spBuild.Data.TableName = "Consecutivo";
                    // DataTableCollection does not allow two tables with the same name, so any
                    // "Consecutivo" table from an earlier call is removed before the new one is
                    // added.
                    if (this._Data.Tables.Contains("Consecutivo")) this._Data.Tables.Remove("Consecutivo");
                    this._Data.Tables.Add(spBuild.Data);
                    // An empty result makes Rows[0] throw, and the catch below turns that into -1.
                    // A non-int first column throws the same way.
                    Resp = spBuild.Data.Rows[0].Field<int>(0);
                }
                else
                {
                    // This failure path sets MsgError but does not call Save_Msg; only the
                    // exception path logs.
                    this.MsgError = spBuild.MSG_Error;
                    Resp = -1;
                }
                return Resp;
            }
            catch (Exception e)
            {
                // The caller sees -1 for both failure paths and must read MsgError for the reason.
                WELVAVEX.Mensajes.Metodos.Save_Msg(this, e.Message, "Next_Identity");
                this.MsgError = e.Message;
                return -1;
            }
        }
    }
}
