// Stand-in for Microsoft SQL Server and its client, System.Data.SqlClient: SQL Server can't be had
// here, so these classes keep the client's names and the members that the project calls, and run
// the T-SQL that they are given on PostgreSQL through Npgsql. Every value goes to the server as a
// parameter of unknown type, so PostgreSQL converts it from its context as SQL Server would. The
// T-SQL forms that PostgreSQL has no syntax for are rewritten by TSqlAPostgres, below.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace System.Data.SqlClient
{
    /// <summary>A connection to the database named by a connection string.</summary>
    public class SqlConnection : IDisposable
    {
        internal NpgsqlConnection Npgsql { get; }

        public SqlConnection(string connectionString)
        {
            Npgsql = new NpgsqlConnection(connectionString);
        }

        public void Open() => Npgsql.Open();

        public void Close() => Npgsql.Close();

        public void Dispose() => Npgsql.Dispose();
    }

    public class SqlParameter
    {
        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public class SqlParameterCollection : List<SqlParameter>
    {
        public SqlParameter AddWithValue(string parameterName, object value)
        {
            var p = new SqlParameter { ParameterName = parameterName, Value = value };
            Add(p);
            return p;
        }
    }

    /// <summary>A T-SQL statement or batch, or a stored procedure call, with its parameters.</summary>
    public class SqlCommand
    {
        public string CommandText { get; set; }
        public SqlConnection Connection { get; set; }
        public CommandType CommandType { get; set; } = CommandType.Text;
        public SqlParameterCollection Parameters { get; } = new SqlParameterCollection();

        public SqlCommand(string cmdText, SqlConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }

        public SqlDataReader ExecuteReader() => new SqlDataReader(ToNpgsql().ExecuteReader());

        public int ExecuteNonQuery() => ToNpgsql().ExecuteNonQuery();

        internal NpgsqlCommand ToNpgsql()
        {
            string sql = CommandType == CommandType.StoredProcedure
                ? TSqlAPostgres.LlamadaProcedimiento(CommandText, Parameters)
                : TSqlAPostgres.Traducir(CommandText);
            var cmd = new NpgsqlCommand(sql, Connection.Npgsql);
            foreach (SqlParameter p in Parameters)
            {
                cmd.Parameters.Add(new NpgsqlParameter(p.ParameterName.TrimStart('@'), NpgsqlDbType.Unknown)
                {
                    Value = TSqlAPostgres.Texto(p.Value)
                });
            }
            return cmd;
        }
    }

    public class SqlDataReader
    {
        private readonly NpgsqlDataReader _reader;

        internal SqlDataReader(NpgsqlDataReader reader) { _reader = reader; }

        public bool HasRows => _reader.HasRows;

        public object this[int i] => _reader[i];

        public bool Read() => _reader.Read();

        public void Close() => _reader.Close();
    }

    public class SqlDataAdapter
    {
        private readonly SqlCommand _command;

        public SqlDataAdapter(SqlCommand selectCommand) { _command = selectCommand; }

        public int Fill(DataTable dataTable)
        {
            using var adapter = new NpgsqlDataAdapter(_command.ToNpgsql());
            return adapter.Fill(dataTable);
        }
    }

    /// <summary>
    /// Turns the T-SQL that the project sends into PostgreSQL: only the forms that PostgreSQL has
    /// no syntax for. Names, functions and operators of SQL Server that PostgreSQL can hold are
    /// created by db/schema.sql instead.
    /// </summary>
    internal static class TSqlAPostgres
    {
        /// <summary>A value as the text that PostgreSQL reads from a parameter of unknown type.</summary>
        internal static object Texto(object valor)
        {
            switch (valor)
            {
                case null:
                case DBNull _:
                    return DBNull.Value;
                case string s:
                    return s;
                case bool b:
                    return b ? "true" : "false";
                case DateTime d:
                    return d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                case IFormattable f:
                    return f.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return valor.ToString();
            }
        }

        /// <summary>A stored procedure runs as the PostgreSQL function of that name, with its values in order.</summary>
        internal static string LlamadaProcedimiento(string nombre, SqlParameterCollection parametros)
        {
            var args = new List<string>();
            foreach (SqlParameter p in parametros)
                args.Add("@" + p.ParameterName.TrimStart('@'));
            return "SELECT * FROM " + SinCorchetes(nombre) + "(" + string.Join(", ", args) + ")";
        }

        // DECLARE @RC int, @X type = @pX ... EXECUTE @RC = [dbo].[Proc] @X, ... SELECT @RC
        private static readonly Regex Ejecutar = new Regex(
            @"^\s*DECLARE\s+(?<decl>.*?)\s+EXECUTE\s+@(?<rc>\w+)\s*=\s*(?<proc>[\w\.\[\]]+)(?<args>[^\r\n]*?)\s+SELECT\s+@\k<rc>\s*;?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Declaracion = new Regex(@"@(?<var>\w+)\s+[\w\(\)]+\s*=\s*(?<val>@\w+)", RegexOptions.IgnoreCase);
        private static readonly Regex SugerenciaTabla = new Regex(@"\bwith\s*\(\s*nolock\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex Top = new Regex(@"^(\s*select\s+)top\s*\(?\s*(\d+)\s*\)?\s+", RegexOptions.IgnoreCase);
        private static readonly Regex TablaTemporal = new Regex(@"\binto\s+#(\w+)", RegexOptions.IgnoreCase);
        private static readonly Regex Convertir = new Regex(@"\bconvert\s*\(\s*varchar\s*(\(\s*\d+\s*\))?\s*,", RegexOptions.IgnoreCase);
        private static readonly Regex InicioSentencia = new Regex(@"^\s*(select|drop|insert|update|delete)\b", RegexOptions.IgnoreCase);

        internal static string Traducir(string sql)
        {
            Match m = Ejecutar.Match(sql);
            if (m.Success)
                return LlamadaDeclarada(m);

            sql = SinCorchetes(sql);
            sql = SugerenciaTabla.Replace(sql, "");
            sql = ConvertirEstilo112(sql);
            if (sql.Contains('#'))
                sql = SepararSentencias(TablaTemporal.Replace(sql, "INTO TEMP TABLE $1")).Replace("#", "");
            Match top = Top.Match(sql);
            if (top.Success)
                sql = top.Groups[1].Value + sql.Substring(top.Length).TrimEnd().TrimEnd(';') + " LIMIT " + top.Groups[2].Value;
            return sql;
        }

        private static string LlamadaDeclarada(Match m)
        {
            var valores = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match d in Declaracion.Matches(m.Groups["decl"].Value))
                valores[d.Groups["var"].Value] = d.Groups["val"].Value;
            var args = new List<string>();
            foreach (string a in m.Groups["args"].Value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                string nombre = a.TrimStart('@');
                args.Add(valores.TryGetValue(nombre, out string v) ? v : a);
            }
            return "SELECT " + SinCorchetes(m.Groups["proc"].Value) + "(" + string.Join(", ", args) + ")";
        }

        /// <summary>[name] becomes name, outside string literals.</summary>
        private static string SinCorchetes(string sql)
        {
            var sb = new StringBuilder(sql.Length);
            bool enTexto = false;
            foreach (char c in sql)
            {
                if (c == '\'') enTexto = !enTexto;
                if (!enTexto && (c == '[' || c == ']')) continue;
                sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>CONVERT(varchar, x, 112), the yyyymmdd form, becomes to_char(x, 'YYYYMMDD').</summary>
        private static string ConvertirEstilo112(string sql)
        {
            Match m;
            int desde = 0;
            while ((m = Convertir.Match(sql, desde)).Success)
            {
                int fin = CierreParentesis(sql, m.Index + m.Length);
                string args = fin < 0 ? "" : sql.Substring(m.Index + m.Length, fin - m.Index - m.Length);
                int coma = args.LastIndexOf(',');
                if (coma < 0 || args.Substring(coma + 1).Trim() != "112")
                {
                    desde = m.Index + m.Length;
                    continue;
                }
                string reemplazo = "to_char(" + args.Substring(0, coma).Trim() + ", 'YYYYMMDD')";
                sql = sql.Substring(0, m.Index) + reemplazo + sql.Substring(fin + 1);
                desde = m.Index + reemplazo.Length;
            }
            return sql;
        }

        private static int CierreParentesis(string sql, int desde)
        {
            int nivel = 0;
            for (int i = desde; i < sql.Length; i++)
            {
                if (sql[i] == '(') nivel++;
                else if (sql[i] == ')' && nivel-- == 0) return i;
            }
            return -1;
        }

        /// <summary>
        /// A T-SQL batch may run several statements with no ';' between them: a ';' goes before each
        /// line that starts a statement outside parentheses.
        /// </summary>
        private static string SepararSentencias(string sql)
        {
            var sb = new StringBuilder();
            int nivel = 0;
            bool primera = true;
            foreach (string linea in sql.Split('\n'))
            {
                if (!primera && nivel == 0 && InicioSentencia.IsMatch(linea)
                    && !sb.ToString().TrimEnd().EndsWith("union", StringComparison.OrdinalIgnoreCase))
                    sb.Append(';');
                if (linea.Trim().Length > 0) primera = false;
                foreach (char c in linea)
                    nivel += c == '(' ? 1 : c == ')' ? -1 : 0;
                sb.Append(linea).Append('\n');
            }
            return sb.ToString();
        }
    }
}
