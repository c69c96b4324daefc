/*
 * Ties an int account of a company to a user and a role, both held as short, and carries the
 * account's name.
 */
namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Registro de la tabla Catalogo_RestriccionFAS.
    /// </summary>
    public class TRegCatalogoRestriccionFAS
    {
        public int Empresa { get; set; }
        public short Usuario_Id { get; set; }
        public short Rol_Id { get; set; }
        public int Cuenta { get; set; }
        public string Nombre { get; set; }
    }
}
