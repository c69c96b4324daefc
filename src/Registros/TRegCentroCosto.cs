/*
 * Holds one cost center by its int ID and its text code, with a second int state, Estado_CXCC, and
 * an int Cuenta beside its own Estado.
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Catalogo_Centro_Costo (con el estado de Catalogo_x_Centro_Costo).
    /// </summary>
    public class TRegCentroCosto
    {
        public int Empresa { get; set; }
        public int ID { get; set; }
        /// <summary>
        /// A text code such as "ADM" in the tests, while journal lines store the int ID in their
        /// Centro_Costo.
        /// </summary>
        public string Centro_Costo { get; set; }
        public string Nombre { get; set; }
        public string Padres { get; set; }
        public int Nivel { get; set; }
        public int Estado { get; set; }
        public DateTime Fecha_Actualizacion { get; set; }
        public string Usuario_Modifica { get; set; }
        public DateTime Usuario_Fecha_Actualiza { get; set; }
        public int Estado_CXCC { get; set; }
        public int Cuenta { get; set; }
    }
}
