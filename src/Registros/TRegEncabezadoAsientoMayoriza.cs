using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Encabezado_Asiento_Mayoriza.
    /// </summary>
    public class TRegEncabezadoAsientoMayoriza
    {
        public int Id { get; set; }
        public DateTime Fecha { get; set; }
    }
}
