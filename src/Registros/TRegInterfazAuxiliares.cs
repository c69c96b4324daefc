/*
 * An interface batch header per company, with a completion flag, an error message, the linked
 * Asiento_ID and a Total.
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Interfaz_Auxiliares.
    /// </summary>
    public class TRegInterfazAuxiliares
    {
        public int Empresa { get; set; }
        public int ID { get; set; }
        public int Tipo { get; set; }
        public DateTime Fecha { get; set; }
        public string Descripcion { get; set; }
        public bool Terminado { get; set; }
        public int IdModulo { get; set; }
        public string MsgError { get; set; }
        public int Asiento_ID { get; set; }
        /// <summary>
        /// Total is an int here, while the chart records hold Total as a decimal.
        /// </summary>
        public int Total { get; set; }
    }
}
