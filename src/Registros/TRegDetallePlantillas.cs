/*
 * One line of a template, numbered by Linea under Plantilla, with the same display fields as a
 * journal line: CuentaStr, NombreCuenta and Centro_CostoStr.
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Detalle_Plantillas.
    /// </summary>
    public class TRegDetallePlantillas
    {
        public int Plantilla { get; set; }
        public int Linea { get; set; }
        public int Cuenta { get; set; }
        public string CuentaStr { get; set; }
        public string NombreCuenta { get; set; }
        public DateTime? Fecha { get; set; }
        public string Documento { get; set; }
        public string Descripcion { get; set; }
        /// <summary>
        /// Credito and Debito are decimal amounts here, whereas the Credito of a journal line is a
        /// flag.
        /// </summary>
        public decimal Credito { get; set; }
        public decimal Debito { get; set; }
        public DateTime Fecha_Actualizacion { get; set; }
        public int Centro_Costo { get; set; }
        public string Centro_CostoStr { get; set; }
    }
}
