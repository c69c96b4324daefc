/*
 * One numbered line of an interface batch, under the batch ID, with a single Monto whose side
 * Credito gives.
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Detalle_Interfaz_Auxiliares.
    /// </summary>
    public class TRegDetalleInterfazAuxiliares
    {
        public int Empresa { get; set; }
        public int ID { get; set; }
        public int Linea { get; set; }
        public int Cuenta { get; set; }
        public decimal Monto { get; set; }
        public string Descripcion { get; set; }
        public bool Credito { get; set; }
        /// <summary>
        /// fecha and documento are lower case here, unlike the Fecha and Documento of the other
        /// line records.
        /// </summary>
        public DateTime fecha { get; set; }
        public string documento { get; set; }
        public int Centro_Costo { get; set; }
        public int TipoDoc { get; set; }
    }
}
