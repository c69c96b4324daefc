namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Modulos_Concilia.
    /// </summary>
    public class TRegModulosConcilia
    {
        public string Modulo_Nombre { get; set; }
        public int Modulo_Constante { get; set; }
        public string Modulo_Despliegue { get; set; }
    }
}
