/*
 * Maps the Interfaz_Auxiliares and Meses_Cerrados tables to objects that read, insert, update and
 * delete rows through the query builders of the data-access layer. Each class keeps one working
 * record in Cols and a result list in ColsList. Callers set the key fields in Cols before ListKey,
 * Modificar or Eliminar, and the read methods refill Cols or ColsList from the first table of the
 * inherited _Data set through Record_Col. Each database method catches its own exceptions and
 * reports failure by returning false, or -1 from Next_Identity, with the reason in MsgError, so
 * callers must check the return value. TInterfazAuxiliares draws new IDs from a stored procedure
 * before inserting, while TMesesCerrados takes its key from the caller.
 */
using WELVAVEX.AccesoTablas;
using WELVAVEX.AccesoDatos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WELVAVEX.Mensajes;

namespace WELVAVEX.Contabilidad
{
    // CLASE TInterfazAuxiliares
    public class TInterfazAuxiliares : TManagerTable
    {
        /// <summary>
        /// The working record. Its key fields select the row for ListKey, Modificar,
        /// ModificarTerminado and Eliminar, and its other fields supply the values written. Read
        /// methods replace it with a new object, so references taken earlier keep the old values.
        /// </summary>
        public TRegInterfazAuxiliares Cols { get; set; }
        /// <summary>
        /// Filled by Listar with one record per returned row. A call that finds no rows or fails
        /// leaves the previous list in place.
        /// </summary>
        public List<TRegInterfazAuxiliares> ColsList { get; set; }

        /// <summary>
        /// Both properties start non-null so a caller can set key fields on Cols right after
        /// construction, and MsgError stays empty until a method fails.
        /// </summary>
        public TInterfazAuxiliares(Acceso_Generico pConexion) : base(pConexion) 
        {
            Cols = new TRegInterfazAuxiliares();
            ColsList = new List<TRegInterfazAuxiliares>();

            MsgError = ""; 
        }

        /// <summary>
        /// Rewrites every non-key column of the row whose Empresa and ID match Cols, taking all
        /// values from Cols, so fields the caller has not filled are written with whatever Cols
        /// currently holds. The key columns themselves are not changed here.
        /// </summary>
        public bool Modificar()
        {
            try
            {
                bool result = true;
                TUpdate _Update = new TUpdate(_Transaccion.Conexion);
                _Update.Table = "Interfaz_Auxiliares";
                _Update.SetValue("Tipo", new TValue(Cols.Tipo));
                _Update.SetValue("Fecha", new TValue(Cols.Fecha));
                _Update.SetValue("Descripcion", new TValue(Cols.Descripcion));
                _Update.SetValue("Terminado", new TValue(Cols.Terminado));
                _Update.SetValue("IdModulo", new TValue(Cols.IdModulo));
                _Update.SetValue("MsgError", new TValue(Cols.MsgError));
                _Update.SetValue("Asiento_ID", new TValue(Cols.Asiento_ID));
                _Update.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                _Update.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));

