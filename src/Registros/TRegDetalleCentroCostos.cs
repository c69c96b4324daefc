using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Detalle_CentroCostos.
    /// </summary>
    public class TRegDetalleCentroCostos
    {
        public int Centro { get; set; }
        public int Cuenta { get; set; }
        public DateTime Fecha_Actualizacion { get; set; }
    }
}
