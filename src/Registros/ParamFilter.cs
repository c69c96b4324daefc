/*
 * A set of optional filter values for the Listar methods with no logic of its own. A caller sets
 * only the members it needs and leaves the rest at their starting values, which are 0, null or
 * false except where a default is given below.
 */
using System;

namespace WELVAVEX.Contabilidad
{
    /// <summary>
    /// Filtro de los métodos Listar: cada miembro en su valor inicial deja de lado su condición.
    /// </summary>
    public class ParamFilter
    {
        public int Empresa { get; set; }
        public int Id { get; set; }
        public string Cuenta { get; set; }
        public int CtaContable { get; set; }
        /// <summary>
        /// Starts at -1 rather than 0, as Estado does, so that 0 stays a value a caller can filter
        /// on.
        /// </summary>
        public int Centro_Costo { get; set; } = -1;
        public string Nombre { get; set; }
        public string Padres { get; set; }
        public int TipoDoc { get; set; }
        public int intTipo { get; set; }
        public int Estado { get; set; } = -1;
        public string EstadoDoc { get; set; }
        public string Numero { get; set; }
        public int NumeroInt { get; set; }
        public int NumeroHastaInt { get; set; }
        /// <summary>
        /// 1 January 1900 is the unset date for Fecha, FechaDesde and FechaHasta, so any real date
        /// counts as a filter.
        /// </summary>
        public DateTime Fecha { get; set; } = new DateTime(1900, 1, 1);
        public DateTime FechaDesde { get; set; } = new DateTime(1900, 1, 1);
        public DateTime FechaHasta { get; set; } = new DateTime(1900, 1, 1);
        public string Descripcion { get; set; }
        public int Usuario_Id { get; set; }
        public int Rol_Id { get; set; }
        public bool Exporta { get; set; }
        public int Dimension { get; set; }
        public bool FiltrarUtilizado { get; set; }
        public bool Utilizado { get; set; }
        public int Moneda { get; set; }
        public int TipoPlanilla { get; set; }
        public int NumNomina { get; set; }
        public int Mes { get; set; }
        public int Anno { get; set; }
    }
}