                // A false from Execute means the builder reported an error. Its message is both
                // logged and copied to MsgError, and exceptions thrown anywhere in the method take
                // the same route through the catch.
                if (!_Update.Execute())
                {
                    Metodos.Save_Msg(this, _Update.MSG_Error, "Modificar");
                    MsgError = _Update.MSG_Error;
                    result = false;
                }
                return result;
            }
            catch (Exception e)
            {
                Metodos.Save_Msg(this, e.Message, "Modificar");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Writes only the Terminado flag for the Empresa and ID in Cols and leaves the other
        /// columns as they are. Failures are logged under the label Modificar.
        /// </summary>
        public bool ModificarTerminado()
        {
            try
            {
                bool result = true;
                TUpdate _Update = new TUpdate(_Transaccion.Conexion);
                _Update.Table = "Interfaz_Auxiliares";
                _Update.SetValue("Terminado", new TValue(Cols.Terminado));
                _Update.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                _Update.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));

                if (!_Update.Execute())
                {
                    Metodos.Save_Msg(this, _Update.MSG_Error, "Modificar");
                    MsgError = _Update.MSG_Error;
                    result = false;
                }
                return result;
            }
            catch (Exception e)
            {
                Metodos.Save_Msg(this, e.Message, "Modificar");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Deletes the row keyed by Empresa and ID from Cols. Cols itself keeps its values
        /// afterwards.
        /// </summary>
        public bool Eliminar()
        {
            try
            {
                bool result = true;
                TDelete _Delete = new TDelete(_Transaccion.Conexion);
                _Delete.Table = "Interfaz_Auxiliares";
                _Delete.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                _Delete.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));

                if (!_Delete.Execute())
                {
                    Metodos.Save_Msg(this, _Delete.MSG_Error, "Eliminar");
                    MsgError = _Delete.MSG_Error;
                    result = false;
                }
                return result;
            }
            catch (Exception e)
            {
                Metodos.Save_Msg(this, e.Message, "Eliminar");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads the row keyed by Cols.Empresa and Cols.ID and, when found, replaces Cols with a
        /// new record built from it. A missing row returns false and leaves Cols as the caller set
        /// it.
        /// </summary>
        public bool ListKey()
        {
            try
            {
                TQuery _Query = new TQuery(_Transaccion.Conexion);

                _Query.Selected(new TField("A", "Empresa"));
                _Query.Selected(new TField("A", "ID"));
                _Query.Selected(new TField("A", "Tipo"));
                _Query.Selected(new TField("A", "Fecha"));
                _Query.Selected(new TField("A", "Descripcion"));
                _Query.Selected(new TField("A", "Terminado"));
                _Query.Selected(new TField("A", "IdModulo"));
                _Query.Selected(new TField("A", "MsgError"));
                _Query.Selected(new TField("A", "Asiento_ID"));

                _Query.From(new TFrom("Interfaz_Auxiliares", "A", true));
                _Query.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                _Query.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));

                if (_Query.Open())
                {
                    // Clear comes before the add because Record_Load reads _Data.Tables[0], so the
                    // query result must be the first table in the set.
                    if (_Query.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(_Query.Data);
                        Record_Load();
                        return true;
                    }
                    else
                    {
                        // Unlike in Listar, a missing row is logged here, and the logged text
                        // differs from the one put in MsgError.
                        Metodos.Save_Msg(this, "No se encontró el registro", "ListKey");
                        MsgError = "No hay datos por mostrar";
                        return false;
                    }
                }
                else
                {
                    Metodos.Save_Msg(this, _Query.MSG_Error, "ListKey");
                    MsgError = _Query.MSG_Error;
                    return false;
                }

            }
            catch (Exception e)
            {
                Metodos.Save_Msg(this, e.Message, "ListKey");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Inserts Cols as a new row under a freshly drawn ID. On success Cols.ID holds the key
        /// that was written.
        /// </summary>
        public bool Guardar()
        {
            try
            {
                bool result = true;
                TInsert _Insert = new TInsert(_Transaccion.Conexion);
                // The key comes from the stored procedure, not from the table, and it overwrites
                // any ID the caller set. Next_Identity returns -1 when the procedure fails or
                // throws, with the reason in MsgError, and then nothing is stored.
                Cols.ID = Next_Identity();
                if (Cols.ID == -1)
                {
                    return false;
                }
                _Insert.Table = "Interfaz_Auxiliares";
                _Insert.Into("Empresa", new TValue(Cols.Empresa));
                _Insert.Into("ID", new TValue(Cols.ID));
                _Insert.Into("Tipo", new TValue(Cols.Tipo));
                _Insert.Into("Fecha", new TValue(Cols.Fecha));
                _Insert.Into("Descripcion", new TValue(Cols.Descripcion));
                _Insert.Into("Terminado", new TValue(Cols.Terminado));
                _Insert.Into("IdModulo", new TValue(Cols.IdModulo));
                _Insert.Into("MsgError", new TValue(Cols.MsgError));
                _Insert.Into("Asiento_ID", new TValue(Cols.Asiento_ID));
                // If Execute fails, Cols.ID still holds the drawn number even though no row was
                // stored.
                if (!_Insert.Execute())
                {
                    Metodos.Save_Msg(this, _Insert.MSG_Error, "Guardar");
                    MsgError = _Insert.MSG_Error;
                    result = false;
                }
                return result;
            }
            catch (Exception e)
            {
                Metodos.Save_Msg(this, e.Message, "Guardar");
                MsgError = e.Message;
                return false;
            }
        }

        //Funciones Accesorias
        public bool Listar(ParamFilter pParam)
        {
            // Builds a query whose filters are added only for the ParamFilter fields that are set,
            // so with none set every row of the table is returned. On success ColsList holds one
            // record per row and Cols holds the last one.
            try
            {
                TQuery _Query = new TQuery(_Transaccion.Conexion);

                _Query.Selected(new TField("A", "Empresa"));
                _Query.Selected(new TField("A", "ID"));
                _Query.Selected(new TField("A", "Tipo"));
                _Query.Selected(new TField("A", "Fecha"));
                _Query.Selected(new TField("A", "Descripcion"));
                _Query.Selected(new TField("A", "Terminado"));
                _Query.Selected(new TField("A", "IdModulo"));
                _Query.Selected(new TField("A", "MsgError"));
                _Query.Selected(new TField("A", "Asiento_ID"));

                _Query.From(new TFrom("Interfaz_Auxiliares", "A", true));
                // Empresa, Id and intTipo count as set only when positive, so zero or a negative
                // value drops that filter. For example, Empresa 3 with Id 0 returns all rows of
                // company 3.
                if (pParam.Empresa > 0)
                {
                    _Query.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                }
                if (pParam.Id > 0)
                {
                    _Query.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(pParam.Id));
                }
                if (pParam.intTipo > 0)
                {
                    _Query.Where(new TField("A", "Tipo"), OperadoresFiltros.Igual, new TValue(pParam.intTipo));
                }
                // Only the exact value 1900-01-01 turns the date filter off. Any other value,
                // DateTime's default included, adds an equality match on that exact moment, so
                // only rows with exactly that Fecha come back.
                if (pParam.FechaDesde != new DateTime(1900, 01, 01))
                {
                    _Query.Where(new TField("A", "Fecha"), OperadoresFiltros.Igual, new TValue(pParam.FechaDesde));
                }
                // The non-short-circuit & evaluates both comparisons, and string equality does not
                // dereference. A null Descripcion therefore yields false and adds no filter, and
                // an empty string does the same.
                if (pParam.Descripcion != null & pParam.Descripcion != "")
                {
                    _Query.Where(new TField("A", "Descripcion"), OperadoresFiltros.Igual, new TValue(pParam.Descripcion));
                }

                if (_Query.Open())
                {
                    if (_Query.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(_Query.Data);
                        Record_Load_List();
                        return true;
                    }
                    else
                    {
                        // No rows is reported only through MsgError, without logging, and ColsList
                        // keeps what it held before.
                        MsgError = "No hay datos por mostrar";
                        return false;
                    }
                }
                else
                {
                    Metodos.Save_Msg(this, _Query.MSG_Error, "Listar");
                    MsgError = _Query.MSG_Error;
                    return false;
                }
            }
            catch (Exception e)
            {
                Metodos.Save_Msg(this, e.Message, "Listar");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Counts the finished rows (Terminado = 1) of company pEmpresa dated before the first day
        /// of the month after pFecha, and leaves the count in Cols.Total. There is no lower date
        /// bound, so finished rows of every earlier month are counted as well.
        /// </summary>
        public bool ObtenerTotalAsientosInterfaz(int pEmpresa, DateTime pFecha)
        {
            try
            {
                // The first of the next month, whatever day of the month pFecha is, so the
                // strict "Menor" filter below covers every day of the interface's month.
                pFecha = new DateTime(pFecha.Year, pFecha.Month, 1).AddMonths(1); //Se obtiene la fecha del final del mes de la interfaz

                TQuery _Query = new TQuery(_Transaccion.Conexion);

                // Only the count column, aliased Total, is selected. Record_Col therefore fills
                // Cols.Total and leaves every other field at its default: 0, the empty string,
                // false or 1900-01-01.
                _Query.Selected(new TCount(new TField("A", "ID"), "Total"));

                _Query.From(new TFrom("Interfaz_Auxiliares", "A", true));
                _Query.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pEmpresa));
                _Query.Where(new TField("A", "Fecha"), OperadoresFiltros.Menor, new TValue(pFecha));
                _Query.Where(new TField("A", "Terminado"), OperadoresFiltros.Igual, new TValue(1));

                if (_Query.Open())
                {
                    if (_Query.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(_Query.Data);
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
                    Metodos.Save_Msg(this, _Query.MSG_Error, "ObtenerCantidadAsientosInterfaz");
                    MsgError = _Query.MSG_Error;
                    return false;
                }
            }
            catch (Exception e)
            {
                Metodos.Save_Msg(this, e.Message, "ObtenerCantidadAsientosInterfaz");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Replaces ColsList with the rows, as TMesesCerrados does.
        /// </summary>
        private void Record_Load_List() 
        {
            // A new list is made on each call, so rows from an earlier Listar are dropped. After
            // the loop, Cols refers to the same object as the list's last entry.
            ColsList = new List<TRegInterfazAuxiliares>();
            foreach (DataRow row in _Data.Tables[0].Rows)
            {
                // Record_Col also overwrites the Cols property with each row.

                TRegInterfazAuxiliares Registro = Record_Col(row);
                ColsList.Add(Registro);
            }
        }

        /// <summary>
        /// Builds Cols from the first row only. Callers check RowCount first, since Rows[0] on an
        /// empty table throws.
        /// </summary>
        private void Record_Load()
        {
            Cols = new TRegInterfazAuxiliares();
            Cols = Record_Col(_Data.Tables[0].Rows[0]);
        }

        /// <summary>
        /// Procedimiento que carga los datos de una fila de la bd a la coleccion
        /// </summary>
        /// <param name="pItem">Fila de los registros obtenidos</param>
        private TRegInterfazAuxiliares Record_Col(DataRow pItem)
        {
            // Assigns the new record to the Cols property as well as returning it, so every row
            // converted also replaces Cols. Each column is read only if the result set contains
            // it, which lets narrow queries such as the count reuse this mapper, and absent
            // columns take the defaults shown.
            Cols = new TRegInterfazAuxiliares();
            // Field<int>, Field<DateTime> and Field<bool> throw on a database null, and that
            // exception reaches the calling method's catch, which returns false. Field<string>
            // gives null instead.
            Cols.Empresa = pItem.Table.Columns.Contains("Empresa") ? pItem.Field<int>("Empresa") : 0;
            Cols.ID = pItem.Table.Columns.Contains("ID") ? pItem.Field<int>("ID") : 0;
            Cols.Tipo = pItem.Table.Columns.Contains("Tipo") ? pItem.Field<int>("Tipo") : 0;
            Cols.Fecha = pItem.Table.Columns.Contains("Fecha") ? pItem.Field<DateTime>("Fecha") : new DateTime(1900, 01, 01);
            Cols.Descripcion = pItem.Table.Columns.Contains("Descripcion") ? pItem.Field<string>("Descripcion") : "";
            Cols.Terminado = pItem.Table.Columns.Contains("Terminado") ? pItem.Field<bool>("Terminado") : false;
            Cols.IdModulo = pItem.Table.Columns.Contains("IdModulo") ? pItem.Field<int>("IdModulo") : 0;
            Cols.MsgError = pItem.Table.Columns.Contains("MsgError") ? pItem.Field<string>("MsgError") : "";
            Cols.Asiento_ID = pItem.Table.Columns.Contains("Asiento_ID") ? pItem.Field<int>("Asiento_ID") : 0;

            // Total appears only in the result of ObtenerTotalAsientosInterfaz, so it stays 0 for
            // the other reads.
            Cols.Total = pItem.Table.Columns.Contains("Total") ? pItem.Field<int>("Total") : 0;
            return Cols;
        }

        /// <summary>
        /// Runs GEN_SigContadorAuxiliarWeb with ResultData on and returns the int in the first
        /// column of its first row. On failure it returns -1 with MsgError set, and only an
        /// exception is also logged.
        /// </summary>
        public  int Next_Identity()
        {
            try
            {
                int result = -1;
                TStoreProcedure _Store = new TStoreProcedure(_Transaccion.Conexion);

                _Store.ResultData = true;
                _Store.SpName = "GEN_SigContadorAuxiliarWeb";

                if (_Store.Execute())
                {
                    // The result is kept in _Data under the name Consecutivo. Any earlier table of
                    // that name is removed first, because DataSet.Tables.Add throws when a table
                    // with the same name is already present.
                    _Store.Data.TableName = "Consecutivo";
                    if (_Data.Tables.Contains("Consecutivo")) _Data.Tables.Remove("Consecutivo");
                    _Data.Tables.Add(_Store.Data);
                    // An empty result makes Rows[0] throw, which the catch turns into -1.
                    result = _Store.Data.Rows[0].Field<int>(0);
                }
                else
                {
                    MsgError = _Store.MSG_Error;
                    result = -1;
                }

                return result;
            }
            catch (Exception x)
            {
                Metodos.Save_Msg(this, x.Message, "Next_Identity");
                MsgError = x.Message;
                return -1;
            }
        }

    }
    // CLASE TInterfazAuxiliares

    // CLASE TMesesCerrados
    public class TMesesCerrados : TManagerTable
    {
        /// <summary>
        /// Holds the month-close row addressed by Empresa and Periodo. Read methods replace it with
        /// new objects.
        /// </summary>
        public TRegMesesCerrados Cols { get; set; }
        public List<TRegMesesCerrados> ColsList { get; set; }

        /// <summary>
        /// Starts with an empty record and list, so key fields can be set at once.
        /// </summary>
        public TMesesCerrados(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegMesesCerrados();
            ColsList = new List<TRegMesesCerrados>();
            
            MsgError = ""; 
        }

        #region Metodos
        /// <summary>
        /// Lists month closings, filtering by company when Empresa is positive and by period when
        /// Fecha is set. ColsList gets one record per row, and because Record_Col writes the
        /// property, Cols ends as the last one.
        /// </summary>
        public bool MesesCerrados_Listar(ParamFilter pParam)
        {
            try
            {
                TQuery _Query = new TQuery(_Transaccion.Conexion);
                _Query.Selected(new TField("A", "Empresa"));
                _Query.Selected(new TField("A", "Periodo"));
                _Query.Selected(new TField("A", "Fecha_Cierre"));
                _Query.Selected(new TField("A", "Usuario"));
                _Query.Selected(new TField("A", "Ultima_Modificacion"));
                _Query.Selected(new TField("A", "Fecha_Actualizacion"));

                _Query.From(new TFrom("Meses_Cerrados", "A", true));
                if (pParam.Empresa > 0)
                {
                    _Query.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
                }
                // The test is strict, so both the 1900-01-01 sentinel and DateTime's default skip
                // the period filter, unlike the != test in TInterfazAuxiliares.Listar.
                if (pParam.Fecha > new DateTime(1900, 01, 01))
                {
                    // The period is compared as text in yyyyMMdd form: four-digit year, then
                    // two-digit month and day. A Fecha on day 5 of month 3 thus ends in 0305 and
                    // must match the whole day, while ListKey and Record_Col handle Periodo as a
                    // DateTime.
                    _Query.Where(new TField("A", "Periodo"), OperadoresFiltros.Igual, new TValue(String.Format("{0:yyyyMMdd}", pParam.Fecha)));
                }

                if (_Query.Open())
                {
                    if (_Query.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(_Query.Data);
                        Record_Load_List();
                        return true;
                    }
                    else
                    {
                        // An empty result leaves ColsList as it was.
                        MsgError = "No hay datos por mostrar";
                        return false;
                    }
                }
                else
                {
                    Metodos.Save_Msg(this, _Query.MSG_Error, "Listar");
                    MsgError = _Query.MSG_Error;
                    return false;
                }
            }
            catch (Exception e)
            {
                Metodos.Save_Msg(this, e.Message, "Listar");
                MsgError = e.Message;
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Updates the closing date, user and both audit dates of the row keyed by Empresa and
        /// Periodo in Cols. The key itself is not rewritten.
        /// </summary>
        public bool Modificar()
        {
            try
            {
                bool result = true;
                TUpdate _Update = new TUpdate(_Transaccion.Conexion);
                _Update.Table = "Meses_Cerrados";
                _Update.SetValue("Fecha_Cierre", new TValue(Cols.Fecha_Cierre));
                _Update.SetValue("Usuario", new TValue(Cols.Usuario));
                _Update.SetValue("Ultima_Modificacion", new TValue(Cols.Ultima_Modificacion));
                _Update.SetValue("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
                _Update.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                _Update.Where(new TField("Periodo"), OperadoresFiltros.Igual, new TValue(Cols.Periodo));

                if (!_Update.Execute())
                {
                    Metodos.Save_Msg(this, _Update.MSG_Error, "Modificar");
                    MsgError = _Update.MSG_Error;
                    result = false;
                }
                return result;
            }
            catch (Exception e)
            {
                Metodos.Save_Msg(this, e.Message, "Modificar");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Deletes the closing row matching Cols.Empresa and Cols.Periodo.
        /// </summary>
        public bool Eliminar()
        {
            try
            {
                bool result = true;
                TDelete _Delete = new TDelete(_Transaccion.Conexion);
                _Delete.Table = "Meses_Cerrados";
                _Delete.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                _Delete.Where(new TField("Periodo"), OperadoresFiltros.Igual, new TValue(Cols.Periodo));

                if (!_Delete.Execute())
                {
                    Metodos.Save_Msg(this, _Delete.MSG_Error, "Eliminar");
                    MsgError = _Delete.MSG_Error;
                    result = false;
                }
                return result;
            }
            catch (Exception e)
            {
                Metodos.Save_Msg(this, e.Message, "Eliminar");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads one closing by the Empresa and Periodo in Cols and replaces Cols with it. A miss
        /// returns false and leaves Cols unchanged.
        /// </summary>
        public bool ListKey()
        {
            try
            {
                TQuery _Query = new TQuery(_Transaccion.Conexion);

                _Query.Selected(new TField("A", "Empresa"));
                _Query.Selected(new TField("A", "Periodo"));
                _Query.Selected(new TField("A", "Fecha_Cierre"));
                _Query.Selected(new TField("A", "Usuario"));
                _Query.Selected(new TField("A", "Ultima_Modificacion"));
                _Query.Selected(new TField("A", "Fecha_Actualizacion"));

                _Query.From(new TFrom("Meses_Cerrados", "A", true));
                _Query.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                _Query.Where(new TField("A", "Periodo"), OperadoresFiltros.Igual, new TValue(Cols.Periodo));

                if (_Query.Open())
                {
                    if (_Query.RowCount > 0)
                    {
                        _Eof = false;
                        // As in the other class, Clear precedes the add because Record_Load reads
                        // Tables[0].
                        Clear();
                        _Data.Tables.Add(_Query.Data);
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
                    Metodos.Save_Msg(this, _Query.MSG_Error, "ListKey");
                    MsgError = _Query.MSG_Error;
                    return false;
                }

            }
            catch (Exception e)
            {
                Metodos.Save_Msg(this, e.Message, "ListKey");
                MsgError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Inserts Cols as it stands, with Empresa and Periodo supplied by the caller rather than
        /// drawn from a procedure.
        /// </summary>
        public bool Guardar()
        {
            try
            {
                bool result = true;
                TInsert _Insert = new TInsert(_Transaccion.Conexion);
                _Insert.Table = "Meses_Cerrados";
                _Insert.Into("Empresa", new TValue(Cols.Empresa));
                _Insert.Into("Periodo", new TValue(Cols.Periodo));
                _Insert.Into("Fecha_Cierre", new TValue(Cols.Fecha_Cierre));
                _Insert.Into("Usuario", new TValue(Cols.Usuario));
                _Insert.Into("Ultima_Modificacion", new TValue(Cols.Ultima_Modificacion));
                _Insert.Into("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion));
                if (!_Insert.Execute())
                {
                    Metodos.Save_Msg(this, _Insert.MSG_Error, "Guardar");
                    MsgError = _Insert.MSG_Error;
                    result = false;
                }
                return result;
            }
            catch (Exception e)
            {
                Metodos.Save_Msg(this, e.Message, "Guardar");
                MsgError = e.Message;
                return false;
            }

        }

        #region Procedimientos internos

        /// <summary>
        /// Maps every row through Record_Col. Because that method writes Cols, Cols ends as the
        /// last row's record, and an empty table gives an empty list.
        /// </summary>
        private void Record_Load_List() { ColsList = (from obj in _Data.Tables[0].AsEnumerable() select Record_Col(obj)).ToList(); }
        /// <summary>
        /// Reads only the first row, since callers have already checked RowCount.
        /// </summary>
        private void Record_Load() { Cols = new TRegMesesCerrados(); Cols = Record_Col(_Data.Tables[0].Rows[0]); }

        /// <summary>
        /// Procedimiento que carga los datos de una fila de la bd a la coleccion
        /// </summary>
        /// <param name="pItem">Fila de los registros obtenidos</param>
        private TRegMesesCerrados Record_Col(DataRow pItem)
        {
            // Assigns Cols as a side effect, like the other Record_Col. Missing columns default to
            // 0, the empty string or 1900-01-01.
            Cols = new TRegMesesCerrados();
            Cols.Empresa = pItem.Table.Columns.Contains("Empresa") ? pItem.Field<int>("Empresa") : 0;
            // Periodo is read as a DateTime here. A null in any date column throws, and the
            // caller's catch turns that into a false return.
            Cols.Periodo = pItem.Table.Columns.Contains("Periodo") ? pItem.Field<DateTime>("Periodo") : new DateTime(1900, 01, 01);
            Cols.Fecha_Cierre = pItem.Table.Columns.Contains("Fecha_Cierre") ? pItem.Field<DateTime>("Fecha_Cierre") : new DateTime(1900, 01, 01);
            Cols.Fecha_Actualizacion = pItem.Table.Columns.Contains("Fecha_Actualizacion") ? pItem.Field<DateTime>("Fecha_Actualizacion") : new DateTime(1900, 01, 01);
            Cols.Ultima_Modificacion = pItem.Table.Columns.Contains("Ultima_Modificacion") ? pItem.Field<DateTime>("Ultima_Modificacion") : new DateTime(1900, 01, 01);
            Cols.Usuario = pItem.Table.Columns.Contains("Usuario") ? pItem.Field<string>("Usuario") : "";
            return Cols;
        }
        #endregion

    }
    // CLASE TMesesCerrados
}
