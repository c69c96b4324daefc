namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla SAP_Dimensiones.
    /// </summary>
    public class TRegSAPDimensiones
    {
        public int Empresa { get; set; }
        public int Dimension_ID { get; set; }
        public string Dimension_Nombre { get; set; }
        public bool Dimension_Activa { get; set; }
    }
}
