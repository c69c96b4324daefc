/*
 * A budget snapshot between InicioPeriodo and FinPeriodo, with the same twelve balances and
 * Centro_Costo as TRegPresupuesto but without Cargado.
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Presupuesto_Hist.
    /// </summary>
    public class TRegPresupuestoHist
    {
        public int Empresa { get; set; }
        public DateTime InicioPeriodo { get; set; }
        public DateTime FinPeriodo { get; set; }
        public int Cuenta { get; set; }
        /// <summary>
        /// It starts at Saldo_01, because budget rows have no Saldo_00.
        /// </summary>
        public decimal Saldo_01 { get; set; }
        public decimal Saldo_02 { get; set; }
        public decimal Saldo_03 { get; set; }
        public decimal Saldo_04 { get; set; }
        public decimal Saldo_05 { get; set; }
        public decimal Saldo_06 { get; set; }
        public decimal Saldo_07 { get; set; }
        public decimal Saldo_08 { get; set; }
        public decimal Saldo_09 { get; set; }
        public decimal Saldo_10 { get; set; }
        public decimal Saldo_11 { get; set; }
        public decimal Saldo_12 { get; set; }
        public DateTime Fecha_Actualizacion { get; set; }
        public int Centro_Costo { get; set; }
    }
}
