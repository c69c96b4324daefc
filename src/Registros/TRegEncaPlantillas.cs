/*
 * A template header per company, with its type and entry type as ints, an approval flag and a
 * comment.
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Enca_Plantillas.
    /// </summary>
    public class TRegEncaPlantillas
    {
        public int ID { get; set; }
        public int Empresa { get; set; }
        public int Tipo { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public int Tipo_Asiento { get; set; }
        public bool Aprobado { get; set; }
        public string Comentario { get; set; }
        public bool Recurrencia { get; set; }
        /// <summary>
        /// FechaIni, FechaFin and FechaAct are nullable, so a template can leave them empty, unlike
        /// the non-nullable Fecha_Actualizacion.
        /// </summary>
        public DateTime? FechaIni { get; set; }
        public DateTime? FechaFin { get; set; }
        public DateTime? FechaAct { get; set; }
        public DateTime Fecha_Actualizacion { get; set; }
        public string Usuario_Modifica { get; set; }
        public DateTime Usuario_Fecha_Actualiza { get; set; }
    }
}
