namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Estados de un asiento (columna Estado de Encabezado_Asiento).
    /// </summary>
    public enum ELD_EstadoAsiento
    {
        Digitado = 1,
        Aprobado = 2,
        Aplicado = 3,
        Anulado = 4
    }
}
