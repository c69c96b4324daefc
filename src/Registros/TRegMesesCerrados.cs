/*
 * Marks a period of a company as closed, with the closing date, the last change and the user login
 * of that change.
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Meses_Cerrados.
    /// </summary>
    public class TRegMesesCerrados
    {
        public int Empresa { get; set; }
        public DateTime Periodo { get; set; }
        public DateTime Fecha_Cierre { get; set; }
        public DateTime Fecha_Actualizacion { get; set; }
        public DateTime Ultima_Modificacion { get; set; }
        public string Usuario { get; set; }
    }
}
