using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace WELVAVEX.AccesoDatos
{
    /// <summary>
    /// SELECT [TOP n] items [FROM tables] [WHERE ...] [ORDER BY ...]. Open runs it into Data; it
    /// can also stand as a subquery of another statement, which then carries its values.
    /// </summary>
    public class TQuery : TStandarQuery
    {
        public enum TipoOrden
        {
            Asc,
            Desc
        }

        private readonly List<TExpresion> _Selected = new List<TExpresion>();
        private readonly List<TFrom> _From = new List<TFrom>();
        private readonly List<(TField Campo, TipoOrden Orden)> _Orden = new List<(TField, TipoOrden)>();
        private TGrupoOR _GrupoOR;
        private DataTable _Datos;

        public int Top { get; set; }
        public DataTable Data => _Datos;
        public int RowCount => _Datos == null ? 0 : _Datos.Rows.Count;

        public TQuery(Acceso_Generico pConexion) : base(pConexion) { }

        public void Selected(TExpresion pItem) => _Selected.Add(pItem);

        public void From(TFrom pFrom) => _From.Add(pFrom);

        /// <summary>
        /// Builds an OR group among the filters: pAbre opens it with pWhere, and a call without pAbre
        /// adds pWhere and closes it. No caller sets pReservado, which takes no part.
        /// </summary>
        public void WhereOR(bool pReservado, bool pAbre, TWhere pWhere)
        {
            if (pAbre || _GrupoOR == null)
            {
                _GrupoOR = new TGrupoOR();
                _Where.Add(_GrupoOR);
            }
            _GrupoOR.Add(pWhere);
            if (!pAbre) _GrupoOR = null;
        }

        public void OrdenBy(TField pCampo, TipoOrden pOrden) => _Orden.Add((pCampo, pOrden));

        public void OrdenBy(string pAlias, string pCampo, TipoOrden pOrden) => OrdenBy(new TField(pAlias, pCampo), pOrden);

        /// <summary>Removes every clause and Top, so that the query can be built again.</summary>
        public void Clear()
        {
            _Selected.Clear();
            _From.Clear();
            _Where.Clear();
            _Orden.Clear();
            _GrupoOR = null;
            Top = 0;
        }

        public bool Open()
        {
            var parametros = new TParametros();
            _Datos = new DataTable();
            return Ejecutar(Sql(parametros), parametros, _Datos);
        }

        internal string Sql(TParametros pParametros)
        {
            string sql = "SELECT " + (Top > 0 ? "TOP " + Top + " " : "")
                + string.Join(", ", _Selected.Select(s => s.SqlSelect(pParametros)));
            for (int i = 0; i < _From.Count; i++)
                sql += (i == 0 ? " FROM " : _From[i] is TJoin ? " " : ", ") + _From[i].Sql(pParametros);
            sql += SqlWhere(pParametros);
            if (_Orden.Count > 0)
                sql += " ORDER BY " + string.Join(", ", _Orden.Select(o =>
                    o.Campo.Sql(pParametros) + (o.Orden == TipoOrden.Desc ? " DESC" : " ASC")));
            return sql;
        }

        private class TGrupoOR : List<TWhere> { }
    }
}
