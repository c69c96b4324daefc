/*
 * A subtype of an account Tipo per company, with two int orderings, OrdenadoX and OrdenFiscal,
 * plus the change stamps.
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla SubTipos_Cuentas.
    /// </summary>
    public class TRegSubTiposCuentas
    {
        public int ID { get; set; }
        public int Tipo { get; set; }
        public int Empresa { get; set; }
        public string Nombre { get; set; }
        public int OrdenadoX { get; set; }
        public int OrdenFiscal { get; set; }
        public DateTime Fecha_Actualizacion { get; set; }
        public string Usuario_Modifica { get; set; }
        public DateTime Usuario_Fecha_Actualiza { get; set; }
    }
}
