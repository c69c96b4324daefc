using System.Data;
using WELVAVEX.AccesoDatos;

namespace WELVAVEX.AccesoTablas
{
    /// <summary>The transaction context of a manager: the access that its statements run on.</summary>
    public class TTransaccion
    {
        public Acceso_Generico Conexion { get; }

        public TTransaccion(Acceso_Generico pConexion)
        {
            Conexion = pConexion;
        }
    }

    /// <summary>
    /// Base of every table manager: the access its statements run on, the rows last read (_Data)
    /// and the text of the last error (MsgError, "" until one is recorded).
    /// </summary>
    public class TManagerTable
    {
        protected TTransaccion _Transaccion;
        protected DataSet _Data = new DataSet();
        protected bool _Eof;

        public string MsgError { get; set; } = "";

        public TManagerTable(Acceso_Generico pConexion)
        {
            _Transaccion = new TTransaccion(pConexion);
        }

        /// <summary>Removes every table from _Data, so that the next one added is Tables[0].</summary>
        public void Clear()
        {
            _Data.Tables.Clear();
        }
    }
}
