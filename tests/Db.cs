using Npgsql;
using WELVAVEX.AccesoDatos;

namespace WELVAVEX.Contabilidad.Tests
{
    /// <summary>The test database (CONTABILIDAD_DB, as in the README) and a company number of each test's own.</summary>
    public static class Db
    {
        public static readonly string Cadena = Environment.GetEnvironmentVariable("CONTABILIDAD_DB")
            ?? "Host=localhost;Database=contabilidad;Username=contabilidad;Password=contabilidad";

        private static int _Empresa = (int)(DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond % 1_000_000) * 1000;

        public static Acceso_Generico Conexion() => new Acceso_Generico(Cadena);

        // Steps of two, so that the "another company" a test makes as its own number + 1 is never another test's.
        public static int NuevaEmpresa() => Interlocked.Add(ref _Empresa, 2);

        /// <summary>Runs SQL directly, for rows that other modules fill and for checks; values go as $1, $2, ...</summary>
        public static object Valor(string pSql, params object[] pValores)
        {
            using var con = new NpgsqlConnection(Cadena);
            con.Open();
            using var cmd = new NpgsqlCommand(pSql, con);
            foreach (object v in pValores) cmd.Parameters.Add(new NpgsqlParameter { Value = v });
            return cmd.ExecuteScalar();
        }
    }
}
