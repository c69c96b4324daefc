namespace WELVAVEX.AccesoDatos
{
    /// <summary>
    /// The access to one database, made from its connection string. Every query object built on it
    /// opens a connection from that string for its statement (the client pools them).
    /// </summary>
    public class Acceso_Generico
    {
        public string StringDeConexion { get; }

        public Acceso_Generico(string pStringDeConexion)
        {
            StringDeConexion = pStringDeConexion;
        }
    }
}
