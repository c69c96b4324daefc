/*
 * Records an accounting entry, made of a header row and its detail lines, in the
 * Interfaz_Auxiliares and Detalle_Interfaz_Auxiliares tables for the company held in Cols.
 * InsertAsiento drives the flow. It checks that the company and entry type exist, takes the next
 * per-company ID from Next_Identity, and inserts the header with Terminado 0. It then hands
 * Cols.Detalle to InsertAsientoDetalle and only after that sets Terminado to 1. Each step reports
 * failure by returning false after logging through Metodos.Save_Msg and leaving a message in
 * MsgError, which callers read after a false result. All queries use the connection of the
 * inherited _Transaccion.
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
    public class TCBAsiento : TManagerTable
    {
        /// <summary>
        /// Module number written into the idModulo column of each header row that InsertAsiento
        /// inserts.
        /// </summary>
        public const int _Modulo = 100;
        /// <summary>
        /// Header to insert: InsertAsiento reads Empresa, Tipo, Fecha, Descripcion, ID and Detalle
        /// from it and writes the generated number back into IDAsiento, so it must be filled before
        /// the call.
        /// </summary>
        public TRegAsientoEncabezado Cols
        {
            get;
            set;
        }
        public List<TRegAsientoEncabezado> ColsList
        {
            get;
            set;
        }
        /// <summary>
        /// The connection goes to the base class, which provides the _Transaccion and MsgError
        /// members used below. Cols starts as an empty record and MsgError starts blank, so a fresh
        /// object carries no earlier error text.
        /// </summary>
        public TCBAsiento(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegAsientoEncabezado();
            ColsList = new List<TRegAsientoEncabezado>();
            MsgError = "";
        }
        /// <summary>
        /// Returns true only when both validations, the header insert, every detail line and the
        /// Terminado update all succeed. Any exception ends in the catch below, including one from
        /// Next_Identity, which has no try block of its own.
        /// </summary>
        public bool InsertAsiento()
        {
            try
            {
                if (!ValidarEmpresa())
                {
                    return false;
                }
                if (!ValidarTipoAsiento())
                {
                    return false;
                }

                long nMax = Next_Identity();
                if (nMax == -1)
                {
                    return false;
                }
                // The cast to int cannot lose digits, because Next_Identity builds its result from
                // an int.
                Cols.IDAsiento = (int)nMax;
                bool ResulValue = true;
                TInsert Ins = new TInsert(_Transaccion.Conexion);
                Ins.Table = "Interfaz_Auxiliares";
                Ins.Into("Empresa", new TValue(Cols.Empresa));
                Ins.Into("ID", new TValue(nMax));
                Ins.Into("Tipo", new TValue(Cols.Tipo));
                Ins.Into("Fecha", new TValue(Cols.Fecha));
                Ins.Into("Descripcion", new TValue(Cols.Descripcion));
                // Written as 0 here and switched to 1 by ActualizarEstadoAsiento only after all
                // detail lines are in, so a header still at 0 did not reach the end of this
                // method.
                Ins.Into("Terminado", new TValue(0));
                Ins.Into("idModulo", new TValue(_Modulo));
                // Cols.ID goes into Asiento_id and is separate from the generated number stored in
                // the ID column.
                Ins.Into("Asiento_id", new TValue(Cols.ID));
                if (Ins.Execute())
                {
                    // The detail rows are keyed by the same generated nMax, so they join the
                    // header through Empresa and ID.
                    if (InsertAsientoDetalle(nMax, Cols.Detalle))
                    {
                        if (ActualizarEstadoAsiento(nMax))
                        {
                            return true;
                        }
                        else
                        {
                            // MsgError is not set here because ActualizarEstadoAsiento has already
                            // stored its own message.
                            Metodos.Save_Msg(this, Ins.MSG_Error, "InsertAsiento -> Actualizar Estado");
                            ResulValue = false;
                        }
                    }
                    else
                    {
                        // MsgError already holds the message set by InsertAsientoDetalle or by the
                        // validator that rejected a line.
                        Metodos.Save_Msg(this, Ins.MSG_Error, "InsertAsiento -> Detalle");
                        ResulValue = false;
                    }
                }
                else
                {
                    Metodos.Save_Msg(this, Ins.MSG_Error, "InsertAsiento");
                    MsgError = Ins.MSG_Error;
                    ResulValue = false;
                }
                return ResulValue;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "InsertAsiento");
                MsgError = ex.Message;
                return false;
            }

        }
        /// <summary>
        /// Writes one Detalle_Interfaz_Auxiliares row per element of pDets, in list order, reusing
        /// a single TInsert. Each line's account and cost center are checked first, and the first
        /// failing check returns false without trying any later line. An empty list inserts nothing
        /// and returns true.
        /// </summary>
        public bool InsertAsientoDetalle(long pIDAsiento, List<TRegAsientoDetalle> pDets)
        {
            try
            {
                bool ResulValue = true;
                TInsert Ins = new TInsert(_Transaccion.Conexion);
                Ins.Table = "Detalle_Interfaz_Auxiliares";
                foreach (TRegAsientoDetalle det in pDets)
                {
                    if (!ValidarCuentaContable(det))
                    {
                        return false;
                    }
                    if (!ValidarCentroCosto(det))
                    {
                        return false;
                    }

                    // A line with MontoCredito 150 and MontoDebito 0 is stored as Monto 150 with
                    // Credito true. A line with MontoCredito 0 and MontoDebito 200 is stored as
                    // Monto 200 with Credito false.
                    bool bCredito = det.MontoCredito > 0;
                    decimal dMonto = det.MontoCredito + det.MontoDebito;
                    // Empresa and fecha come from the header in Cols, so every line gets the
                    // header's company and date.
                    Ins.Into("Empresa", new TValue(Cols.Empresa));
                    Ins.Into("ID", new TValue(pIDAsiento));
                    Ins.Into("Linea", new TValue(det.Linea));
                    Ins.Into("Cuenta", new TValue(det.Cuenta));
                    Ins.Into("Monto", new TValue(dMonto));
                    Ins.Into("Descripcion", new TValue(det.Descripcion));
                    Ins.Into("Credito", new TValue(bCredito));
                    Ins.Into("fecha", new TValue(Cols.Fecha));
                    Ins.Into("documento", new TValue(det.Documento));
                    Ins.Into("Centro_Costo", new TValue(det.CentroCosto));
                    Ins.Into("TipoDoc", new TValue(0));

                    if (Ins.Execute())
                    {
                        // Cleared after each successful row, before the next line sets its columns
                        // again on the same TInsert.
                        Ins.Clear();
                    }
                    else
                    {
                        Metodos.Save_Msg(this, Ins.MSG_Error, "InsertAsiento");
                        MsgError = Ins.MSG_Error;
                        // Throwing sends control to the catch below, which logs again and returns
                        // false, and this ends the loop.
                        throw new Exception(Ins.MSG_Error);
                    }
                }
                return ResulValue;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "InsertAsiento");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// The filter uses both Empresa and pIDAsiento because Next_Identity numbers entries per
        /// company, so the same ID can exist under several companies.
        /// </summary>
        private bool ActualizarEstadoAsiento(long pIDAsiento) //Actualiza campo TERMINADO
        {
            try
            {
                bool Result = true;
                TUpdate u = new TUpdate(_Transaccion.Conexion);
                u.Table = "Interfaz_Auxiliares";
                u.SetValue("Terminado", new TValue(1));
                u.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                u.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(pIDAsiento));
                if (!u.Execute())
                {
                    Metodos.Save_Msg(this, u.MSG_Error, "ActualizarEstadoAsiento");
                    MsgError = u.MSG_Error;
                    Result = false;
                }
                return Result;
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "ActualizarEstadoAsiento");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Succeeds when the Empresas table has a row whose ID equals Cols.Empresa. A failed query
        /// and an unknown company both return false, but they leave different messages.
        /// </summary>
        private bool ValidarEmpresa()
        {
            try
            {
                TQuery Qry = new TQuery(_Transaccion.Conexion);
                Qry.Selected(new TField("A", "ID"));
                Qry.From(new TFrom("Empresas", "A", true));
                Qry.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                if (Qry.Open())
                {
                    if (Qry.RowCount > 0)
                    {
                        return true;
                    }
                    else
                    {
                        Metodos.Save_Msg(this, "La Empresa no es válida.", "InsertAsiento - Validar Empresa");
                        MsgError = "La Empresa no es válida.";
                        return false;
                    }
                }
                else
                {
                    Metodos.Save_Msg(this, Qry.MSG_Error, "ValidarEmpresa");
                    MsgError = Qry.MSG_Error;
                    return false;
                }
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "ValidarEmpresa");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Entry types are looked up per company, so the row must match both Cols.Empresa and
        /// Cols.Tipo.
        /// </summary>
        private bool ValidarTipoAsiento()
        {
            try
            {
                TQuery Qry = new TQuery(_Transaccion.Conexion);
                Qry.Selected(new TField("A", "ID"));
                Qry.From(new TFrom("tipo_asientos", "A", true));
                Qry.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                Qry.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(Cols.Tipo));
                if (Qry.Open())
                {
                    if (Qry.RowCount > 0)
                    {
                        return true;
                    }
                    else
                    {
                        Metodos.Save_Msg(this, "El tipo de asiento no es uno válido.", "InsertAsiento - Validar Tipo Asiento");
                        MsgError = "El tipo de asiento no es uno válido.";
                        return false;
                    }
                }
                else
                {
                    Metodos.Save_Msg(this, Qry.MSG_Error, "ValidarTipoAsiento");
                    MsgError = Qry.MSG_Error;
                    return false;
                }
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "ValidarTipoAsiento");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Cost centers are checked within the header's company. The message names pDet.Linea so
        /// the caller can find the rejected line.
        /// </summary>
        private bool ValidarCentroCosto(TRegAsientoDetalle pDet)
        {
            try
            {
                TQuery Qry = new TQuery(_Transaccion.Conexion);
                Qry.Selected(new TField("A", "ID"));
                Qry.From(new TFrom("catalogo_centro_Costo", "A", true));
                Qry.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                Qry.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(pDet.CentroCosto));
                if (Qry.Open())
                {
                    if (Qry.RowCount > 0)
                    {
                        return true;
                    }
                    else
                    {
                        Metodos.Save_Msg(this, string.Format("El Centro de Costo no es uno válido. Línea : {0}", pDet.Linea), "ValidarCentroCosto");
                        MsgError = string.Format("El Centro de Costo no es uno válido. Línea : {0}", pDet.Linea);
                        return false;
                    }
                }
                else
                {
                    Metodos.Save_Msg(this, Qry.MSG_Error, "ValidarCentroCosto");
                    MsgError = Qry.MSG_Error;
                    return false;
                }
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "ValidarCentroCosto");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Accounts are looked up in catalogo within the header's company. As with cost centers,
        /// the message carries the line number.
        /// </summary>
        private bool ValidarCuentaContable(TRegAsientoDetalle pDet)
        {
            try
            {
                TQuery Qry = new TQuery(_Transaccion.Conexion);
                Qry.Selected(new TField("A", "ID"));
                Qry.From(new TFrom("catalogo", "A", true));
                Qry.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
                Qry.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(pDet.Cuenta));
                if (Qry.Open())
                {
                    if (Qry.RowCount > 0)
                    {
                        return true;
                    }
                    else
                    {
                        Metodos.Save_Msg(this, string.Format("La cuenta contable no es uno válida. Línea : {0}", pDet.Linea), "ValidarCuentaContable");
                        MsgError = string.Format("La cuenta contable no es uno válida. Línea : {0}", pDet.Linea);
                        return false;
                    }
                }
                else
                {
                    Metodos.Save_Msg(this, Qry.MSG_Error, "ValidarCuentaContable");
                    MsgError = Qry.MSG_Error;
                    return false;
                }
            }
            catch (Exception ex)
            {
                Metodos.Save_Msg(this, ex.Message, "ValidarCuentaContable");
                MsgError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Computes the next entry number per company as MAX(ID)+1 over Interfaz_Auxiliares
        /// filtered by Empresa, so numbering restarts at 1 for each company. Example: if company 3
        /// already has IDs 1..41, the next entry gets 42. Returns -1 when the query fails, and
        /// InsertAsiento then stops.
        /// </summary>
        private long Next_Identity()
        {
            // Starts at -1 and changes only when the query opens.
            int Result = -1;
            TQuery QrySql = new TQuery(_Transaccion.Conexion);
            QrySql.Selected(new TMax(new TField("A", "ID"), "Maximo"));
            QrySql.From(new TFrom("Interfaz_Auxiliares", "A", true));
            QrySql.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
            if (QrySql.Open())
            {
                // An aggregate MAX without grouping returns exactly one row, and its value is null
                // when the company has no entries yet, so Rows[0] is present in both cases.
                if (QrySql.Data.Rows[0].IsNull("Maximo"))
                {
                    Result = 1; // Tabla Vacía
                }
                else
                {
                    // Field<int> needs the column to come back as a 32-bit integer. Any other type
                    // throws here, and InsertAsiento's catch turns that into false.
                    Result = QrySql.Data.Rows[0].Field<int>("Maximo") + 1; // Maximo + 1
                }
            }
            else
            {
                Metodos.Save_Msg(this, QrySql.MSG_Error, "Next_Identity");
                MsgError = QrySql.MSG_Error;
            }
            return Result;
        }
    }
}
