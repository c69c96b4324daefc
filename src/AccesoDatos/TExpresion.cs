using System;
using System.Collections.Generic;

namespace WELVAVEX.AccesoDatos
{
    /// <summary>The values of one statement, sent to the database as its parameters @p0, @p1, ...</summary>
    internal class TParametros
    {
        internal List<object> Valores { get; } = new List<object>();

        internal string Agregar(object pValor)
        {
            Valores.Add(pValor);
            return "@p" + (Valores.Count - 1);
        }
    }

    /// <summary>Something that a statement can select, compare or write: a field, a value or a function of them.</summary>
    public abstract class TExpresion
    {
        /// <summary>The alias that names the expression in a select list; "" for none.</summary>
        protected string Nombre { get; }

        protected TExpresion(string pNombre = "")
        {
            Nombre = pNombre;
        }

        internal abstract string Sql(TParametros pParametros);

        /// <summary>The expression as an item of a select list, with its alias.</summary>
        internal virtual string SqlSelect(TParametros pParametros) => Como(Sql(pParametros), Nombre);

        /// <summary>A plain C# value stands for a TValue of it.</summary>
        internal static TExpresion De(object pValor) => pValor as TExpresion ?? new TValue(pValor);

        internal static string Como(string pSql, string pAlias) =>
            string.IsNullOrEmpty(pAlias) ? pSql : pSql + " AS " + pAlias;
    }

    /// <summary>
    /// A column (alias.campo, or campo alone) or, with an empty alias or a single argument, raw SQL
    /// text taken as it is; the third argument names it in a select list.
    /// </summary>
    public class TField : TExpresion
    {
        private readonly string _Alias;
        private readonly string _Campo;

        public TField(string pCampo) : this("", pCampo, "") { }

        public TField(string pAlias, string pCampo) : this(pAlias, pCampo, "") { }

        public TField(string pAlias, string pCampo, string pNombre) : base(pNombre)
        {
            _Alias = pAlias;
            _Campo = pCampo;
        }

        internal override string Sql(TParametros pParametros) =>
            string.IsNullOrEmpty(_Alias) ? _Campo : _Alias + "." + _Campo;
    }

    /// <summary>A value, always sent as a parameter; null is SQL NULL. With a name it is a constant column.</summary>
    public class TValue : TExpresion
    {
        internal object Valor { get; }

        public TValue(object pValor) : this(pValor, "") { }

        public TValue(object pValor, string pNombre) : base(pNombre)
        {
            Valor = pValor;
        }

        internal override string Sql(TParametros pParametros) =>
            Valor == null ? "NULL" : pParametros.Agregar(Valor);

        /// <summary>A constant column keeps the type of its value (a string stays untyped, as text).</summary>
        internal override string SqlSelect(TParametros pParametros)
        {
            string tipo = Valor switch
            {
                int _ => "int",
                _ => null
            };
            string sql = tipo == null ? Sql(pParametros) : "CAST(" + Sql(pParametros) + " AS " + tipo + ")";
            return Como(sql, Nombre);
        }
    }

    /// <summary>The database server's current date and time.</summary>
    public class TGetDate : TExpresion
    {
        internal override string Sql(TParametros pParametros) => "GETDATE()";
    }

    /// <summary>SQL text taken as it is: the list of an In filter, or the pattern of a Like filter.</summary>
    public class TConjunto
    {
        internal string Texto { get; }

        public TConjunto(string pTexto)
        {
            Texto = pTexto;
        }
    }

    public enum TypeField
    {
        Varchar,
        Int
    }

    /// <summary>CAST(campo AS tipo) AS nombre.</summary>
    public class TCast : TExpresion
    {
        private readonly TField _Campo;
        private readonly TypeField _Tipo;

        public TCast(TField pCampo, TypeField pTipo, string pNombre) : base(pNombre)
        {
            _Campo = pCampo;
            _Tipo = pTipo;
        }

        internal override string Sql(TParametros pParametros) =>
            "CAST(" + _Campo.Sql(pParametros) + " AS " + (_Tipo == TypeField.Varchar ? "varchar(30)" : "int") + ")";
    }

