/*
 * One line of a journal entry, attached to the header whose id is held in Asiento.
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Detalle_Asiento.
    /// </summary>
    public class TRegDetalleAsiento
    {
        public int Asiento { get; set; }
        public int Linea { get; set; }
        /// <summary>
        /// This is the catalog ID, not the text code. Listing fills CuentaStr and NombreCuenta from
        /// it, and it leaves NombreCuenta null when the chart has no such account.
        /// </summary>
        public int Cuenta { get; set; }
        public string CuentaStr { get; set; }
        public string NombreCuenta { get; set; }
        public decimal Monto { get; set; }
        /// <summary>
        /// The tests set only Debe or Haber. Listing returns Credito false for a debit line and
        /// true otherwise, with Monto holding the nonzero side.
        /// </summary>
        public bool Credito { get; set; }
        public string Referencia { get; set; }
        public string Referencia2 { get; set; }
        public DateTime Fecha { get; set; }
        public string Documento { get; set; }
        public int Centro_Costo { get; set; }
        public string Centro_CostoStr { get; set; }
        public DateTime Fecha_Actualizacion { get; set; }
        public int TipoDoc { get; set; }
        public string pNumero { get; set; }
        public decimal Debe { get; set; }
        public decimal Haber { get; set; }
    }
}
