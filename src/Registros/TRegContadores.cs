/*
 * A named counter per company and period start; the tests save Nombre with trailing spaces and
 * read value 8 back under the trimmed name.
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Contadores.
    /// </summary>
    public class TRegContadores
    {
        public int Empresa { get; set; }
        public DateTime InicioPeriodo { get; set; }
        public string Nombre { get; set; }
        public int value { get; set; }
        public DateTime Fecha_Actualizacion { get; set; }
    }
}
