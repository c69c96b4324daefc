/*
 * Per-company settings: two ints, TipoAsiento and EstadAsienInterface, and six text fields,
 * CaractReport, RepAsientos and the four Rep_ fields, with the change stamps.
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Parametros.
    /// </summary>
    public class TRegParametros
    {
        public int Empresa { get; set; }
        public int TipoAsiento { get; set; }
        public int EstadAsienInterface { get; set; }
        public string CaractReport { get; set; }
        public string RepAsientos { get; set; }
        public DateTime Fecha_Actualizacion { get; set; }
        public string Rep_BalanceSit { get; set; }
        public string Rep_DiarioGral { get; set; }
        public string Usuario_Modifica { get; set; }
        public DateTime Usuario_Fecha_Actualiza { get; set; }
        /// <summary>
        /// Rep_AsientoDiario and Rep_EstadoResult come after the change stamps, apart from the
        /// other two Rep_ fields.
        /// </summary>
        public string Rep_AsientoDiario { get; set; }
        public string Rep_EstadoResult { get; set; }
    }
}