    /// <summary>The first pLargo characters of a field from pInicio, counted from 0.</summary>
    public class TSubString : TExpresion
    {
        private readonly TField _Campo;
        private readonly int _Inicio;
        private readonly int _Largo;

        public TSubString(TField pCampo, int pInicio, int pLargo, string pNombre) : base(pNombre)
        {
            _Campo = pCampo;
            _Inicio = pInicio;
            _Largo = pLargo;
        }

        internal override string Sql(TParametros pParametros) =>
            "SUBSTRING(" + _Campo.Sql(pParametros) + ", " + (_Inicio + 1) + ", " + _Largo + ")";
    }

    public class TMax : TExpresion
    {
        private readonly TField _Campo;

        public TMax(TField pCampo, string pNombre) : base(pNombre)
        {
            _Campo = pCampo;
        }

        internal override string Sql(TParametros pParametros) => "MAX(" + _Campo.Sql(pParametros) + ")";
    }

    /// <summary>COUNT of a field, as an int.</summary>
    public class TCount : TExpresion
    {
        private readonly TField _Campo;

        public TCount(TField pCampo, string pNombre) : base(pNombre)
        {
            _Campo = pCampo;
        }

        internal override string Sql(TParametros pParametros) => "CAST(COUNT(" + _Campo.Sql(pParametros) + ") AS int)";
    }

    public class TTrim : TExpresion
    {
        private readonly TField _Campo;

        public TTrim(TField pCampo)
        {
            _Campo = pCampo;
        }

        internal override string Sql(TParametros pParametros) => "LTRIM(RTRIM(" + _Campo.Sql(pParametros) + "))";
    }

    /// <summary>CONVERT(varchar, campo, estilo): a date as text in a SQL Server style (112 is yyyymmdd).</summary>
    public class TConvertToString : TExpresion
    {
        private readonly TField _Campo;
        private readonly string _Estilo;

        public TConvertToString(TField pCampo, string pEstilo, string pNombre) : base(pNombre)
        {
            _Campo = pCampo;
            _Estilo = pEstilo;
        }

        internal override string Sql(TParametros pParametros) =>
            "CONVERT(varchar, " + _Campo.Sql(pParametros) + ", " + _Estilo + ")";

        /// <summary>A date compared with this text is written in the same style.</summary>
        internal object Formato(object pValor) =>
            pValor is DateTime fecha && _Estilo == "112" ? fecha.ToString("yyyyMMdd") : pValor;
    }

    /// <summary>
    /// CASE: with an expression, CASE expr WHEN value THEN ...; with an empty one, CASE WHEN
    /// condition THEN ...; pSino is the ELSE, and pNombre names the column.
    /// </summary>
    public class TCase : TExpresion
    {
        private readonly TField _Expresion;
        private readonly TField _Sino;
        private readonly List<(Func<TParametros, string> Cuando, TField Entonces)> _Casos =
            new List<(Func<TParametros, string>, TField)>();

        public TCase(TField pExpresion, TField pSino, string pNombre) : base(pNombre)
        {
            _Expresion = pExpresion;
            _Sino = pSino;
        }

        public void AddWhen(TValue pValor, TField pEntonces)
        {
            _Casos.Add((p => pValor.Sql(p), pEntonces));
        }

        public void AddWhen(TField pCampo, TStandarQuery.OperadoresFiltros pOperador, TValue pValor, TField pEntonces)
        {
            var condicion = new TWhere(pCampo, pOperador, pValor);
            _Casos.Add((p => condicion.Sql(p), pEntonces));
        }

        internal override string Sql(TParametros pParametros)
        {
            string expresion = _Expresion.Sql(pParametros);
            string sql = "CASE" + (string.IsNullOrWhiteSpace(expresion) ? "" : " " + expresion);
            foreach (var caso in _Casos)
                sql += " WHEN " + caso.Cuando(pParametros) + " THEN " + caso.Entonces.Sql(pParametros);
            return sql + " ELSE " + _Sino.Sql(pParametros) + " END";
        }
    }
}
