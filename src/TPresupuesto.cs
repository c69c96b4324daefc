/*
 * Reads and writes rows of the Presupuesto table, each found by Empresa, Cuenta and Centro_Costo
 * and holding twelve Saldo columns, Fecha_Actualizacion and Cargado. Callers fill the record Cols
 * before calling Modificar, Eliminar, ListKey or Guardar, and ListKey writes the row it finds back
 * into Cols. Listar instead fills ColsList from optional filters. Each public method builds a
 * command on the inherited transaction's connection, runs it and returns a bool; on failure the
 * error text goes into MsgError, and most paths also pass it to Metodos.Save_Msg with the method
 * name. Next_Identity calls a stored procedure and returns its first value, or -1.
 */
namespace WELVAVEX.Contabilidad
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using WELVAVEX.Mensajes;
    using WELVAVEX.AccesoTablas;

    /// <summary>
    ///  Nombre: Presupuesto
    /// 
    ///  Descripción:
    ///  Controlador de la tabla Presupuesto.
    /// 
    ///  Parámetros:
    ///  pConexion: Conexión con la base de datos
    /// 
    ///  Creación: 24/01/2017
    ///  Modificación: 24/01/2017
    /// </summary>
    public class TPresupuesto : TManagerTable
    {
        /// <summary>
        /// The single working record: its key fields select the row for Modificar, Eliminar and
        /// ListKey, its other fields supply the values written by Modificar and Guardar, and
        /// ListKey and Listar replace it with rows read back.
        /// </summary>
        public TRegPresupuesto Cols { get; set; }
        
        /// <summary>
        /// Filled by Listar through Record_Load_List; the other methods neither read nor change it.
        /// </summary>
        public List<TRegPresupuesto > ColsList { get; set; }

       
        /// <summary>
        /// Starts with an empty record, an empty list and an empty MsgError, so reading them before
        /// any query does not hit a null.
        /// </summary>
        public TPresupuesto(Acceso_Generico pConexion)
            : base(pConexion)
        {
            Cols = new TRegPresupuesto();
            ColsList = new List<TRegPresupuesto>();
            MsgError = "";
        }

        /// <summary>
        /// Método que modifica un registro en la tabla Presupuesto
        /// 
        /// Creado: 24/01/2017
        /// Modificado: 24/01/2017
        /// </summary>
        public bool Modificar()
        {
            // Any exception raised while building or running the update is caught below, so
            // callers see only false and the text in MsgError.
            try
            {
                
                  bool Resultado = true;
                  var Com = new TUpdate(_Transaccion.Conexion);

                  Com.Table = "Presupuesto";
                                
                  // Empresa is written back with its own value because it is also one of the
                  // filter keys below; Cuenta and Centro_Costo are not in the SET list, so this
                  // method cannot move a row to another key.
                  Com.SetValue("Empresa", new TValue(Cols.Empresa) );
                
                  Com.SetValue("Saldo_01", new TValue(Cols.Saldo_01) );
                
                  Com.SetValue("Saldo_02", new TValue(Cols.Saldo_02) );
                
                  Com.SetValue("Saldo_03", new TValue(Cols.Saldo_03) );
                
                  Com.SetValue("Saldo_04", new TValue(Cols.Saldo_04) );
                
                  Com.SetValue("Saldo_05", new TValue(Cols.Saldo_05) );
                
                  Com.SetValue("Saldo_06", new TValue(Cols.Saldo_06) );
                
                  Com.SetValue("Saldo_07", new TValue(Cols.Saldo_07) );
                
                  Com.SetValue("Saldo_08", new TValue(Cols.Saldo_08) );
                
                  Com.SetValue("Saldo_09", new TValue(Cols.Saldo_09) );
                
                  Com.SetValue("Saldo_10", new TValue(Cols.Saldo_10) );
                
                  Com.SetValue("Saldo_11", new TValue(Cols.Saldo_11) );
                
                  Com.SetValue("Saldo_12", new TValue(Cols.Saldo_12) );
                
                  Com.SetValue("Fecha_Actualizacion", new TValue(Cols.Fecha_Actualizacion) );
                
                  Com.SetValue("Cargado", new TValue(Cols.Cargado) );
                
                // The row to change is chosen by Empresa, Cuenta and Centro_Costo; every other
                // column in Cols is written as a new value.
                Com.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue( Cols.Empresa ));
                Com.Where(new TField("Cuenta"), OperadoresFiltros.Igual, new TValue( Cols.Cuenta ));
                Com.Where(new TField("Centro_Costo"), OperadoresFiltros.Igual, new TValue( Cols.Centro_Costo ));
  
                // Resultado is false only when Execute reports failure; the command's own error
                // text is both logged and kept in MsgError.
                if (!Com.Execute())
                {
                    Metodos.Save_Msg (this,  Com.MSG_Error,"Modificar");
                    MsgError = Com.MSG_Error; 
                    Resultado = false;
                }
                                          
                 return Resultado;
            }
            catch (Exception e )
            {
                // Same reporting as a failed Execute, but with the exception message, so MsgError
                // holds whichever error happened last.
                Metodos.Save_Msg(this, e.Message , "Modificar");
                MsgError = e.Message;
                return false;
            }
          
        }
                
        /// <summary>
        /// Método que elimina un registro en la tabla Presupuesto
        /// 
        /// Creado: 24/01/2017
        /// Modificado: 24/01/2017
        /// </summary>
        public bool Eliminar()
        {
            try
            {
                
                  bool Resultado = true;
                  // Only the three key fields of Cols are read here; its Saldo and other fields
                  // play no part in choosing what is deleted.
                  var Com = new TDelete(_Transaccion.Conexion);

                  Com.Table = "Presupuesto";
                                
                  Com.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue( Cols.Empresa ));
                
                  Com.Where(new TField("Cuenta"), OperadoresFiltros.Igual, new TValue( Cols.Cuenta ));
                
                  Com.Where(new TField("Centro_Costo"), OperadoresFiltros.Igual, new TValue( Cols.Centro_Costo ));
                
  
                // Failure is handled the same way as in Modificar: the error is logged under
                // "Eliminar", copied to MsgError and false is returned.
                if (!Com.Execute())
                {
                    Metodos.Save_Msg (this,  Com.MSG_Error,"Eliminar");
                    MsgError = Com.MSG_Error; 
                    Resultado = false;
                }
                                          
                 return Resultado;
            }
            catch (Exception e )
            {
                Metodos.Save_Msg(this, e.Message , "Eliminar");
                MsgError = e.Message;
                return false;
            }
          
        }
        
        /// <summary>
        /// Método que obtiene los datos de un registro de la tabla presupuesto
        /// 
        /// Creado: 24/01/2017
        /// Modificado: 24/01/2017
        /// El resultado se dispone en la lista de registros
        /// </summary>
        public bool ListKey()
        {
            try
            {
                 
                // All seventeen columns are selected under the alias A so that Record_Col can read
                // each of them by name from the result.
                var Cmd = new TQuery(_Transaccion.Conexion);
                
                Cmd.Selected(new TField( "A", "Empresa" ));
                Cmd.Selected(new TField( "A", "Cuenta" ));
                Cmd.Selected(new TField( "A", "Saldo_01" ));
                Cmd.Selected(new TField( "A", "Saldo_02" ));
                Cmd.Selected(new TField( "A", "Saldo_03" ));
                Cmd.Selected(new TField( "A", "Saldo_04" ));
                Cmd.Selected(new TField( "A", "Saldo_05" ));
                Cmd.Selected(new TField( "A", "Saldo_06" ));
                Cmd.Selected(new TField( "A", "Saldo_07" ));
                Cmd.Selected(new TField( "A", "Saldo_08" ));
                Cmd.Selected(new TField( "A", "Saldo_09" ));
                Cmd.Selected(new TField( "A", "Saldo_10" ));
                Cmd.Selected(new TField( "A", "Saldo_11" ));
                Cmd.Selected(new TField( "A", "Saldo_12" ));
                Cmd.Selected(new TField( "A", "Fecha_Actualizacion" ));
                Cmd.Selected(new TField( "A", "Cargado" ));
                Cmd.Selected(new TField( "A", "Centro_Costo" ));
                        
                 Cmd.From(new TFrom("Presupuesto", "A", true));
                                
                 // All three key fields are required filters here, unlike Listar where each filter
                 // is optional.
                 Cmd.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue( Cols.Empresa ));
                
                 Cmd.Where(new TField("A", "Cuenta"), OperadoresFiltros.Igual, new TValue( Cols.Cuenta ));
                
                 Cmd.Where(new TField("A", "Centro_Costo"), OperadoresFiltros.Igual, new TValue( Cols.Centro_Costo ));
                
                // Open returning false means the query itself failed; a query that runs but finds
                // nothing is handled by the RowCount check below.
                if( Cmd.Open())
                {
                    if (Cmd.RowCount > 0)
                    {
                        
                        // Record_Load reads _Data.Tables[0], so Clear runs before the result table
                        // is added, and the loaded row must come from that first table.
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(Cmd.Data);      
                        // The found row replaces Cols, not ColsList; if several rows matched, only
                        // the first is loaded.
                        Record_Load();
                        return true;
                    }
                    else
                    {
                        // The logged text and the text left in MsgError differ: the log says the
                        // record was not found, while callers see "No hay datos por mostrar".
                        Metodos.Save_Msg(this, "No se encontró el registro" , "ListKey");
                        MsgError = "No hay datos por mostrar";
                        return false;
                    }
                }
                else
                {
                    Metodos.Save_Msg (this,  Cmd.MSG_Error,"ListKey");
                    MsgError = Cmd.MSG_Error; 
                    return false;
                }

            }
            catch (Exception e )
            {
                Metodos.Save_Msg(this, e.Message , "ListKey");
                MsgError = e.Message;
                return false;
            }
          
        }
    
        /// <summary>
        /// Método para guardar un registro en la tabla Presupuesto
        /// 
        /// Creado: 24/01/2017
        /// Modificado: 24/01/2017
        /// </summary>
        public bool Guardar()
        {
            try
            {
                
                  bool Resultado = true;  
                  // Inserts one row with all seventeen fields from Cols, including the three keys;
                  // the key values are not checked here before the insert.
                  var Com = new TInsert(_Transaccion.Conexion);

                  Com.Table = "Presupuesto";
                                
                  Com.Into("Empresa", new TValue( Cols.Empresa) );
                
                  Com.Into("Cuenta", new TValue( Cols.Cuenta) );
                
                  Com.Into("Saldo_01", new TValue( Cols.Saldo_01) );
                
                  Com.Into("Saldo_02", new TValue( Cols.Saldo_02) );
                
                  Com.Into("Saldo_03", new TValue( Cols.Saldo_03) );
                
                  Com.Into("Saldo_04", new TValue( Cols.Saldo_04) );
                
                  Com.Into("Saldo_05", new TValue( Cols.Saldo_05) );
                
                  Com.Into("Saldo_06", new TValue( Cols.Saldo_06) );
                
                  Com.Into("Saldo_07", new TValue( Cols.Saldo_07) );
                
                  Com.Into("Saldo_08", new TValue( Cols.Saldo_08) );
                
                  Com.Into("Saldo_09", new TValue( Cols.Saldo_09) );
                
                  Com.Into("Saldo_10", new TValue( Cols.Saldo_10) );
                
                  Com.Into("Saldo_11", new TValue( Cols.Saldo_11) );
                
                  Com.Into("Saldo_12", new TValue( Cols.Saldo_12) );
                
                  Com.Into("Fecha_Actualizacion", new TValue( Cols.Fecha_Actualizacion) );
                
                  Com.Into("Cargado", new TValue( Cols.Cargado) );
                
                  Com.Into("Centro_Costo", new TValue( Cols.Centro_Costo) );
                

                // As in the other writers, a failed Execute is logged under the method name and
                // stored in MsgError.
                if (!Com.Execute())
                {
                    Metodos.Save_Msg (this,  Com.MSG_Error, "Guardar");
                    MsgError = Com.MSG_Error; 
                    Resultado = false;
                }
                 
                 return Resultado;
            }
            catch (Exception e )
            {
                Metodos.Save_Msg(this, e.Message , "Guardar");
                MsgError = e.Message;

                return false;
            }
          
        }

        /// <summary>
        /// Método que obtiene los registros de de la tabla Presupuesto
        /// 
        /// Creado: 24/01/2017
        /// Modificado: 24/01/2017
        /// </summary>
        public bool Listar(ParamFilter pParam)
        {
            try
            {
                // Builds the same seventeen-column select as ListKey, but each filter is added
                // only when its parameter is above zero.
                var Cmd = new TQuery(_Transaccion.Conexion);
                
                Cmd.Selected(new TField( "A", "Empresa" ));
                Cmd.Selected(new TField( "A", "Cuenta" ));
                Cmd.Selected(new TField( "A", "Saldo_01" ));
                Cmd.Selected(new TField( "A", "Saldo_02" ));
                Cmd.Selected(new TField( "A", "Saldo_03" ));
                Cmd.Selected(new TField( "A", "Saldo_04" ));
                Cmd.Selected(new TField( "A", "Saldo_05" ));
                Cmd.Selected(new TField( "A", "Saldo_06" ));
                Cmd.Selected(new TField( "A", "Saldo_07" ));
                Cmd.Selected(new TField( "A", "Saldo_08" ));
                Cmd.Selected(new TField( "A", "Saldo_09" ));
                Cmd.Selected(new TField( "A", "Saldo_10" ));
                Cmd.Selected(new TField( "A", "Saldo_11" ));
                Cmd.Selected(new TField( "A", "Saldo_12" ));
                Cmd.Selected(new TField( "A", "Fecha_Actualizacion" ));
                Cmd.Selected(new TField( "A", "Cargado" ));
                Cmd.Selected(new TField( "A", "Centro_Costo" ));
                        
                Cmd.From(new TFrom("Presupuesto", "A", true));
                // A value of zero or less leaves that column unfiltered; for example, Empresa 1
                // with CtaContable 0 and Centro_Costo 0 returns every row of Empresa 1, and all
                // three at zero return the whole table.
                if (pParam.Empresa > 0)
                {
                    Cmd.Where(new TField( "A", "Empresa" ), OperadoresFiltros.Igual, new TValue( pParam.Empresa ));
                }   
                if(pParam.CtaContable > 0)
                {
                    // The parameter is named CtaContable but it filters the Cuenta column.
                    Cmd.Where(new TField( "A", "Cuenta" ), OperadoresFiltros.Igual, new TValue( pParam.CtaContable ));
                }
                if (pParam.Centro_Costo > 0)
                {
                    Cmd.Where(new TField( "A", "Centro_Costo" ), OperadoresFiltros.Igual, new TValue( pParam.Centro_Costo ));
                }
                        
                if( Cmd.Open())
                {
                    // Rows are loaded into ColsList only when at least one was returned; otherwise
                    // the earlier ColsList is left as it was.
                    if (Cmd.RowCount > 0)
                    {
                        _Eof = false;
                        Clear();
                        _Data.Tables.Add(Cmd.Data);      
                        Record_Load_List();
                        return true;
                    }
                    else
                    {
                        // An empty result is not passed to Metodos.Save_Msg here, unlike in
                        // ListKey; only MsgError is set.
                        MsgError = "No hay datos por mostrar";
                        return false;
                    }
                }
                else
                {
                    Metodos.Save_Msg (this,  Cmd.MSG_Error, "Listar");
                    MsgError = Cmd.MSG_Error; 
                    return false;
                }

            }
            catch (Exception e )
            {
                Metodos.Save_Msg(this, e.Message , "Listar");
                MsgError = e.Message;
                return false;
            }
          
        }

        /// <summary>
        /// Método para cargar la lista  
        /// 
        /// Creado: 24/01/2017
        /// Modificado: 24/01/2017
        /// </summary>
        private void Record_Load_List()
        {
            // ColsList is replaced by the rows, in the order the query returns them.
            ColsList = new List<TRegPresupuesto>();
            // Reads the first table in _Data, which Listar has just added after calling Clear.
            foreach (DataRow Item in  _Data.Tables[0].Rows) 
            {                
               // Record_Col also sets Cols to each new record, so after a load of three rows Cols
               // is the same object as the third entry in ColsList, and changing Cols changes that
               // entry.
               var Reg = Record_Col(Item);   
                                
               ColsList.Add(Reg);               
            }
        }

        /// <summary>
        /// Método que carga un registro en la tabla
        /// 
        /// Creado: 24/01/2017
        /// Modificado: 24/01/2017
        /// </summary>
        private void Record_Load()
        {                   
                 // Cols ends up as the object Record_Col builds and returns from the first row,
                 // since Record_Col assigns Cols itself.
                 Cols = new TRegPresupuesto();
                 Cols = Record_Col(_Data.Tables[0].Rows[0]);                 
        }
                 
        /// <summary>
        /// Método que carga un registro en la tabla
        /// 
        /// Creado: 24/01/2017
        /// Modificado: 24/01/2017
        /// </summary>
        private TRegPresupuesto Record_Col(DataRow pItem)
        {                   
                // Each call builds a fresh record and points Cols at it, so returned records never
                // share an object with one another.
                Cols = new TRegPresupuesto(); 
                                
                // Field<T> with a non-nullable type throws when the column holds DBNull, so a NULL
                // in any of these columns makes the calling ListKey or Listar catch the exception
                // and return false.
                Cols.Empresa = pItem.Field<int>("Empresa")   ;
                
                Cols.Cuenta = pItem.Field<int>("Cuenta")   ;
                
                Cols.Saldo_01 = pItem.Field<decimal>("Saldo_01")   ;
                
                Cols.Saldo_02 = pItem.Field<decimal>("Saldo_02")   ;
                
                Cols.Saldo_03 = pItem.Field<decimal>("Saldo_03")   ;
                
                Cols.Saldo_04 = pItem.Field<decimal>("Saldo_04")   ;
                
                Cols.Saldo_05 = pItem.Field<decimal>("Saldo_05")   ;
                
                Cols.Saldo_06 = pItem.Field<decimal>("Saldo_06")   ;
                
                Cols.Saldo_07 = pItem.Field<decimal>("Saldo_07")   ;
                
                Cols.Saldo_08 = pItem.Field<decimal>("Saldo_08")   ;
                
                Cols.Saldo_09 = pItem.Field<decimal>("Saldo_09")   ;
                
                Cols.Saldo_10 = pItem.Field<decimal>("Saldo_10")   ;
                
                Cols.Saldo_11 = pItem.Field<decimal>("Saldo_11")   ;
                
                Cols.Saldo_12 = pItem.Field<decimal>("Saldo_12")   ;
                
                // The column values must already be of the CLR types named here (int, decimal,
                // DateTime, bool); Field<T> does not convert other types and throws an
                // InvalidCastException instead.
                Cols.Fecha_Actualizacion = pItem.Field<DateTime>("Fecha_Actualizacion")   ;
                
                Cols.Cargado = pItem.Field<bool>("Cargado")   ;
                
                Cols.Centro_Costo = pItem.Field<int>("Centro_Costo")   ;
                
                // The same object is both stored in Cols and returned to the caller.
                return Cols;  
        }
        
        /// <summary>
        /// Metodo que obtiene el consecutivo
        /// 
        /// Creado: 28/12/2016
        /// Modificado: 28/12/2016
        /// </summary>
        public int Next_Identity()
        {
            try
            {
                // -1 is returned for every failure path, so callers can tell a failure from a real
                // value only if the procedure never returns -1 itself.
                int Num = -1;
                var Cmd = new TStoreProcedure(_Transaccion.Conexion);

                // ResultData is set so that the procedure's result set is kept in Cmd.Data, which
                // is read below.
                Cmd.ResultData = true;
                Cmd.SpName = "PL_Consecutivo";

                if (Cmd.Execute())
                {
                    Cmd.Data.TableName = "Consecutivo";
                    // A table with the same name is removed first, because a DataSet throws when a
                    // second table with an existing name is added; repeated calls therefore keep
                    // only the latest result.
                    if (_Data.Tables.Contains("Consecutivo")) _Data.Tables.Remove("Consecutivo");
                    // Unlike ListKey and Listar, nothing is cleared before this add, so other
                    // tables already in _Data stay in place and "Consecutivo" is added after them.
                    _Data.Tables.Add(Cmd.Data);

                    // The result is the first column of the first row; an empty result makes
                    // Rows[0] throw, which the catch below turns into -1.
                    Num =  Cmd.Data.Rows[0].Field<int>(0);
                }
                else
                {
                    // A failed Execute sets MsgError but, unlike the catch below, does not call
                    // Metodos.Save_Msg.
                    MsgError = Cmd.MSG_Error;
                    Num = -1;
                }
                
                return Num;
            }
            catch (Exception e)
            {
                // Exceptions, including an empty result or a first column that is not an int, are
                // logged and reported as -1.
                Metodos.Save_Msg(this, e.Message , "Next_Identity");
                MsgError = e.Message;
                return -1;
            }
        }

    }
}
