using System;
using System.Collections.Generic;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Encabezado de un asiento recibido de otro módulo (TCBAsiento); se inserta en la tabla Interfaz_Auxiliares con sus líneas.
    /// </summary>
    public class TRegAsientoEncabezado
    {
        public int IDAsiento { get; set; }
        public int Empresa { get; set; }
        public int Tipo { get; set; }
        public DateTime Fecha { get; set; }
        public string Descripcion { get; set; }
        public int ID { get; set; }
        public List<TRegAsientoDetalle> Detalle { get; set; } = new List<TRegAsientoDetalle>();
    }
}
