/*
 * Writes audit-log rows into the Bitacora_general table from the values held in Cols, and maps
 * rows of the inherited _Data set back into TRegBitacoraGeneral objects. Callers fill Cols and
 * then call Guardar, which builds an insert on the inherited transaction's connection and reports
 * failure by returning false and setting MsgError. The two loaders read _Data.Tables[0] through
 * Record_Col, which both returns the mapped record and replaces Cols, so after a load Cols holds
 * the last row mapped, if there was one.
 */
using System;
using System.Data;
using System.Collections.Generic;

using WELVAVEX.AccesoDatos;
using WELVAVEX.AccesoTablas;
using WELVAVEX.Mensajes;
using WELVAVEX.AccesoFunciones;
using System.Linq;

namespace WELVAVEX.Contabilidad
{
    public class TBitacoraGeneral  : TManagerTable
    {
       	// Tabla: Bitacora_general
       	// Propósito de la tabla:  Guardar las mantenimientos de operaciones de las diferentes pantallas de la aplicación para mantener en un archivo la trazabilidad de la operacions.

      	public TRegBitacoraGeneral Cols { get; set; }        
        public List<TRegBitacoraGeneral> ColsList { get; set; }
         //Constructor
        public TBitacoraGeneral(Acceso_Generico pConexion) : base(pConexion)
        {
            Cols = new TRegBitacoraGeneral();
            ColsList = new List<TRegBitacoraGeneral>();
            // MsgError starts empty, and only Guardar's failure paths set it; a later successful
            // Guardar does not clear it.
            this.MsgError = "";
        }
        // Guardar Registro  ----------------------------------------------------		Guardar()
        public bool Guardar()
        {
            try
            {
                bool vRetorno = true;
                TInsert vSql = new TInsert(this._Transaccion.Conexion);
                vSql.Table = "Bitacora_general";
                vSql.Into("empresa" , new TValue(Cols.empresa ));
                vSql.Into("modulo" , new TValue(Cols.modulo ));
                vSql.Into("tipo_mov" , new TValue(Cols.tipo_mov ));
                vSql.Into("tipo_doc" , new TValue(Cols.tipo_doc ));
                vSql.Into("Documento" , new TValue(Cols.Documento ));
                vSql.Into("Usuario" , new TValue(Cols.Usuario ));
                vSql.Into("Comentario" , new TValue(Cols.Comentario ));
                // Fecha_servidor gets a TGetDate value rather than Cols.Fecha_servidor, so that
                // field of Cols is ignored on insert.
                vSql.Into("Fecha_servidor" , new TGetDate());
                // Fecha is sent as eight digits (year, month, day) with no separators, so its time
                // part is dropped. Consecutivo is not part of this insert.
                vSql.Into("Fecha" , new TValue(string.Format("{0:yyyyMMdd}",Cols.Fecha) ));
                vSql.Into("Maquina" , new TValue(Cols.Maquina ));
                vSql.Into("UsuarioNt" , new TValue(Cols.UsuarioNt ));
                // A failed Execute is logged through Save_Msg, and its message is copied to
                // MsgError before the method returns false.
                if (!vSql.Execute())
                {
                    Metodos.Save_Msg(this, vSql.MSG_Error, "Guardar");
                    this.MsgError = vSql.MSG_Error;
                    vRetorno = false;
                }
                return vRetorno;
            }
            catch (Exception error)
            {
                // Exceptions are reported the same way as a failed Execute, so callers see only
                // false and MsgError.
                Metodos.Save_Msg(this, error.Message, "Guardar");
                this.MsgError = error.Message;
                return false;
            }
        }
        
   		// Cargar registros -----------------		Record_Load()
        private void Record_Load_List()
        {
            // An empty table gives an empty list and leaves Cols as it was. Otherwise each
            // Record_Col call replaces Cols, so Cols ends as the last row.
            ColsList = _Data.Tables[0].AsEnumerable().Select(x => Record_Col(x)).ToList();
        }
        private void Record_Load()      
        {
            Cols = new TRegBitacoraGeneral();
            // This needs at least one row, because Rows[0] throws on an empty table. Only the
            // first row is read.
            Cols = Record_Col(_Data.Tables[0].Rows[0]);
        }
        //pasa los campos de row a la classe
        private TRegBitacoraGeneral Record_Col(DataRow pItem)
        {
            Cols = new TRegBitacoraGeneral();
            // Columns missing from the result get defaults (0, an empty string, or 1 Jan 1900), so
            // partial selects still load. A present int or DateTime column holding DBNull makes
            // Field<T> throw.
            Cols.empresa = pItem.Table.Columns.Contains("empresa") ? pItem.Field<int>("empresa") : 0; 
            Cols.modulo = pItem.Table.Columns.Contains("modulo") ? pItem.Field<string>("modulo") : ""; 
            Cols.tipo_mov = pItem.Table.Columns.Contains("tipo_mov") ? pItem.Field<string>("tipo_mov") : ""; 
            Cols.tipo_doc = pItem.Table.Columns.Contains("tipo_doc") ? pItem.Field<string>("tipo_doc") : ""; 
            Cols.Documento = pItem.Table.Columns.Contains("Documento") ? pItem.Field<string>("Documento") : ""; 
            Cols.Usuario = pItem.Table.Columns.Contains("Usuario") ? pItem.Field<string>("Usuario") : ""; 
            Cols.Fecha_servidor = pItem.Table.Columns.Contains("Fecha_servidor") ? pItem.Field<DateTime>("Fecha_servidor") : new DateTime(1900,1,1); 
            Cols.Comentario = pItem.Table.Columns.Contains("Comentario") ? pItem.Field<string>("Comentario") : ""; 
            Cols.Fecha = pItem.Table.Columns.Contains("Fecha") ? pItem.Field<DateTime>("Fecha") : new DateTime(1900,1,1); 
            Cols.Maquina = pItem.Table.Columns.Contains("Maquina") ? pItem.Field<string>("Maquina") : ""; 
            Cols.UsuarioNt = pItem.Table.Columns.Contains("UsuarioNt") ? pItem.Field<string>("UsuarioNt") : ""; 
            // Consecutivo is only read here, since Guardar never writes it.
            Cols.Consecutivo = pItem.Table.Columns.Contains("Consecutivo") ? pItem.Field<int>("Consecutivo") : 0; 
           return Cols;
        }         
    }
}
