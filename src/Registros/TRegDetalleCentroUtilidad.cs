/*
 * Links a center to a reference of a given type with a share; Porcentaje is an int, so shares are
 * whole numbers.
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Detalle_CentroUtilidad.
    /// </summary>
    public class TRegDetalleCentroUtilidad
    {
        public int Centro { get; set; }
        public int TipoRef { get; set; }
        public int Referencia { get; set; }
        public int Porcentaje { get; set; }
        public DateTime Fecha_Actualizacion { get; set; }
    }
}
