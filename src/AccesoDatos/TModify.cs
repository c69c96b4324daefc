using System.Collections.Generic;
using System.Linq;

namespace WELVAVEX.AccesoDatos
{
    /// <summary>
    /// A statement that changes the rows of Table. Execute returns true when it ran, whether or not
    /// any row was affected, and false with MSG_Error on a database error.
    /// </summary>
    public abstract class TModify : TStandarQuery
    {
        public string Table { get; set; }

        protected TModify(Acceso_Generico pConexion) : base(pConexion) { }

        internal abstract string Sql(TParametros pParametros);

        public bool Execute()
        {
            var parametros = new TParametros();
            return Ejecutar(Sql(parametros), parametros, null);
        }
    }

    /// <summary>INSERT INTO Table (columns) VALUES (...), or, after From, INSERT ... SELECT the values FROM it.</summary>
    public class TInsert : TModify
    {
        private readonly List<(string Columna, TExpresion Valor)> _Into = new List<(string, TExpresion)>();
        private TFrom _From;

        public TInsert(Acceso_Generico pConexion) : base(pConexion) { }

        public void Into(string pColumna, object pValor) => _Into.Add((pColumna, TExpresion.De(pValor)));

        public void From(TFrom pFrom) => _From = pFrom;

        /// <summary>Removes the columns, keeping Table, so that the object can insert another row.</summary>
        public void Clear()
        {
            _Into.Clear();
            _From = null;
        }

        internal override string Sql(TParametros pParametros)
        {
            string columnas = string.Join(", ", _Into.Select(i => i.Columna));
            string valores = string.Join(", ", _Into.Select(i => i.Valor.Sql(pParametros)));
            return "INSERT INTO " + Table + " (" + columnas + ") " + (_From == null
                ? "VALUES (" + valores + ")"
                : "SELECT " + valores + " FROM " + _From.Sql(pParametros));
        }
    }

    /// <summary>UPDATE Table SET column = value, ... WHERE ...</summary>
    public class TUpdate : TModify
    {
        private readonly List<(string Columna, TExpresion Valor)> _Set = new List<(string, TExpresion)>();

        public TUpdate(Acceso_Generico pConexion) : base(pConexion) { }

        public void SetValue(string pColumna, object pValor) => _Set.Add((pColumna, TExpresion.De(pValor)));

        internal override string Sql(TParametros pParametros) =>
            "UPDATE " + Table + " SET " + string.Join(", ", _Set.Select(s => s.Columna + " = " + s.Valor.Sql(pParametros)))
            + SqlWhere(pParametros);
    }

    /// <summary>DELETE FROM Table WHERE ...</summary>
    public class TDelete : TModify
    {
        public TDelete(Acceso_Generico pConexion) : base(pConexion) { }

        internal override string Sql(TParametros pParametros) => "DELETE FROM " + Table + SqlWhere(pParametros);
    }
}
