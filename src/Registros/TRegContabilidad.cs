using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Datos de contador y de aplicación masiva (TContabilidad): tabla Contadores y procedimientos SigContadorGen, SigContador y AplicaAsientoMasivo.
    /// </summary>
    public class TRegContabilidad
    {
        public string Nombre { get; set; }
        public int Empresa { get; set; }
        public DateTime Inicio { get; set; }
        public int Numero { get; set; }
        public DateTime Fecha { get; set; }
        public bool Aplica { get; set; }
        public string Usuario { get; set; }
    }
}
