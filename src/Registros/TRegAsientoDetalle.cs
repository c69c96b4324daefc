namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Línea de un asiento recibido de otro módulo (TCBAsiento); se inserta en la tabla Detalle_Interfaz_Auxiliares.
    /// </summary>
    public class TRegAsientoDetalle
    {
        public int Linea { get; set; }
        public int Cuenta { get; set; }
        public string Descripcion { get; set; }
        public string Documento { get; set; }
        public int CentroCosto { get; set; }
        public decimal MontoCredito { get; set; }
        public decimal MontoDebito { get; set; }
    }
}
