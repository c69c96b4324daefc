using System.Collections.Generic;
using System.Data;

namespace WELVAVEX.AccesoDatos
{
    public enum TTipoParamSP
    {
        tpNinguno
    }

    /// <summary>
    /// A stored procedure call with its values in order. With ResultData, Execute reads the first
    /// result into Data, the same table on every read.
    /// </summary>
    public class TStoreProcedure : TStandarQuery
    {
        private readonly TParametros _Parametros = new TParametros();
        private DataTable _Datos;

        public string SpName { get; set; }
        public bool ResultData { get; set; }
        public DataTable Data => _Datos;

        public TStoreProcedure(Acceso_Generico pConexion) : base(pConexion) { }

        public void Param(TValue pValor, TTipoParamSP pTipo = TTipoParamSP.tpNinguno)
        {
            _Parametros.Agregar(pValor.Valor);
        }

        public bool Execute()
        {
            _Datos = ResultData ? new DataTable() : null;
            return Ejecutar(SpName, _Parametros, _Datos, CommandType.StoredProcedure);
        }
    }
}
