/*
 * Reads and writes accounting entry headers in the Encabezado_Asiento table. It builds its
 * commands with the query builders of the data-access layer, on the connection of the inherited
 * transaction. Write methods take their values from the Cols record and return true or false; on
 * failure they leave the error text in MsgError and pass it to Metodos.Save_Msg. Read methods
 * replace the inherited data set with the result table and map its rows into Cols or ColsList
 * through Record_Col. New ids come from the entry counter of TContabilidad, and the bulk checks
 * and bulk update act on whatever ids Encabezado_Asiento_Mayoriza holds when they are called.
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
    /// Every method works on the connection of _Transaccion. Each read that finds rows sets _Eof to
    /// false, calls Clear and adds its result table to _Data before mapping it.
    /// </summary>
    public class TEncabezadoAsiento : TManagerTable
    {
        /// <summary>
        /// Working record. Write methods read their values from it, and the single-row reads
        /// ObtenerAsiento and ObtenerContador replace it. Record_Col also reassigns it for every
        /// row it maps.
        /// </summary>
        public TRegEncabezadoAsiento Cols { get; set; }
        /// <summary>
        /// Holds the result of the multi-row reads. Each of those reads replaces the whole list,
        /// and the list keeps its previous content when a read finds no rows or fails.
        /// </summary>
        public List<TRegEncabezadoAsiento> ColsList { get; set; }

        /// <summary>
        /// Starts with an empty record and an empty list, so callers and write methods never meet a
        /// null Cols or ColsList before the first read. MsgError starts empty.
        /// </summary>
        public TEncabezadoAsiento(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegEncabezadoAsiento();
            ColsList = new List<TRegEncabezadoAsiento>();
            MsgError = "";
        }

        /// <summary>
        /// Clears the Utilizado flag on every listed entry of one company and stamps the user and
        /// the update date. pListaAsientos is handed to TConjunto as the IN set, so it must hold
        /// ids in the form that type expects. Ids that belong to another company are left untouched
        /// because of the empresa filter.
        /// </summary>
        public bool DesbloquearAsientos(string pListaAsientos,int pEmpresa, string pUsuario)
        {
            try
            {
                bool Result = true;
                TUpdate Up = new TUpdate(_Transaccion.Conexion);
                Up.Table = "Encabezado_Asiento";

                // The value is fixed at false, so the caller cannot set it through this method.
                Up.SetValue("Utilizado", (false));

                Up.SetValue("Usuario_Modifica", (pUsuario));
                Up.SetValue("Usuario_Fecha_Actualiza", (new TGetDate()));
                // Both filters apply together: an entry must be in the list and belong to pEmpresa
                // to be changed.
                Up.Where(new TField("id"), OperadoresFiltros.In, new TConjunto(pListaAsientos));
                Up.Where(new TField("empresa"), OperadoresFiltros.Igual, (pEmpresa));
                if (!Up.Execute())
                {
                    Metodos.Save_Msg(this, Up.MSG_Error, "DesbloquearAsientos");
                    MsgError = Up.MSG_Error;
                    Result = false;
                }
                return Result;
            }
            catch (Exception Ex)
            {
                Metodos.Save_Msg(this, Ex.Message, "DesbloquearAsientos");
                MsgError = Ex.Message;
                return false;
            }

        }

        /// <summary>
        /// Inserts Cols as a new header. The caller does not supply the id: it is replaced by the
        /// next value of the entry counter before the insert runs. After the call Cols.id holds
        /// that new id, even when the insert then fails. Only the listed columns are written, so
        /// Digitado, AprobadoX, AnuladoX and the other columns get whatever the table supplies.
        /// </summary>
        public bool Guardar()
        {
            try
            {
                TContabilidad Cont = new TContabilidad(_Transaccion.Conexion);
                Cont.Cols.Nombre = TContabilidad.ncAsiento;

                bool Result = true;
                TInsert Comando = new TInsert(_Transaccion.Conexion);
                Comando.Table = "Encabezado_Asiento";
                // The counter is read on the same connection as the insert, so both run inside the
                // caller's transaction.
                Cols.id = Cont.ObtenerSiguienteContador();
                Comando.Into("id", (Cols.id));
                Comando.Into("Tipo", Cols.Tipo);
                Comando.Into("Descripcion", Cols.Descripcion);
                // Fecha is sent as text in yyyyMMdd form and its time part is dropped. An entry
                // dated 14:30 on a day is stored for that day.
                Comando.Into("Fecha", string.Format("{0:yyyyMMdd}", Cols.Fecha));
                Comando.Into("Estado", Cols.Estado);
                Comando.Into("Debitos", Cols.Debitos);
                Comando.Into("Creditos", Cols.Creditos);
                Comando.Into("Empresa", Cols.empresa);
                Comando.Into("Numero", Cols.Numero);
                Comando.Into("DigitadoX", Cols.DigitadoX);
                Comando.Into("Usuario_Modifica", Cols.Usuario_Modifica);
                Comando.Into("Utilizado", Cols.Utilizado);
                // On failure the builder's error text is logged through Metodos.Save_Msg under the
                // method name and also left in MsgError for the caller. The same pattern follows
                // every Execute and Open in this class.
                if (!Comando.Execute())
                {
                    Metodos.Save_Msg(this, Comando.MSG_Error, "Guardar");
                    MsgError = Comando.MSG_Error;
                    Result = false;
                }
                return Result;
            }
            catch (Exception Ex)
            {
                // Exceptions from building or running the command end here, so Guardar does not
                // throw. The caller sees false and the exception message.
                Metodos.Save_Msg(this, Ex.Message, "Guardar");
                MsgError = Ex.Message;
                return false;
            }
        }
       
        /// <summary>
        /// Copies the entry identified by Cols.id and Cols.empresa into a new row with a fresh id.
        /// It does this through an INSERT whose values come from the AsientoDup subquery under
        /// alias A. Columns given as TField("A", ...) are copied from the source. Numero, Fecha,
        /// AnuladoX, Tipo_Anulacion and Usuario_Modifica come from Cols, so the caller sets them
        /// first, and Asiento_ID is set to 0. When no source row matches, the subquery returns
        /// nothing and no row is copied.
        /// </summary>
        public bool GuardarDuplicado()
        {
            try
            {
                TContabilidad Cont = new TContabilidad(_Transaccion.Conexion);
                Cont.Cols.Nombre = TContabilidad.ncAsiento;

                // Subquery over the source entry. Its selected columns are the only ones the
                // insert below can read through alias A, so any column copied from A must also be
                // selected here.
                TQuery AsientoDup = new TQuery(_Transaccion.Conexion);
                AsientoDup.Selected(new TField("A", "Id"));
                AsientoDup.Selected(new TField("A", "Tipo"));                
                AsientoDup.Selected(new TField("A", "Descripcion"));  
                AsientoDup.Selected(new TField("A", "Debitos"));
                AsientoDup.Selected(new TField("A", "Creditos"));
                AsientoDup.Selected(new TField("A", "Empresa"));
                AsientoDup.Selected(new TField("A", "Digitado"));
                AsientoDup.Selected(new TField("A", "DigitadoX"));
                AsientoDup.Selected(new TField("A", "AprobadoX"));
                AsientoDup.Selected(new TField("A", "AplicadoX"));
                AsientoDup.Selected(new TField("A", "Modificado"));
                AsientoDup.Selected(new TField("A", "Reversado"));
                AsientoDup.Selected(new TField("A", "Utilizado"));
                AsientoDup.Selected(new TField("A", "CreacionLocal"));
                AsientoDup.Selected(new TField("A", "Modulo"));

                AsientoDup.From(new TFrom("Encabezado_Asiento", "A", true));
                // The source must match both Cols.id and Cols.empresa as they stand at this point,
                // before Cols.id is replaced below.
                AsientoDup.Where(new TField("A", "Id"), OperadoresFiltros.Igual, Cols.id );
                AsientoDup.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, Cols.empresa);


                bool Result = true;
                TInsert Comando = new TInsert(_Transaccion.Conexion);
                Comando.Table = "Encabezado_Asiento";
                // The new id is drawn from the "ASIENTOS" counter before the insert runs. Cols.id
                // is overwritten here, but AsientoDup already captured the source id in its Where
                // above, so that query still selects the original entry.
                Cols.id = Cont.ObtenerSiguienteContador();
                Comando.Into("id", (Cols.id));
                Comando.Into("Tipo", new TField("A","Tipo"));
                Comando.Into("Numero", (Cols.Numero));
                Comando.Into("Descripcion", new TField("A", "Descripcion"));                
                // Unlike the other dates, Fecha comes from Cols, so the copy can carry a different
                // date than its source.
                Comando.Into("Fecha", string.Format("{0:yyyyMMdd}", Cols.Fecha));
                // Duplicates always start as Anulado, whatever state the source had.
                Comando.Into("Estado", (int)ELD_EstadoAsiento.Anulado);
                Comando.Into("Debitos", new TField("A", "Debitos"));
                Comando.Into("Creditos", new TField("A", "Creditos"));
                Comando.Into("Empresa", new TField("A", "Empresa"));
                Comando.Into("Digitado", new TField("A", "Digitado"));
                Comando.Into("DigitadoX", new TField("A", "DigitadoX"));
                Comando.Into("AprobadoX", new TField("A", "AprobadoX"));
                Comando.Into("AplicadoX", new TField("A", "AplicadoX"));
                Comando.Into("AnuladoX", (Cols.AnuladoX));
                Comando.Into("Modificado", new TField("A", "Modificado"));
                Comando.Into("Reversado", new TField("A", "Reversado"));
                Comando.Into("Utilizado", new TField("A", "Utilizado"));
                Comando.Into("Creacionlocal", new TField("A", "Creacionlocal"));
                Comando.Into("Fecha_Actualizacion", new TGetDate());
                Comando.Into("Tipo_Anulacion", Cols.Tipo_Anulacion);
                Comando.Into("Modulo", new TField("A", "Modulo"));
                // The copy does not inherit Asiento_ID from its source; it always starts at 0.
                Comando.Into("Asiento_ID", 0);
                Comando.Into("Usuario_Modifica", Cols.Usuario_Modifica);
                Comando.Into("Usuario_Fecha_Actualiza", new TGetDate());
                // The subquery becomes the FROM of the insert under alias A, which is what the
                // TField("A", ...) values above refer to.
                Comando.From(new TFrom(AsientoDup, "A"));

                if (!Comando.Execute())
                {
                    Metodos.Save_Msg(this, Comando.MSG_Error, "GuardarDuplicado");
                    MsgError = Comando.MSG_Error;
                    Result = false;
                }
                return Result;
            }
            catch (Exception Ex)
            {
                Metodos.Save_Msg(this, Ex.Message, "GuardarDuplicado");
                MsgError = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Overwrites the editable columns of the entry whose id is Cols.id with the values in
        /// Cols, and stamps the modifying user and date. The filter uses only id, not company.
        /// Tipo, Utilizado and the approval logins are not touched. Fecha is sent here as
        /// yyyy/MM/dd text.
        /// </summary>
        public bool Modificar()
        {
            try
            {
                bool Result = true;
                TUpdate Comando = new TUpdate(_Transaccion.Conexion);
                Comando.Table = "Encabezado_Asiento";
                Comando.SetValue("Numero",(Cols.Numero));
                Comando.SetValue("Descripcion", (Cols.Descripcion));
                Comando.SetValue("Fecha", (Cols.Fecha.ToString("yyyy/MM/dd")));
                Comando.SetValue("Estado", Cols.Estado);
                Comando.SetValue("Debitos", Cols.Debitos);
                Comando.SetValue("Creditos", Cols.Creditos);
                Comando.SetValue("Modificado",Cols.Modificado);
                Comando.SetValue("Usuario_Modifica", Cols.Usuario_Modifica);
                Comando.SetValue("Usuario_Fecha_Actualiza", new TGetDate());
                Comando.Where(new TField("id"), OperadoresFiltros.Igual, (Cols.id));

                if (!Comando.Execute())
                {
                    Metodos.Save_Msg(this, Comando.MSG_Error, "Modificar");
                    MsgError = Comando.MSG_Error;
                    Result = false;
                }
                return Result;
            }
            catch (Exception Ex)
            {
                Metodos.Save_Msg(this, Ex.Message, "Modificar");
                MsgError = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Moves a batch of entries of Cols.empresa from state Cols.Estado to pEstadoNuevo,
        /// skipping any entry marked Utilizado. The three flags choose the batch: pPorPeriodo takes
        /// precedence over pPorNumero, and pPorNumero over pPorFechaDigitado. With none of them
        /// set, every unused entry of the company in state Cols.Estado is moved. Cols must carry
        /// the current state, company, date, type and the login for the new state before the call.
        /// </summary>
        public bool ModificarEstado(int pEstadoNuevo, bool pPorPeriodo, bool pPorNumero, bool pPorFechaDigitado, int pNumeroIni, int pNumeroFin, DateTime pFecha1, DateTime pFecha2)
        {
            try
            {
                bool Result = true;
                TUpdate Comando = new TUpdate(_Transaccion.Conexion);
                Comando.Table = "Encabezado_Asiento";
                // Only one login column is stamped: DigitadoX for Digitado, AprobadoX for
                // Aprobado, AnuladoX for Anulado. For any other target state, such as Aplicado, no
                // login column is set and only the state and audit columns change.
                if (pEstadoNuevo == (int)ELD_EstadoAsiento.Digitado    )                
                    Comando.SetValue("DigitadoX", (Cols.DigitadoX));
                else
                    if (pEstadoNuevo == (int)ELD_EstadoAsiento.Aprobado)  
                        Comando.SetValue("AprobadoX", (Cols.AprobadoX));
                else
                    if (pEstadoNuevo == (int)ELD_EstadoAsiento.Anulado)  
                    Comando.SetValue("AnuladoX", (Cols.AnuladoX));

                // By period: every entry whose Fecha equals Cols.Fecha, compared as yyyyMMdd text.
                if (pPorPeriodo)
                    Comando.Where(new TField("Fecha"), OperadoresFiltros.Igual, string.Format("{0:yyyyMMdd}", Cols.Fecha));
                else
                    if (pPorNumero)
                {
                    Comando.Where(new TField("Tipo"), OperadoresFiltros.Igual, (Cols.Tipo));
                    Comando.Where(new TField("Fecha"), OperadoresFiltros.Igual, string.Format("{0:yyyyMMdd}", Cols.Fecha));
                    // A bound of 0 leaves that side open. pNumeroIni 5 with pNumeroFin 0 selects
                    // numbers 5 and up; both at 0 select every number of that type and date.
                    if (pNumeroIni != 0) Comando.Where(new TField("Numero"), OperadoresFiltros.MayorIgual, (pNumeroIni));
                    if (pNumeroFin != 0) Comando.Where(new TField("Numero"), OperadoresFiltros.MenorIgual, (pNumeroFin));
                }
                else
                        if (pPorFechaDigitado)
                {
                    // The upper bound is pFecha2 plus one day in yyyyMMdd form, which compares as
                    // midnight of the following day. Entries captured at any time on pFecha2
                    // therefore fall inside the range, and pFecha1 equal to pFecha2 still selects
                    // that whole day.
                    Comando.Where(new TField("Digitado"), OperadoresFiltros.MayorIgual, string.Format("{0:yyyyMMdd}", pFecha1));
                    Comando.Where(new TField("Digitado"), OperadoresFiltros.MenorIgual, string.Format("{0:yyyyMMdd}", pFecha2.AddDays(1)));
                }
                Comando.SetValue("Modificado", (Cols.Modificado));
                Comando.SetValue("Usuario_Modifica", Cols.Usuario_Modifica);
                Comando.SetValue("Usuario_Fecha_Actualiza", new TGetDate());
                Comando.SetValue("Estado", pEstadoNuevo);
                // These three filters come after the optional ones and apply in every mode, so
                // company, the unused flag and the current state always narrow the batch.
                Comando.Where(new TField("empresa"), OperadoresFiltros.Igual, Cols.empresa);
                Comando.Where(new TField("Utilizado"), OperadoresFiltros.Igual, false);
                // Matching on the current state leaves entries that are already in another state
                // alone. For example, with Cols.Estado Digitado and pEstadoNuevo Aprobado, an
                // entry of the same period that is already Anulado is not changed.
                Comando.Where(new TField("Estado"), OperadoresFiltros.Igual, Cols.Estado);

                if (!Comando.Execute())
                {
                    Metodos.Save_Msg(this, Comando.MSG_Error, "ModificarEstado");
                    MsgError = Comando.MSG_Error;
                    Result = false;
                }
                return Result;
            }
            catch (Exception Ex)
            {
                Metodos.Save_Msg(this, Ex.Message, "ModificarEstado");
                MsgError = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Changes only the date and the number of the entry with id Cols.id, and stamps the user
        /// and date. State, amounts and description stay as they are. Fecha is sent as yyyy/MM/dd
        /// text, as in Modificar.
        /// </summary>
        public bool ModificarFecha()
        {
            try
            {
                bool Result = true;
                TUpdate Comando = new TUpdate(_Transaccion.Conexion);
                Comando.Table = "Encabezado_Asiento";

                Comando.SetValue("Fecha", (Cols.Fecha.ToString("yyyy/MM/dd")));
                Comando.SetValue("Numero", (Cols.Numero));
                Comando.SetValue("Usuario_Modifica", Cols.Usuario_Modifica);
                Comando.SetValue("Usuario_Fecha_Actualiza",new TGetDate());
                Comando.Where(new TField("id"), OperadoresFiltros.Igual, (Cols.id));

                if (!Comando.Execute())
                {
                    Metodos.Save_Msg(this, Comando.MSG_Error, "ModificarFecha");
                    MsgError = Comando.MSG_Error;
                    Result = false;
                }
                return Result;
            }
            catch (Exception Ex)
            {
                Metodos.Save_Msg(this, Ex.Message, "ModificarFecha");
                MsgError = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Writes Cols.Utilizado to the entry with id Cols.id. Unlike the other updates it sets
        /// neither Usuario_Modifica nor Usuario_Fecha_Actualiza, so those audit columns keep their
        /// previous values.
        /// </summary>
        public bool ModificarUtilizado()
        {
            try
            {
                bool Result = true;
                TUpdate Comando = new TUpdate(_Transaccion.Conexion);
                Comando.Table = "Encabezado_Asiento";
                Comando.SetValue("Utilizado", (Cols.Utilizado));
                Comando.Where(new TField("id"), OperadoresFiltros.Igual, (Cols.id));
                if (!Comando.Execute())
                {
                    Metodos.Save_Msg(this, Comando.MSG_Error, "ModificarUtilizado");
                    MsgError = Comando.MSG_Error;
                    Result = false;
                }
                return Result;
            }
            catch (Exception Ex)
            {
                Metodos.Save_Msg(this, Ex.Message, "ModificarUtilizado");
                MsgError = Ex.Message;
                return false;
            }
        }
       
        /// <summary>
        /// Stamps logins on every entry whose id is in Encabezado_Asiento_Mayoriza, with no company
        /// filter, so the contents of that table alone decide the batch. With pAplica true it
        /// writes AplicadoX; otherwise it writes DigitadoX and Reversado. Modificado is written in
        /// both cases, and Estado is not changed here.
        /// </summary>
        public bool ModificarAsientoDesaplicar(bool pAplica)
        {
            try
            {
                bool Result = true;
                TUpdate Comando = new TUpdate(_Transaccion.Conexion);
                Comando.Table = "Encabezado_Asiento";
                if (pAplica)
                    Comando.SetValue("AplicadoX", (Cols.AplicadoX));                
                else
                {
                    Comando.SetValue("DigitadoX", (Cols.DigitadoX));
                    Comando.SetValue("Reversado", (Cols.Reversado));
                }

                Comando.SetValue("Modificado", ( Cols.Modificado));
                // The subquery is passed as raw text in a TField with an empty alias, so it goes
                // into the IN clause as written.
                Comando.Where(new TField("id"), OperadoresFiltros.In, new TField("", "(select id from Encabezado_Asiento_Mayoriza)"));
                if (!Comando.Execute())
                {
                    Metodos.Save_Msg(this, Comando.MSG_Error, "ModificarAsientoDesaplicar");
                    MsgError = Comando.MSG_Error;
                    Result = false;
                }
                return Result;
            }
            catch (Exception Ex)
            {
                Metodos.Save_Msg(this, Ex.Message, "ModificarAsientoDesaplicar");
                MsgError = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Loads into ColsList every header that matches the filters set in pParam, newest date
        /// first, then by type and number ascending. Each filter is skipped at its unset value:
        /// Empresa, Id, Estado and intTipo at 0 or below, Numero when null or not above 0, Fecha on
        /// or before 1900-01-01, and Utilizado unless FiltrarUtilizado is set. Returns false both
        /// on error and when nothing matches; in the second case MsgError holds the no-data
        /// message.
        /// </summary>
        public bool Listar(ParamFilter pParam)
        {
            try
            {
                // Builds the display number pNumero. Single-digit numbers get a zero after the
                // dash, so number 7 gives the dbo.NombreAsiento text followed by -07, while number
                // 12 gives -12.
                TCase Cas = new TCase(new TField("len(A.Numero)"), new TField("", "dbo.NombreAsiento(empresa,tipo)+'-'+ cast(numero as varchar)"), "pNumero");
                Cas.AddWhen((new TValue("1")), (new TField("", "dbo.NombreAsiento(empresa,tipo) + '-0' + cast(numero as varchar)")));

                TQuery Qry = new TQuery(_Transaccion.Conexion);
                Qry.Selected(new TField("A", "id"));
                Qry.Selected(new TField("A", "Tipo"));
                Qry.Selected(new TField("A", "Numero"));
                Qry.Selected(new TField("A", "Descripcion"));
                Qry.Selected(new TField("A", "Fecha"));
                Qry.Selected(new TField("A", "Estado"));
                Qry.Selected(new TField("A", "Debitos"));
                Qry.Selected(new TField("A", "Creditos"));
                Qry.Selected(new TField("A", "Creacionlocal"));
                Qry.Selected(new TField("A", "empresa"));
                Qry.Selected(new TField("A", "Digitado"));
                Qry.Selected(new TField("A", "DigitadoX"));
                Qry.Selected(new TField("A", "Usuario_Modifica"));
                Qry.Selected(new TField("A", "Usuario_Fecha_Actualiza"));
                Qry.Selected(new TField("A", "AprobadoX"));
                Qry.Selected(new TField("A", "AplicadoX"));
                Qry.Selected(new TField("A", "AnuladoX"));
                Qry.Selected(new TField("A", "Modificado"));
                Qry.Selected(new TField("A", "Reversado"));
                Qry.Selected(new TField("A", "Tipo_Anulacion"));
                Qry.Selected(Cas);

                Qry.From(new TFrom("Encabezado_Asiento", "A", true));

                if (pParam.Empresa > 0)
                {
                    Qry.Where(new TField("A", "empresa"), OperadoresFiltros.Igual, (pParam.Empresa));
                }
                if (pParam.Id > 0)
                {
                    Qry.Where(new TField("A", "id"), OperadoresFiltros.Igual, (pParam.Id));
                }
                if (pParam.Numero != null)
                {
                    // Numero arrives as text. A value that is not an integer makes int.Parse
                    // throw, which ends in the catch and returns false with the parse message in
                    // MsgError. The filter itself uses the original text, not vNum.
                    int vNum = int.Parse(pParam.Numero);
                    if (vNum  > 0 )
                    {
                        Qry.Where(new TField("A", "Numero"), OperadoresFiltros.Igual, (pParam.Numero));
                    }
                }
                if (pParam.Fecha > new DateTime(1900,1,1))
                {
                    Qry.Where(new TField("A", "Fecha"), OperadoresFiltros.Igual, string.Format("{0:yyyyMMdd}", pParam.Fecha));
                }
                if (pParam.Estado > 0)
                {
                    Qry.Where(new TField("A", "Estado"), OperadoresFiltros.Igual, pParam.Estado);
                }
                if (pParam.intTipo > 0)
                {
                    Qry.Where(new TField("A", "Tipo"), OperadoresFiltros.Igual, pParam.intTipo);
                }
                if (pParam.FiltrarUtilizado)
                {
                    Qry.Where(new TField("A", "Utilizado"), OperadoresFiltros.Igual, pParam.Utilizado);
                }

                // Tipo and Numero below carry no alias; with one table in the FROM they refer to
                // A.
                Qry.OrdenBy(new TField("A", "Fecha"), TipoOrden.Desc);
                Qry.OrdenBy(new TField("Tipo"), TipoOrden.Asc);
                Qry.OrdenBy(new TField("Numero"), TipoOrden.Asc);

                if (Qry.Open())
                {
                    if (Qry.RowCount > 0)
                    {
                        _Eof = false;
                        // Record_Load_List reads Tables[0], so the new result has to be the first
                        // table; Clear runs before it is added.
                        Clear();
                        _Data.Tables.Add(Qry.Data);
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
                    Metodos.Save_Msg(this, Qry.MSG_Error, "Listar");
                    MsgError = Qry.MSG_Error;
                    return false;
                }
            }
            catch (Exception Ex)
            {

                Metodos.Save_Msg(this, Ex.Message, "Listar");
                MsgError = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Lists the ids of the company's entries dated exactly Fecha whose state value is below
        /// Aplicado. Only id is selected, so each record in ColsList has its id set and every other
        /// field at the Record_Col default. A true result means at least one such entry exists for
        /// that day.
        /// </summary>
        public bool ListarAsientosSinAplicar(int pEmpresa, DateTime Fecha)
        {
            try
            {
                TQuery Qry = new TQuery(_Transaccion.Conexion);
                Qry.Selected(new TField("A", "id"));
                Qry.From(new TFrom("Encabezado_Asiento", "A", true));
                Qry.Where(new TField("A", "empresa"), OperadoresFiltros.Igual, pEmpresa);
                // The Menor comparison relies on the numeric order of ELD_EstadoAsiento: any state
                // with a smaller value than Aplicado is selected.
                Qry.Where(new TField("A", "Estado"), OperadoresFiltros.Menor, (int)ELD_EstadoAsiento.Aplicado);
                Qry.Where(new TField("A", "Fecha"), OperadoresFiltros.Igual, string.Format("{0:yyyyMMdd}", Fecha));
                if (Qry.Open())
                {
                    if (Qry.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(Qry.Data);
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
                    Metodos.Save_Msg(this, Qry.MSG_Error, "Listar");
                    MsgError = Qry.MSG_Error;
                    return false;
                }
            }
            catch (Exception Ex)
            {

                Metodos.Save_Msg(this, Ex.Message, "Listar");
                MsgError = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Proposes the next entry number for Cols.empresa and Cols.Tipo as the count of existing
        /// headers of that company and type plus one. With 5 such headers it returns 6, and with
        /// none it returns 1. A failed query also yields 1, while an exception yields -1 with
        /// MsgError set, so -1 is the only error value.
        /// </summary>
        public long ObtenerNumero() {
            try
            {
                TQuery Qry = new TQuery(_Transaccion.Conexion);
                // Counts rows rather than taking the highest Numero, so the result follows how
                // many headers of that type exist.
                Qry.Selected(new TCount(new TField("A", "id"), "Total"));

                Qry.From(new TFrom("Encabezado_Asiento", "A", true));

                Qry.Where(new TField("A", "empresa"), OperadoresFiltros.Igual, Cols.empresa);
                Qry.Where(new TField("A", "Tipo"), OperadoresFiltros.Igual, Cols.Tipo);

                if (Qry.Open())
                {
                    if (Convert.IsDBNull(Qry.Data.Rows[0].Field<int>("Total"))) return 1;
                    else return Qry.Data.Rows[0].Field<int>("Total") + 1;                  
                }
                else
                {                                       
                    return 1;
                }
            }
            catch (Exception Ex)
            {

                Metodos.Save_Msg(this, Ex.Message, "Listar");
                MsgError = Ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Lists the headers of pParam.Empresa that have at least one detail line on account
        /// pParam.CtaContable. It uses the same columns, display number and order as Listar. The
        /// inner join yields one row per matching detail line, so an entry with two lines on that
        /// account appears twice in ColsList. Empresa is always filtered, even at 0.
        /// </summary>
        public bool Listar_Cuenta(ParamFilter pParam)
        {
            try
            {
                TCase Cas = new TCase(new TField("len(A.Numero)"), new TField("", "dbo.NombreAsiento(empresa,tipo)+'-'+ cast(numero as varchar)"), "pNumero");
                Cas.AddWhen((new TValue("1")), (new TField("", "dbo.NombreAsiento(empresa,tipo) + '-0' + cast(numero as varchar)")));

                TJoin Join = new TJoin(TTipoJoin.Inner, "Detalle_Asiento", "D");
                // Detail lines D are tied to their header through D.Asiento = A.Id.
                Join.Where(new TField("D","Asiento"), OperadoresFiltros.Igual, new TField("A", "Id"));

                TQuery Qry = new TQuery(_Transaccion.Conexion);
                Qry.Selected(new TField("A", "id"));
                Qry.Selected(new TField("A", "Tipo"));
                Qry.Selected(new TField("A", "Numero"));
                Qry.Selected(new TField("A", "Descripcion"));
                Qry.Selected(new TField("A", "Fecha"));
                Qry.Selected(new TField("A", "Estado"));
                Qry.Selected(new TField("A", "Debitos"));
                Qry.Selected(new TField("A", "Creditos"));
                Qry.Selected(new TField("A", "Creacionlocal"));
                Qry.Selected(new TField("A", "empresa"));
                Qry.Selected(new TField("A", "Digitado"));
                Qry.Selected(new TField("A", "DigitadoX"));
                Qry.Selected(new TField("A", "Usuario_Modifica"));
                Qry.Selected(new TField("A", "Usuario_Fecha_Actualiza"));
                Qry.Selected(new TField("A", "AprobadoX"));
                Qry.Selected(new TField("A", "AplicadoX"));
                Qry.Selected(new TField("A", "AnuladoX"));
                Qry.Selected(new TField("A", "Modificado"));
                Qry.Selected(new TField("A", "Reversado"));
                Qry.Selected(new TField("A", "Tipo_Anulacion"));
                Qry.Selected(Cas);

                Qry.From(new TFrom("Encabezado_Asiento", "A", true));
                Qry.From(Join);

                Qry.Where(new TField("A", "empresa"), OperadoresFiltros.Igual, pParam.Empresa);
                Qry.Where(new TField("D", "Cuenta"), OperadoresFiltros.Igual, pParam.CtaContable);

                Qry.OrdenBy(new TField("A", "Fecha"), TipoOrden.Desc);
                Qry.OrdenBy(new TField("Tipo"), TipoOrden.Asc);
                Qry.OrdenBy(new TField("Numero"), TipoOrden.Asc);

                if (Qry.Open())
                {
                    if (Qry.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(Qry.Data);
                        Record_Load_List();
                        return true;
                    }
                    else
                    {
                        // An empty MsgError on a false result marks the no-match case, as opposed
                        // to a database error, which fills MsgError.
                        MsgError = "";
                        return false;
                    }
                }
                else
                {
                    Metodos.Save_Msg(this, Qry.MSG_Error, "Listar");
                    MsgError = Qry.MSG_Error;
                    return false;
                }
            }
            catch (Exception Ex)
            {

                Metodos.Save_Msg(this, Ex.Message, "Listar");
                MsgError = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Loads a single header into Cols with more columns than Listar: Utilizado,
        /// Fecha_Actualizacion and the display name for each login column. The Empresa, Id, Estado
        /// and Fecha filters behave as in Listar. Only the first returned row is mapped; with no
        /// ORDER BY, the database decides which row that is when several match, so callers normally
        /// pass an Id.
        /// </summary>
        public bool ObtenerAsiento(ParamFilter pParam)
        {
            try
            {
                TCase Cas = new TCase(new TField("len(A.Numero)"), new TField("", "dbo.NombreAsiento(empresa,tipo)+'-'+ cast(numero as varchar)"), "pNumero");
                Cas.AddWhen((new TValue("1")), (new TField("", "dbo.NombreAsiento(empresa,tipo) + '-0' + cast(numero as varchar)")));

                TQuery Qry = new TQuery(_Transaccion.Conexion);
                Qry.Selected(new TField("A", "id"));
                Qry.Selected(new TField("A", "Tipo"));
                Qry.Selected(new TField("A", "Numero"));
                Qry.Selected(new TField("A", "Descripcion"));
                Qry.Selected(new TField("A", "Fecha"));
                Qry.Selected(new TField("A", "Estado"));
                Qry.Selected(new TField("A", "Utilizado"));
                Qry.Selected(new TField("A", "Debitos"));
                Qry.Selected(new TField("A", "Creditos"));
                Qry.Selected(new TField("A", "empresa"));
                Qry.Selected(new TField("A", "Digitado"));
                Qry.Selected(new TField("A", "DigitadoX"));
                Qry.Selected(new TField("A", "AprobadoX"));
                Qry.Selected(new TField("A", "AplicadoX"));
                Qry.Selected(new TField("A", "AnuladoX"));
                Qry.Selected(new TField("A", "Creacionlocal"));
                Qry.Selected(new TField("A", "Modificado"));
                Qry.Selected(new TField("A", "Reversado"));
                Qry.Selected(new TField("A", "Tipo_Anulacion"));
                Qry.Selected(new TField("A", "Usuario_Modifica"));
                Qry.Selected(new TField("A", "Usuario_Fecha_Actualiza"));
                Qry.Selected(new TField("A", "Fecha_Actualizacion"));
                // Each name falls back to an empty string when its login is NULL, so
                // dbo.fnObtenerNombreUsuarioPorLogin runs only for logins that are set. The alias
                // after each CASE is the column name that Record_Col looks for.
                Qry.Selected(new TField("", "(case when DigitadoX is null then '' else dbo.fnObtenerNombreUsuarioPorLogin(DigitadoX) end) DigitadoXNombre"));
                Qry.Selected(new TField("", "(case when AprobadoX is null then '' else dbo.fnObtenerNombreUsuarioPorLogin(AprobadoX) end) AprobadoXNombre"));
                Qry.Selected(new TField("", "(case when AplicadoX is null then '' else dbo.fnObtenerNombreUsuarioPorLogin(AplicadoX) end) AplicadoXNombre"));
                Qry.Selected(new TField("", "(case when AnuladoX is null then '' else dbo.fnObtenerNombreUsuarioPorLogin(AnuladoX) end) AnuladoXNombre"));
                Qry.Selected(new TField("", "(case when Modificado is null then '' else dbo.fnObtenerNombreUsuarioPorLogin(Modificado) end) ModificadoNombre"));
                Qry.Selected(new TField("", "(case when Reversado is null then '' else dbo.fnObtenerNombreUsuarioPorLogin(Reversado) end) ReversadoNombre"));
                Qry.Selected(Cas);              

                Qry.From(new TFrom("Encabezado_Asiento", "A", true));

                if (pParam.Empresa > 0)
                {
                    Qry.Where(new TField("A", "empresa"), OperadoresFiltros.Igual, (pParam.Empresa));
                }
                if (pParam.Id > 0)
                {
                    Qry.Where(new TField("A", "id"), OperadoresFiltros.Igual, (pParam.Id));
                }
                if (pParam.Estado > 0)
                {
                    Qry.Where(new TField("A", "Estado"), OperadoresFiltros.Igual, pParam.Estado);
                }
                if (pParam.Fecha > new DateTime(1900, 1, 1))
                {
                    Qry.Where(new TField("A", "Fecha"), OperadoresFiltros.Igual, string.Format("{0:yyyyMMdd}", pParam.Fecha));
                }
                if (Qry.Open())
                {
                    if (Qry.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(Qry.Data);
                        // Record_Load maps only Rows[0] into Cols and leaves ColsList as it was.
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
                    Metodos.Save_Msg(this, Qry.MSG_Error, "ObtenerAsiento");
                    MsgError = Qry.MSG_Error;
                    return false;
                }
            }
            catch (Exception Ex)
            {

                Metodos.Save_Msg(this, Ex.Message, "Listar");
                MsgError = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads the Value of the Contadores row for a company, period start and counter name, and
        /// loads it into Cols through Record_Load. The column is aliased id, so the counter value
        /// ends up in Cols.id and every other field of Cols is reset to its default.
        /// </summary>
        public bool ObtenerContador(int pEmpresa, DateTime pFecha, string pNombre)
        {
            try
            {
                TQuery Qry = new TQuery(_Transaccion.Conexion);
                Qry.Selected(new TField("A", "Value", "id"));
                Qry.From(new TFrom("Contadores", "A", true));

                Qry.Where(new TField("A", "empresa"), OperadoresFiltros.Igual, pEmpresa);
                // InicioPeriodo must equal pFecha sent as yyyy/MM/dd text. Only the date part of
                // pFecha takes part in the match.
                Qry.Where(new TField("A", "InicioPeriodo"), OperadoresFiltros.Igual, pFecha.ToString("yyyy/MM/dd"));
                // The stored name is trimmed before the comparison, so trailing spaces in the
                // column do not block a match; pNombre is compared as given.
                Qry.Where(new TTrim(new TField("A", "Nombre")), OperadoresFiltros.Igual, pNombre);

                if (Qry.Open())
                {
                    if (Qry.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(Qry.Data);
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
                    Metodos.Save_Msg(this, Qry.MSG_Error, "ObtenerContador");
                    MsgError = Qry.MSG_Error;
                    return false;
                }
            }
            catch (Exception Ex)
            {

                Metodos.Save_Msg(this, Ex.Message, "ObtenerContador");
                MsgError = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Checks the entries staged in Encabezado_Asiento_Mayoriza for any that are already marked
        /// Utilizado. A true result means such entries exist, and ColsList then holds their id,
        /// flag and display number. A false result means none were found or the query failed;
        /// MsgError tells the two apart.
        /// </summary>
        public bool VerificarAsientoUtilizado()
        {
            try
            {
                TQuery Qry = new TQuery(_Transaccion.Conexion);
                Qry.Selected(new TField("A", "id"));
                Qry.Selected(new TField("A", "Utilizado"));
                // pNumero here comes from dbo.FNumeroAsientoConta rather than from the CASE used
                // by the list methods; Record_Col reads it under the same name.
                Qry.Selected(new TField("", "dbo.FNumeroAsientoConta(id)", "pNumero"));

                Qry.From(new TFrom("Encabezado_Asiento", "A", true));
                Qry.Where(new TField("A", "Id"), OperadoresFiltros.In, new TField("", "(select id from Encabezado_Asiento_Mayoriza)"));
                Qry.Where(new TField("A", "Utilizado"), OperadoresFiltros.Igual, true);

                if (Qry.Open())
                {
                    if (Qry.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(Qry.Data);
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
                    Metodos.Save_Msg(this, Qry.MSG_Error, "VerificarAsientoMasivo");
                    MsgError = Qry.MSG_Error;
                    return false;
                }
            }
            catch (Exception Ex)
            {

                Metodos.Save_Msg(this, Ex.Message, "VerificarAsientoMasivo");
                MsgError = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Finds staged entries in Encabezado_Asiento_Mayoriza whose state differs from the one the
        /// bulk step expects. With pAplica true it returns those not Aprobado, and with pAplica
        /// false those not Aplicado. A true result lists those entries in ColsList. A false result
        /// means every staged entry is in the expected state, the staging table is empty, or the
        /// query failed, with the failure text in MsgError.
        /// </summary>
        public bool VerificarEstadoAsientoMasivo(bool pAplica)
        {
            try
            {
                TQuery Qry = new TQuery(_Transaccion.Conexion);
                Qry.Selected(new TField("A", "id"));
                Qry.Selected(new TField("A", "Estado"));
                Qry.Selected(new TField("", "dbo.FNumeroAsientoConta(id)", "pNumero"));

                Qry.From(new TFrom("Encabezado_Asiento", "A", true));
                Qry.Where(new TField("A", "Id"), OperadoresFiltros.In, new TField("", "(select id from Encabezado_Asiento_Mayoriza)"));
                if (pAplica)
                    Qry.Where(new TField("A", "Estado"), OperadoresFiltros.Diferente, (int)ELD_EstadoAsiento.Aprobado);
                else
                    Qry.Where(new TField("A", "Estado"), OperadoresFiltros.Diferente, (int)ELD_EstadoAsiento.Aplicado);
                if (Qry.Open())
                {
                    if (Qry.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(Qry.Data);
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
                    Metodos.Save_Msg(this, Qry.MSG_Error, "VerificarAsientoMasivo");
                    MsgError = Qry.MSG_Error;
                    return false;
                }
            }
            catch (Exception Ex)
            {

                Metodos.Save_Msg(this, Ex.Message, "VerificarAsientoMasivo");
                MsgError = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Runs one raw SQL batch carried in the Selected text. The batch groups the detail lines
        /// of the staged entries of Cols.empresa by entry, account and cost center into #tmp, with
        /// the result of dbo.FCuentaValida as Descripcion. It then returns the rows whose pNumero
        /// is not empty and drops #tmp. A true result means such rows exist; Record_Col keeps id,
        /// Descripcion and pNumero from them, and Cuenta is not mapped.
        /// </summary>
        public bool VerificaDetalleMasivo()
        {
            try
            {
                TQuery Qry = new TQuery(_Transaccion.Conexion);
                // The company number is written into the SQL text from Cols.empresa, so
                // Cols.empresa must be set before the call. The whole batch sits in one TField and
                // the builder only carries it to Open.
                Qry.Selected(new TField("", @"dbo.FNumeroAsientoConta(e.id) pNumero, e.id, d.Cuenta, dbo.FCuentaValida(d.cuenta,d.Centro_Costo) as Descripcion 
                                        into #tmp
                                        FROM dbo.encabezado_Asiento E, dbo.detalle_asiento D
                                        WHERE E.empresa = " + Cols.empresa + @"
                                         and E.Id = D.asiento
                                        and  E.id in (select id from Encabezado_Asiento_Mayoriza)
                                        group by e.empresa, e.id, d.cuenta, d.Centro_Costo

                                        select * from #tmp
                                        where pNumero <> ''
                                        drop table #tmp"));

                if (Qry.Open())
                {
                    if (Qry.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(Qry.Data);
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
                    Metodos.Save_Msg(this, Qry.MSG_Error, "VerificarAsientoMasivo");
                    MsgError = Qry.MSG_Error;
                    return false;
                }
            }
            catch (Exception Ex)
            {

                Metodos.Save_Msg(this, Ex.Message, "VerificarAsientoMasivo");
                MsgError = Ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Maps every row of the first table into a new ColsList. Because Record_Col writes through
        /// Cols, Cols ends up holding the record of the last row.
        /// </summary>
        private void Record_Load_List()
        {
            ColsList = this._Data.Tables[0].AsEnumerable().Select(x => Record_Col(x)).ToList();
        }
        /// <summary>
        /// Maps only the first row of the first table into Cols. Each caller checks RowCount &gt; 0
        /// first, so Rows[0] exists.
        /// </summary>
        private void Record_Load()
        {
            Cols = new TRegEncabezadoAsiento();
            Cols = Record_Col(this._Data.Tables[0].Rows[0]);
        }
        /// <summary>
        /// Builds one record from a row. Each field is read only if the row's table has that
        /// column; otherwise it gets a default: 0 for numbers, an empty string for text, false for
        /// flags and 1900-01-01 for dates. This lets one mapper serve queries that select as little
        /// as a single column, such as ListarAsientosSinAplicar. It also assigns the new record to
        /// Cols before returning it.
        /// </summary>
        private TRegEncabezadoAsiento Record_Col(DataRow pItem)
        {
            Cols = new TRegEncabezadoAsiento();
            Cols.id = (pItem.Table.Columns.Contains("id")) ? (pItem.Field<int>("id")) : (0);
            Cols.Tipo = (pItem.Table.Columns.Contains("Tipo")) ? (pItem.Field<int>("Tipo")) : (0);
            Cols.Numero = (pItem.Table.Columns.Contains("Numero")) ? (pItem.Field<int>("Numero")) : (0);
            Cols.Descripcion = (pItem.Table.Columns.Contains("Descripcion")) ? (pItem.Field<string>("Descripcion")) : ("");
            // The default 1900-01-01 is the value that Listar and ObtenerAsiento treat as an unset
            // Fecha filter.
            Cols.Fecha = (pItem.Table.Columns.Contains("Fecha")) ? (pItem.Field<DateTime>("Fecha")) : (new DateTime(1900, 1, 1));
            Cols.Estado = (pItem.Table.Columns.Contains("Estado")) ? (pItem.Field<int>("Estado")) : (0);
            Cols.Debitos = (pItem.Table.Columns.Contains("Debitos")) ? (pItem.Field<decimal>("Debitos")) : (0);
            Cols.Creditos = (pItem.Table.Columns.Contains("Creditos")) ? (pItem.Field<decimal>("Creditos")) : (0);
            Cols.empresa = (pItem.Table.Columns.Contains("empresa")) ? (pItem.Field<int>("empresa")) : (0);
            Cols.Digitado = (pItem.Table.Columns.Contains("Digitado")) ? (pItem.Field<DateTime>("Digitado")) : (new DateTime(1900, 1, 1));
            Cols.DigitadoX = (pItem.Table.Columns.Contains("DigitadoX")) ? (pItem.Field<string>("DigitadoX")) : ("");
            Cols.AprobadoX = (pItem.Table.Columns.Contains("AprobadoX")) ? (pItem.Field<string>("AprobadoX")) : ("");
            Cols.AplicadoX = (pItem.Table.Columns.Contains("AplicadoX")) ? (pItem.Field<string>("AplicadoX")) : ("");
            Cols.AnuladoX = (pItem.Table.Columns.Contains("AnuladoX")) ? (pItem.Field<string>("AnuladoX")) : ("");
            Cols.Utilizado = (pItem.Table.Columns.Contains("Utilizado")) ? (pItem.Field<bool>("Utilizado")) : (false);
            Cols.Creacionlocal = (pItem.Table.Columns.Contains("Creacionlocal")) ? (pItem.Field<bool>("Creacionlocal")) : (false);
            Cols.Fecha_Actualizacion = (pItem.Table.Columns.Contains("Fecha_Actualizacion")) ? (pItem.Field<DateTime>("Fecha_Actualizacion")) : (new DateTime(1900, 1, 1));
            // Tipo_Anulacion is read as a nullable int, so a NULL in the column stays null, while
            // a missing column gives 0.
            Cols.Tipo_Anulacion = (pItem.Table.Columns.Contains("Tipo_Anulacion")) ? (pItem.Field<int?>("Tipo_Anulacion")) : (0);
            Cols.Modulo = (pItem.Table.Columns.Contains("Modulo")) ? (pItem.Field<int>("Modulo")) : (0);
            Cols.Asiento_ID = (pItem.Table.Columns.Contains("Asiento_ID")) ? (pItem.Field<int>("Asiento_ID")) : (0);
            Cols.Usuario_Modifica = (pItem.Table.Columns.Contains("Usuario_Modifica")) ? (pItem.Field<string>("Usuario_Modifica")) : ("");
            Cols.Usuario_Fecha_Actualiza = (pItem.Table.Columns.Contains("Usuario_Fecha_Actualiza")) ? (pItem.Field<DateTime>("Usuario_Fecha_Actualiza")) : (new DateTime(1900, 1, 1));
            Cols.DigitadoXNombre = (pItem.Table.Columns.Contains("DigitadoXNombre")) ? (pItem.Field<string>("DigitadoXNombre")) : ("");
            Cols.AprobadoXNombre = (pItem.Table.Columns.Contains("AprobadoXNombre")) ? (pItem.Field<string>("AprobadoXNombre")) : ("");
            Cols.AplicadoXNombre = (pItem.Table.Columns.Contains("AplicadoXNombre")) ? (pItem.Field<string>("AplicadoXNombre")) : ("");
            Cols.AnuladoXNombre = (pItem.Table.Columns.Contains("AnuladoXNombre")) ? (pItem.Field<string>("AnuladoXNombre")) : ("");
            Cols.ModificadoNombre = (pItem.Table.Columns.Contains("ModificadoNombre")) ? (pItem.Field<string>("ModificadoNombre")) : ("");
            Cols.ReversadoNombre = (pItem.Table.Columns.Contains("ReversadoNombre")) ? (pItem.Field<string>("ReversadoNombre")) : ("");

            // pNumero is the display number alias, produced by the CASE in the list methods or by
            // dbo.FNumeroAsientoConta in the bulk checks.
            Cols.pNumero = (pItem.Table.Columns.Contains("pNumero")) ? (pItem.Field<string>("pNumero")) : ("");
            return Cols;
        }

    }
}
