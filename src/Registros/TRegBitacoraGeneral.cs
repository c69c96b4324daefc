/*
 * Holds one log row's values as plain settable properties with no logic of its own: the strings
 * start null, the ints at 0, and both DateTime members at DateTime.MinValue until a caller sets
 * them.
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Bitacora_general.
    /// </summary>
    public class TRegBitacoraGeneral
    {
        public int empresa { get; set; }
        public string modulo { get; set; }
        public string tipo_mov { get; set; }
        public string tipo_doc { get; set; }
        public string Documento { get; set; }
        public string Usuario { get; set; }
        public DateTime Fecha_servidor { get; set; }
        public string Comentario { get; set; }
        public DateTime Fecha { get; set; }
        public string Maquina { get; set; }
        public string UsuarioNt { get; set; }
        public int Consecutivo { get; set; }
    }
}
