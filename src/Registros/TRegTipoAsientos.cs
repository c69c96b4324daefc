/*
 * A journal entry type per company, with Mensual and Auxiliar flags; its trimmed Nombre prefixes
 * entry numbers, so type "DIA" gives "DIA-07".
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Tipo_Asientos.
    /// </summary>
    public class TRegTipoAsientos
    {
        public int ID { get; set; }
        public int Empresa { get; set; }
        public string Nombre { get; set; }
        public bool Mensual { get; set; }
        public bool Auxiliar { get; set; }
        public DateTime Fecha_Actualizacion { get; set; }
        public string Usuario_Modifica { get; set; }
        public DateTime Usuario_Fecha_Actualiza { get; set; }
    }
}
