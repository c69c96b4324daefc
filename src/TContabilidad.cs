using WELVAVEX.AccesoTablas;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Objeto TContabilidad que extiende de la clase TManagerTable y 
    /// proporciona metodos requeridos para la administración de la información
    /// relacionada con los contadores y asientos contables;
    ///
    /// </summary>    
    public class TContabilidad : TManagerTable
    {
        //--- Controlador de la tabla  

        #region TContabilidad

        //Campos de las tablas de la base de datos
        public const string ncAsiento = "ASIENTOS";             // Asientos contables
        public const string ncPlantilla = "PLANTILLAS";         // Plantillas contables
        public const string ncCentroCosto = "CENTROCOSTO";      // Centro de costo
        public const string ncCentroUtilid = "CENTROUTIL";      // Centro de utilidad
        public const string ncTipoDocuCxC = "CXC_TIPODOCU";     // Tipo de documento cuenta por cobrar
        public const string ncAgentesCxC = "CXC_AGENTES";       // Agentea cxc
        public const string ncAsientoAux = "AUXILIAR";          // Cuentas de auxiliar
        public const string MaxCuenta = "999999999";
        public const string ncAsientoCxc = "ASIENTO_CXC";       // Asientos Cuentas por cobrar
        public const string ncCheques = "Cheques";              // Cheques

        public TRegContabilidad Cols { get; set; }
        public List<TRegErrores> ColsListE { get; set; }
        public TRegErrores ColsE { get; set; }
        //Crear instancia
        public TContabilidad(Acceso_Generico pconexion) : base(pconexion)
        {
            ColsListE = new List<TRegErrores>();
            Cols = new TRegContabilidad();
            ColsE = new TRegErrores();
            MsgError = "";            
        }

        /// <summary>
        /// Provee el siguiente valor para el último campo tomando como base la tabla contadores
        /// </summary>
        /// <returns></returns>
        public int ObtenerSiguienteContador()
        {
            int result = 0;
            SqlDataReader Dr;



            // Opens its own connection from the connection string rather than using the shared
            // transaction, so the counter call runs outside any transaction the caller holds.
            using SqlConnection SqlConexion = new SqlConnection(_Transaccion.Conexion.StringDeConexion);
            // The stored procedure's return code is the next counter value; SELECT @RC turns it
            // into a one-row result the reader can read.
            string query = "DECLARE @RC int, @Nombre varchar(25) = @pNombre " + Environment.NewLine
                    + " EXECUTE @RC = [dbo].[SigContadorGen] @Nombre " + Environment.NewLine
                    + " SELECT @RC";

            SqlCommand vComando = new SqlCommand(query, SqlConexion);
            // Trims the counter name before lookup; a null Nombre throws here, before the
            // connection is opened.
            vComando.Parameters.AddWithValue("@pNombre", Cols.Nombre.Trim());

            SqlConexion.Open();
            {
                vComando.Connection = SqlConexion;
                Dr = vComando.ExecuteReader();
                if (Dr.HasRows)
                {
                    // Only one row is expected; if more come back, the last value read wins. With
                    // no rows the method returns 0.
                    while (Dr.Read())
                    {
                        result = Convert.ToInt32(Dr[0]);
                    }

                }

                Dr.Close();
                SqlConexion.Close();
            }


            return result;
        }

        /// <summary>
        /// Provee el siguiente valor para el último campo tomando como base la tabla contadores
        /// de la empresa logueada - Empresa
        /// </summary>
        /// <returns></returns>
        public TRegContabilidad ObtenerSiguienteContadorAsiento()
        {
            TRegContabilidad result = new TRegContabilidad();
            SqlDataReader Dr;


            using SqlConnection SqlConexion = new SqlConnection(_Transaccion.Conexion.StringDeConexion);
            // Same pattern as the general counter, but keyed by company, name and period start, so
            // each company and period has its own sequence.
            string query = "DECLARE @RC int, @Empresa int = @pEmpresa, @Nombre varchar(25) = @pNombre, @Inicio datetime = @pInicio" + Environment.NewLine
                    + " EXECUTE @RC = [dbo].[SigContador] @Empresa, @Nombre, @Inicio " + Environment.NewLine
                    + " SELECT @RC ";


            SqlCommand vComando = new SqlCommand(query, SqlConexion);
            vComando.Parameters.AddWithValue("@pEmpresa", Cols.Empresa);
            // A null name is sent as an empty string, since AddWithValue with a null value leaves
            // the parameter unset and the call fails.
            vComando.Parameters.AddWithValue("@pNombre", Cols.Nombre ?? "");
            // The period start goes as a yyyyMMdd string, for example 2024-03-15 becomes
            // "20240315", which SQL Server converts to datetime regardless of language settings.
            vComando.Parameters.AddWithValue("@pInicio", String.Format("{0:yyyyMMdd}", Cols.Inicio));

            SqlConexion.Open();
            {
                vComando.Connection = SqlConexion;



                Dr = vComando.ExecuteReader();
                if (Dr.HasRows)
                {
                    while (Dr.Read())
                    {
                        result.Numero = Convert.ToInt32(Dr[0]);
                    }

                }


            }

            Dr.Close();

            // A result of 0 means no counter exists yet for this company, name and period. This
            // call hands out 1 and stores the counter row with 2, so the next call gets 2.
            if (result.Numero == 0)
            {
                result.Numero = 1;
                Cols.Numero = 2;
                // The insert result is not checked; if it fails, the caller still receives 1 and
                // the next call will again see no counter.
                AgregarContador();
            }

            SqlConexion.Close();


            return result;
        }

        /// <summary>
        /// Ingresar un contador a la tabla de contadores
        /// </summary>
        /// <returns></returns>
        public bool AgregarContador()
        {
            try
            {
                bool result = true;

                TInsert ins = new TInsert(_Transaccion.Conexion);
                ins.Table = "Contadores";
                ins.Into("Empresa", new TValue(Cols.Empresa));
                ins.Into("InicioPeriodo", new TValue(String.Format("{0:yyyyMMdd}", Cols.Inicio)));
                ins.Into("Nombre", new TValue(Cols.Nombre));
                ins.Into("Value", new TValue(Cols.Numero));


                // On failure the error is both logged through Save_Msg and left in MsgError for
                // the caller.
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
        /// Aplica el estado de Aplicado a los asientos que estan con Aplica, y que estan balanceados.
        /// </summary>
        /// <returns></returns>
        /// 
        public bool AplicarAsientoMasivo()
        {
            try
            {
                // The balancing and posting rules live in the stored procedure; this method only
                // passes company, date, Aplica flag and user in that positional order, which must
                // match the procedure's parameter order.
                TStoreProcedure sp = new TStoreProcedure(_Transaccion.Conexion);

                // No result set is read back; success is only whether the procedure ran.
                sp.ResultData = false;
                sp.SpName = "AplicaAsientoMasivo";
                sp.Param(new TValue(Cols.Empresa), TTipoParamSP.tpNinguno);
                sp.Param(new TValue(Cols.Fecha), TTipoParamSP.tpNinguno);
                sp.Param(new TValue(Cols.Aplica), TTipoParamSP.tpNinguno);
                sp.Param(new TValue(Cols.Usuario), TTipoParamSP.tpNinguno);

                if (sp.Execute())
                {
                    MsgError = "";
                    return true;
                }
                else
                {
                    MsgError = sp.MSG_Error;
                    return false;
                }
            }
            catch (Exception ex)
            {
                MsgError = ex.Message;
                return false;
            }

        }


        /// <summary>
        /// Recibe un registro del result set y lo carga en  la propiedad private
        /// de la clase, de tipo TReg. Método utilizado para evitar
        /// la repetición de código del register set;
        /// </summary>
        private void Record_Load_ListErrores()
        {
            // Error rows are numbered from 1 in result order. The list is appended to, not
            // cleared, so repeated loads accumulate entries.
            int vAux = 1;
            foreach (DataRow item in _Data.Tables[0].Rows)
            {
                TRegErrores data = new TRegErrores();
                data = Record_ColE(item, vAux);
                ColsListE.Add(data);

                vAux = vAux + 1;
            }

        }

        /// <summary>
        /// Recibe un registro del result set y lo carga en  la propiedad private
        /// de la clase, de tipo TReg. Método utilizado para evitar
        /// la repetición de código del register set;
        /// </summary>
        private void Record_LoadE()
        {
            ColsE = new TRegErrores();
            // Reads only the first row and throws if the table is empty; callers must check for
            // rows first.
            ColsE = Record_ColE(_Data.Tables[0].Rows[0], 0);

        }

        /// <summary>
        /// Método para cargar las columnas en una cascada en la grilla
        /// </summary>
        /// <param name="pItem"></param>
        /// <param name="pId"></param>
        /// <returns></returns>
        private TRegErrores Record_ColE(DataRow pItem, int pId)
        {
            // Overwrites ColsE on every call, so after a list load ColsE holds the last row built.
            ColsE = new TRegErrores();
            ColsE.id = pId;
            // Field<string> yields null for DB nulls, which concatenation renders as empty text,
            // so missing parts leave blank labels.
            ColsE.MsgError = "" + pItem.Field<string>("tipo") + ": " + pItem.Field<string>("NombreIng") +
                ". Area: " + pItem.Field<string>("NombreAre") + ". Departamento:  " + pItem.Field<string>("NombreDepto") +
                ". Sección: " + pItem.Field<string>("NombreSec") + ". Oficina: " + pItem.Field<string>("NombreOf");


            return ColsE;
        }

        #endregion
    }
}
