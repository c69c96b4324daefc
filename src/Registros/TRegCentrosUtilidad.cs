/*
 * Mirrors TRegCentrosCost field for field, with the same types: int ID and Numero, name, title and
 * description, and the same two change stamps.
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Centros_Utilidad.
    /// </summary>
    public class TRegCentrosUtilidad
    {
        public int ID { get; set; }
        public int Empresa { get; set; }
        public int Numero { get; set; }
        public string Nombre { get; set; }
        public string Titulo { get; set; }
        public string Descripcion { get; set; }
        public DateTime Fecha_Actualizacion { get; set; }
        public string Usuario_Modifica { get; set; }
        public DateTime Usuario_Fecha_Actualiza { get; set; }
    }
}
