namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Fila de un resultado de errores (tipo, NombreIng, NombreAre, NombreDepto, NombreSec, NombreOf) leído por TContabilidad; no mapea una tabla.
    /// </summary>
    public class TRegErrores
    {
        public int id { get; set; }
        public string MsgError { get; set; }
    }
}
