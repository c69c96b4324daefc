namespace WELVAVEX.Contabilidad;

//<summary>
//Clase que contiene todos los Métodos que interactuan con la base de de datos y Tabla (SAP_Dimensiones)
//</summary>
using System;
using System.Collections.Generic;
using System.Data;
using WELVAVEX.AccesoTablas;
using WELVAVEX.Mensajes;

/// <summary>
/// Data access for the SAP_Dimensiones table, keyed by Empresa and Dimension_ID. It follows the
/// same pattern as TPresupuestoHist: public methods return false and fill MsgError instead of
/// throwing.
/// </summary>
public class TSAPDimensiones : TManagerTable
{
    #region Metodos
    #region "Cols, ColsList"
    /// <summary>
    /// Propiedad que contiene los campos de la tabla SAP_Dimensiones
    /// </summary>
    public TRegSAPDimensiones Cols { get; set; }

    /// <summary>
    /// Propiedad que contiene una lista de los campos de la tabla SAP_Dimensiones
    /// </summary>
    public List<TRegSAPDimensiones> ColsList { get; set; }
    #endregion
    #region "New"
    /// <summary>
    /// Constructor de la clase TSAPDimensiones
    /// </summary>
    ///<param name="pConexion">Objeto de tipo acceso generico que contiene la cadena de conexión</param>
    public TSAPDimensiones(Acceso_Generico pConexion) : base(pConexion)
    {
        // Starts with an empty record and list, so Cols can be read before any query has run.
        Cols = new();
        ColsList = new();
        MsgError = "";
    }
    #endregion
    #region "Modificar"
    /// <summary>
    /// Modifica los campos de la clase TSAPDimensiones
    /// </summary>
    public bool Modificar()
    {
        try
        {
            bool Result = true;

            //Modificando
            TUpdate SQLUpdate = new (_Transaccion.Conexion);
            SQLUpdate.Table = "SAP_Dimensiones";
            SQLUpdate.SetValue("Dimension_Nombre", new TValue(Cols.Dimension_Nombre));
            SQLUpdate.SetValue("Dimension_Activa", new TValue(Cols.Dimension_Activa));
            SQLUpdate.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
            SQLUpdate.Where(new TField("Dimension_ID"), OperadoresFiltros.Igual, new TValue(Cols.Dimension_ID));
            // A failed Execute is logged and copied to MsgError. Exceptions take the same path in
            // the catch block.
            if (!SQLUpdate.Execute())
            {
                Metodos.Save_Msg(this, SQLUpdate.MSG_Error, "Modificar");
                MsgError = SQLUpdate.MSG_Error;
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
    #endregion
    #region "Eliminar"
    /// <summary>
    /// Elimina los campos de la clase TSAPDimensiones
    /// </summary>
    public bool Eliminar()
    {
        try
        {
            bool Result = true;

            //Eliminando
            TDelete SQLDelete = new (_Transaccion.Conexion);
            SQLDelete.Table = "SAP_Dimensiones";
            SQLDelete.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
            SQLDelete.Where(new TField("Dimension_ID"), OperadoresFiltros.Igual, new TValue(Cols.Dimension_ID));
            if (!SQLDelete.Execute())
            {
                Metodos.Save_Msg(this, SQLDelete.MSG_Error, "Eliminar");
                MsgError = SQLDelete.MSG_Error;
                Result = false;
            }

            return Result;
        }
        catch (Exception Ex)
        {
            Metodos.Save_Msg(this, Ex.Message, "Eliminar");
            MsgError = Ex.Message;
            return false;
        }
    }
    #endregion
    #region "ListKey"
    /// <summary>
    /// Lista una llave de la tabla
    /// </summary>
    public bool ListKey()
    {
        try
        {
            //Declarando Variables

            //Consultando
            TQuery SQLSelect = new (_Transaccion.Conexion);
            SQLSelect.Selected(new TField("A", "Empresa"));
            SQLSelect.Selected(new TField("A", "Dimension_ID"));
            SQLSelect.Selected(new TField("A", "Dimension_Nombre"));
            SQLSelect.Selected(new TField("A", "Dimension_Activa"));
            SQLSelect.From(new("SAP_Dimensiones", "A"));
            SQLSelect.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
            SQLSelect.Where(new TField("A", "Dimension_ID"), OperadoresFiltros.Igual, new TValue(Cols.Dimension_ID));
            //Preguntando si fue todo exitoso
            if (SQLSelect.Open())
            {
                // Only a non-empty result clears _Data and replaces Cols. Otherwise the previous
                // state stays.
                if (SQLSelect.RowCount > 0)
                {
                    _Eof = false;
                    Clear();
                    _Data.Tables.Add(SQLSelect.Data);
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
                Metodos.Save_Msg(this, SQLSelect.MSG_Error, "ListKey");
                MsgError = SQLSelect.MSG_Error;
                return false;
            }
        }
        catch (Exception Ex)
        {
            Metodos.Save_Msg(this, Ex.Message, "ListKey");
            MsgError = Ex.Message;
            return false;
        }
    }
    #endregion
    #region Insertar
    /// <summary>
    /// Metodo para guardar los datos de la clase TSAPDimensiones
    /// </summary>
    public bool Guardar()
    {
        try
        {
            bool Result = true;

            //Guardando
            TInsert SQLInsert = new (_Transaccion.Conexion);
            SQLInsert.Table = "SAP_Dimensiones";
            SQLInsert.Into("Empresa", new TValue(Cols.Empresa));
            SQLInsert.Into("Dimension_ID", new TValue(Cols.Dimension_ID));
            SQLInsert.Into("Dimension_Nombre", new TValue(Cols.Dimension_Nombre));
            SQLInsert.Into("Dimension_Activa", new TValue(Cols.Dimension_Activa));

            if (!SQLInsert.Execute())
            {
                Metodos.Save_Msg(this, SQLInsert.MSG_Error, "Guardar");
                MsgError = SQLInsert.MSG_Error;
                Result = false;
            }

            //Retornando
            return Result;
        }
        catch (Exception Ex)
        {
            Metodos.Save_Msg(this, Ex.Message, "Guardar");
            MsgError = Ex.Message;
            return false;
        }
    }
    #endregion
    #region "Listar"
    /// <summary>
    /// Hace un listado de los campos y los guarda en la propiedad ColsList
    /// </summary>
    public bool Listar(ParamFilter pParam)
    {
        try
        {
            //Declarando Variables

            //Consultando
            TQuery SQLSelect = new (_Transaccion.Conexion);
            SQLSelect.Selected(new TField("A", "Empresa"));
            SQLSelect.Selected(new TField("A", "Dimension_ID"));
            SQLSelect.Selected(new TField("A", "Dimension_Nombre"));
            SQLSelect.Selected(new TField("A", "Dimension_Activa"));
            SQLSelect.From(new("SAP_Dimensiones", "A"));

            //Filtros Opcionales
            if (pParam.Empresa > 0)
            {
                SQLSelect.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
            }

            //Filtros Opcionales
            if (pParam.Id > 0)
            {
                SQLSelect.Where(new TField("A", "Dimension_ID"), OperadoresFiltros.Igual, new TValue(pParam.Id));
            }

            //Preguntando si fue todo exitoso
            if (SQLSelect.Open())
            {
                // An empty result returns false with a fixed message and is not logged.
                if (SQLSelect.RowCount > 0)
                {
                    _Eof = false;
                    Clear();
                    _Data.Tables.Add(SQLSelect.Data);
                    // The rows replace what ColsList held before.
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
                Metodos.Save_Msg(this, SQLSelect.MSG_Error, "Listar");
                MsgError = SQLSelect.MSG_Error;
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
    #endregion
    #region "Métodos de los registros"
    /// <summary>
    /// Función para extraer los datos de la lista para cargarlos en la propiedad ColsList
    /// </summary>
    private void Record_Load_List()
    {
        ColsList = new List<TRegSAPDimensiones>();
        //Recorriendo los registos
        foreach (DataRow Item in _Data.Tables[0].Rows)
        {
            TRegSAPDimensiones Reg = Record_Col(Item);
            ColsList.Add(Reg);
        }
    }
    /// <summary>
    /// Configura el los datos del Datatable en los campos de la Clase TSAPDimensiones
    /// </summary>
    private void Record_Load()
    {
        Cols = new TRegSAPDimensiones();
        Cols = Record_Col(_Data.Tables[0].Rows[0]);
    }
    /// <summary>
    /// Carga los campos de una fila con los valores del datatable
    /// </summary>
    private TRegSAPDimensiones Record_Col(DataRow pItem)
    {
        // Assigns to the Cols property, so every call replaces Cols with the row just read.
        Cols = new TRegSAPDimensiones();
        Cols.Empresa = pItem.Field<int>("Empresa");
        Cols.Dimension_ID = pItem.Field<int>("Dimension_ID");
        Cols.Dimension_Nombre = pItem.Field<string>("Dimension_Nombre");
        Cols.Dimension_Activa = pItem.Field<bool>("Dimension_Activa");

        //Retornando
        return Cols;
    }
    #endregion
    #region "Consecutivo"
    /// <summary>
    /// Nos proporciona el Siguiente Consecutivo que tiene la Tabla.
    /// El valor es retornado por el método.
    /// </summary>
    public int Next_Identity()
    {
        try
        {
            //Declarando Variables
            int Result = -1;

            //Extrayendo el siguiente consecutivo
            TStoreProcedure SQLProcedure = new (_Transaccion.Conexion);
            SQLProcedure.ResultData = true;
            SQLProcedure.SpName = "PL_Consecutivo";
            if (SQLProcedure.Execute())
            {
                SQLProcedure.Data.TableName = "Consecutivo";
                // The result table is added after any tables already in _Data.
                if (_Data.Tables.Contains("Consecutivo")) _Data.Tables.Remove("Consecutivo");
                _Data.Tables.Add(SQLProcedure.Data);
                // An empty result throws on Rows[0], and the catch block returns -1.
                Result = SQLProcedure.Data.Rows[0].Field<int>(0);
            }
            else
            {
                MsgError = SQLProcedure.MSG_Error;
                Result = -1;
            }

            //Retornando
            return Result;
        }
        catch (Exception Ex)
        {
            Metodos.Save_Msg(this, Ex.Message, "Next_Identity");
            MsgError = Ex.Message;
            return -1;
        }
    }
    #endregion
    #endregion
}
