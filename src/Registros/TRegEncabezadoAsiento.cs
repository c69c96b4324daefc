/*
 * A journal entry header with its state, totals, the logins that typed, approved, applied,
 * annulled, changed or reversed it, and the display names and number that reads fill in.
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Encabezado_Asiento.
    /// </summary>
    public class TRegEncabezadoAsiento
    {
        /// <summary>
        /// Filled by saving; in the tests it is drawn from the ASIENTOS counter kept at empresa 0.
        /// </summary>
        public int id { get; set; }
        public int Tipo { get; set; }
        public int Numero { get; set; }
        public string Descripcion { get; set; }
        public DateTime Fecha { get; set; }
        public int Estado { get; set; }
        public decimal Debitos { get; set; }
        public decimal Creditos { get; set; }
        public int empresa { get; set; }
        public DateTime Digitado { get; set; }
        public string DigitadoX { get; set; }
        public string AprobadoX { get; set; }
        public string AplicadoX { get; set; }
        public string AnuladoX { get; set; }
        public string Modificado { get; set; }
        public string Reversado { get; set; }
        /// <summary>
        /// A lock flag: ModificarEstado leaves a locked header in its state until
        /// DesbloquearAsientos clears the flag.
        /// </summary>
        public bool Utilizado { get; set; }
        public bool Creacionlocal { get; set; }
        public DateTime Fecha_Actualizacion { get; set; }
        public int? Tipo_Anulacion { get; set; }
        public int Modulo { get; set; }
        public int Asiento_ID { get; set; }
        public string Usuario_Modifica { get; set; }
        public DateTime Usuario_Fecha_Actualiza { get; set; }
        public string DigitadoXNombre { get; set; }
        public string AprobadoXNombre { get; set; }
        public string AplicadoXNombre { get; set; }
        public string AnuladoXNombre { get; set; }
        public string ModificadoNombre { get; set; }
        public string ReversadoNombre { get; set; }
        /// <summary>
        /// Built from the trimmed type name, a dash and Numero padded to two digits: type "DIA"
        /// with 7 gives "DIA-07", and with 123 gives "DIA-123".
        /// </summary>
        public string pNumero { get; set; }
    }
}
