/*
 * One chart-of-accounts row: a text account code with its name, type, level and parents, thirteen
 * decimal balances Saldo_00 to Saldo_12, and the update and change stamps.
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Catalogo.
    /// </summary>
    public class TRegCatalogo
    {
        public int Empresa { get; set; }
        /// <summary>
        /// The tests read this only after TCatalogo.ListKeyCuenta has run, then pass it as the int
        /// Cuenta of journal lines.
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// Text code such as "1-01"; journal lines store the int ID instead and get this text back
        /// as CuentaStr.
        /// </summary>
        public string Cuenta { get; set; }
        public string Nombre { get; set; }
        public string Padres { get; set; }
        public int Tipo { get; set; }
        public int Nivel { get; set; }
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
        public int Estado { get; set; }
        public DateTime Fecha_Actualizacion { get; set; }
        public string CuentaSAP { get; set; }
        public string Usuario_Modifica { get; set; }
        public DateTime Usuario_Fecha_Actualiza { get; set; }
        public string ColumnaNombre { get; set; }
        public decimal Total { get; set; }
        public bool CambiaTipo { get; set; }
    }
}
