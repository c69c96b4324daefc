/*
 * An amount pair for an account of a company at a period start; the account field is spelled
 * cuenta in lower case and holds an int.
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla CierreFiscal.
    /// </summary>
    public class TRegCierreFiscal
    {
        public int Empresa { get; set; }
        public DateTime PeriodoIni { get; set; }
        public int cuenta { get; set; }
        public decimal Monto1 { get; set; }
        public decimal Monto2 { get; set; }
        public DateTime Fecha_Actualizacion { get; set; }
    }
}
