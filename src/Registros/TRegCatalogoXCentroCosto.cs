/*
 * The balances of one account under one cost center: ID and Centro_Costo are ints, with thirteen
 * balances Saldo_00 to Saldo_12 as in the chart row.
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Catalogo_x_Centro_Costo.
    /// </summary>
    public class TRegCatalogoXCentroCosto
    {
        public int Empresa { get; set; }
        public int ID { get; set; }
        public int Centro_Costo { get; set; }
        public decimal Saldo_00 { get; set; }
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
        /// <summary>
        /// Estado is text here, while TRegCatalogo and TRegCentroCosto hold Estado as an int.
        /// </summary>
        public string Estado { get; set; }
        public bool EsHijo { get; set; }
        public DateTime Fecha_Actualizacion { get; set; }
        /// <summary>
        /// Monto is a single decimal kept apart from the thirteen numbered balances.
        /// </summary>
        public decimal Monto { get; set; }
    }
}
