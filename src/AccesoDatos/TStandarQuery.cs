using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace WELVAVEX.AccesoDatos
{
    /// <summary>
    /// Base of the statements: the access they run on, their filters and the text of the last
    /// database error (MSG_Error).
    /// </summary>
    public abstract class TStandarQuery
    {
        public enum OperadoresFiltros
        {
            Igual,
            Diferente,
            Menor,
            MenorIgual,
            MayorIgual,
            /// <summary>In a list (TConjunto), in raw SQL text (TField) or in a subquery.</summary>
            In,
            /// <summary>Matches the pattern followed by anything.</summary>
            Like,
            /// <summary>Begins with the given value.</summary>
            LIKE_INI
        }

        protected readonly Acceso_Generico _Conexion;

        /// <summary>The filters: each inner list is one condition, its members joined by OR.</summary>
        protected readonly List<List<TWhere>> _Where = new List<List<TWhere>>();

        public string MSG_Error { get; protected set; } = "";

        protected TStandarQuery(Acceso_Generico pConexion)
        {
            _Conexion = pConexion;
        }

        public void Where(object pIzquierda, OperadoresFiltros pOperador, object pDerecha)
        {
            _Where.Add(new List<TWhere> { new TWhere(pIzquierda, pOperador, pDerecha) });
        }

        /// <summary>With a subquery and a null value, the filter takes its set from the subquery.</summary>
        public void Where(object pIzquierda, OperadoresFiltros pOperador, object pDerecha, TQuery pSubConsulta)
        {
            _Where.Add(new List<TWhere> { new TWhere(pIzquierda, pOperador, pDerecha, pSubConsulta) });
        }

        private protected string SqlWhere(TParametros pParametros)
        {
            if (_Where.Count == 0) return "";
            return " WHERE " + string.Join(" AND ", _Where.Select(o => o.Count == 1
                ? o[0].Sql(pParametros)
                : "(" + string.Join(" OR ", o.Select(w => w.Sql(pParametros))) + ")"));
        }

        /// <summary>
        /// Runs a statement with its values as parameters: into pDatos when it is given, else for
        /// its effect. On a database error it returns false and leaves the text in MSG_Error.
        /// </summary>
        private protected bool Ejecutar(string pSql, TParametros pParametros, DataTable pDatos,
            CommandType pTipo = CommandType.Text)
        {
            try
            {
                using var conexion = new SqlConnection(_Conexion.StringDeConexion);
                var comando = new SqlCommand(pSql, conexion) { CommandType = pTipo };
                for (int i = 0; i < pParametros.Valores.Count; i++)
                    comando.Parameters.AddWithValue("@p" + i, pParametros.Valores[i] ?? DBNull.Value);
                conexion.Open();
                if (pDatos != null)
                    new SqlDataAdapter(comando).Fill(pDatos);
                else
                    comando.ExecuteNonQuery();
                MSG_Error = "";
                return true;
            }
            catch (Exception ex)
            {
                MSG_Error = ex.Message;
                return false;
            }
        }
    }

    /// <summary>One condition: izquierda operador derecha.</summary>
    public class TWhere
    {
        private readonly TExpresion _Izquierda;
        private readonly TStandarQuery.OperadoresFiltros _Operador;
        private readonly object _Derecha;
        private readonly TQuery _SubConsulta;

        public TWhere(object pIzquierda, TStandarQuery.OperadoresFiltros pOperador, object pDerecha)
            : this(pIzquierda, pOperador, pDerecha, null) { }

        public TWhere(object pIzquierda, TStandarQuery.OperadoresFiltros pOperador, object pDerecha, TQuery pSubConsulta)
        {
            _Izquierda = TExpresion.De(pIzquierda);
            _Operador = pOperador;
            _Derecha = pDerecha;
            _SubConsulta = pSubConsulta;
        }

        internal string Sql(TParametros pParametros)
        {
            string izquierda = _Izquierda.Sql(pParametros);
            switch (_Operador)
            {
                case TStandarQuery.OperadoresFiltros.In:
                    if (_Derecha == null && _SubConsulta != null)
                        return izquierda + " IN (" + _SubConsulta.Sql(pParametros) + ")";
                    if (_Derecha is TConjunto lista)
                        return izquierda + " IN (" + lista.Texto + ")";
                    return izquierda + " IN " + TExpresion.De(_Derecha).Sql(pParametros);
                case TStandarQuery.OperadoresFiltros.Like:
                case TStandarQuery.OperadoresFiltros.LIKE_INI:
                    object patron = _Derecha is TConjunto texto ? texto.Texto : ((TValue)_Derecha).Valor;
                    return izquierda + " LIKE " + pParametros.Agregar(patron + "%");
            }
            string derecha = _Izquierda is TConvertToString convertido && _Derecha is TValue fecha
                ? pParametros.Agregar(convertido.Formato(fecha.Valor))
                : TExpresion.De(_Derecha).Sql(pParametros);
            return izquierda + " " + Operador() + " " + derecha;
        }

        private string Operador() => _Operador switch
        {
            TStandarQuery.OperadoresFiltros.Diferente => "<>",
            TStandarQuery.OperadoresFiltros.Menor => "<",
            TStandarQuery.OperadoresFiltros.MenorIgual => "<=",
            TStandarQuery.OperadoresFiltros.MayorIgual => ">=",
            _ => "="
        };
    }

    public enum TTipoJoin
    {
        Inner,
        LeftJoin
    }

    /// <summary>A table (or a subquery) under an alias; pNoLock reads it without waiting for locks.</summary>
    public class TFrom
    {
        private readonly string _Tabla;
        private readonly TQuery _SubConsulta;
        protected readonly string _Alias;
        private readonly bool _NoLock;

        public TFrom(string pTabla, string pAlias) : this(pTabla, pAlias, false) { }

        public TFrom(string pTabla, string pAlias, bool pNoLock)
        {
            _Tabla = pTabla;
            _Alias = pAlias;
            _NoLock = pNoLock;
        }

        public TFrom(TQuery pSubConsulta, string pAlias)
        {
            _SubConsulta = pSubConsulta;
            _Alias = pAlias;
        }

        internal virtual string Sql(TParametros pParametros) =>
            (_SubConsulta != null ? "(" + _SubConsulta.Sql(pParametros) + ")" : _Tabla)
            + " " + _Alias + (_NoLock ? " WITH (NOLOCK)" : "");
    }

    /// <summary>A table joined to the ones before it; its Where calls form the ON conditions.</summary>
    public class TJoin : TFrom
    {
        private readonly TTipoJoin _Tipo;
        private readonly List<TWhere> _On = new List<TWhere>();

        public TJoin(TTipoJoin pTipo, string pTabla, string pAlias) : base(pTabla, pAlias)
        {
            _Tipo = pTipo;
        }

        public void Where(object pIzquierda, TStandarQuery.OperadoresFiltros pOperador, object pDerecha)
        {
            _On.Add(new TWhere(pIzquierda, pOperador, pDerecha));
        }

        internal override string Sql(TParametros pParametros) =>
            (_Tipo == TTipoJoin.Inner ? "INNER JOIN " : "LEFT JOIN ") + base.Sql(pParametros)
            + (_On.Count > 0 ? " ON " + string.Join(" AND ", _On.Select(w => w.Sql(pParametros))) : "");
    }
}
