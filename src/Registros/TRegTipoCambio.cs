/*
 * An exchange-rate row for a company, a currency and a date; TipoCambio, Compra and Venta are
 * double, not decimal like the amounts elsewhere.
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Tipo_Cambios.
    /// </summary>
    public class TRegTipoCambio
    {
        public int Empresa { get; set; }
        public int Moneda { get; set; }
        public DateTime Fecha { get; set; }
        public double TipoCambio { get; set; }
        public double Compra { get; set; }
        public double Venta { get; set; }
        public DateTime Fecha_Actualizacion { get; set; }
    }
}
