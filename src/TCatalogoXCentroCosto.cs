/*
 * Keeps per-cost-centre balance rows in table Catalogo_x_Centro_Costo, keyed by Empresa, account
 * ID and Centro_Costo, each with thirteen balances Saldo_00 to Saldo_12, an Estado, an EsHijo flag
 * and an update stamp. A caller fills Cols with the key and values, then calls one method, which
 * builds a single statement or procedure call on the shared transaction's connection and reports
 * success as a bool. Failures are written to MsgError, and most are also logged through Save_Msg.
 * The read methods put the query result into the inherited _Data and turn its rows into Cols or
 * ColsList through Record_Col.
 */
using WELVAVEX.AccesoTablas;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace WELVAVEX.Contabilidad
{
	public class TCatalogoXCentroCosto : TManagerTable
	{
		#region Propiedades
		/// <summary>
		/// Input and output record: every write method reads its key and values from here, and
		/// ListKey replaces it with the row it loaded.
		/// </summary>
		public TRegCatalogoXCentroCosto Cols { get; set; }

		/// <summary>
		/// Holds the rows loaded by Listar, one record per DataRow, in query order.
		/// </summary>
		public List<TRegCatalogoXCentroCosto> ColsList { get; set; }
		#endregion

		/// <summary>
		/// Starts with an empty record and list and a blank MsgError, so a caller can fill Cols
		/// before the first call.
		/// </summary>
		public TCatalogoXCentroCosto(Acceso_Generico pConexion) : base(pConexion)
		{
			Cols = new TRegCatalogoXCentroCosto();

			ColsList = new List<TRegCatalogoXCentroCosto>();

			MsgError = "";
		}

		#region Métodos

		/// <summary>
		/// Writes one value, Cols.Saldo_00, into every cost-centre row of the company that belongs
		/// to an income or expense account, through a two-level subquery.
		/// </summary>
		public bool ActualizaCuentasIngresosGastos()
		{
			try
			{
				bool rpta = true;

				var query = new TQuery(_Transaccion.Conexion);
				query.Selected(new TField("A", "ID"));
				query.From(new TFrom("SubTipos_Cuentas", "A", true));
				query.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
				// The innermost query picks the IDs of this company's income and expense subtypes,
				// those whose Tipo is in the fixed set 3,4,6,7,8, as TCatalogo's method does.
				query.Where(new TField("A", "Tipo"), OperadoresFiltros.In, new TConjunto("3,4,6,7,8"));

				var subQuery = new TQuery(_Transaccion.Conexion);
				subQuery.Selected(new TField("B", "ID"));
				subQuery.From(new TFrom("Catalogo", "B", true));
				subQuery.Where(new TField("B", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
				// Catalogo.Tipo holds a subtype id, so an account qualifies when its Tipo is one
				// of those subtypes.
				subQuery.Where(new TField("B", "Tipo"), OperadoresFiltros.In, null, query);

				// Only Saldo_00 changes, and every cost centre of a matching account gets the same
				// value; Saldo_01 to Saldo_12 are left as they are.
				var update = new TUpdate(_Transaccion.Conexion);
				update.Table = "Catalogo_x_Centro_Costo";
				update.SetValue("Saldo_00", new TValue(Cols.Saldo_00));
				update.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
				// The outer ID is compared with Catalogo.ID from subQuery, so the chain runs
				// subtype ids, then account ids, then cost-centre rows.
				update.Where(new TField("ID"), OperadoresFiltros.In, null, subQuery);

				if (!update.Execute())
				{
					WELVAVEX.Mensajes.Metodos.Save_Msg(this, update.MSG_Error, "ActualizaCuentasIngresosGastos");
					MsgError = update.MSG_Error;
					rpta = false;
				}

				return rpta;
			}
			catch (Exception ex)
			{
				WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "ActualizaCuentasIngresosGastos");
				MsgError = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Adds Cols.Monto to Saldo_00 of the row picked by ID and Centro_Costo, so the sum is done
		/// in the database and no earlier read is needed.
		/// </summary>
		public bool ActualizaUtilidad()
		{
			try
			{
				bool rpta = true;

				var update = new TUpdate(_Transaccion.Conexion);
				update.Table = "Catalogo_x_Centro_Costo";
				// The invariant culture keeps a dot as the decimal mark in the SQL text: Monto
				// 1234.5 gives "Saldo_00 + 1234.5" even where the local culture would write
				// 1234,5, and a negative Monto -50 gives "Saldo_00 + -50", which subtracts.
				update.SetValue("Saldo_00", new TField("", string.Format(CultureInfo.InvariantCulture, "Saldo_00 + {0}", Cols.Monto)));
				update.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
				update.Where(new TField("Centro_Costo"), OperadoresFiltros.Igual, new TValue(Cols.Centro_Costo));

				if (!update.Execute())
				{
					WELVAVEX.Mensajes.Metodos.Save_Msg(this, update.MSG_Error, "ActualizaUtilidad");
					MsgError = update.MSG_Error;
					rpta = false;
				}

				return rpta;
			}
			catch (Exception ex)
			{
				WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "ActualizaUtilidad");
				MsgError = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Overwrites all thirteen balances, Estado and EsHijo of the row that matches all three
		/// key columns, and stamps Fecha_Actualizacion; the caller must load or fill every field of
		/// Cols first, or the missing ones are written as their defaults.
		/// </summary>
		public bool Modificar()
		{
			try
			{
				bool rpta = true;

				var update = new TUpdate(_Transaccion.Conexion);
				update.Table = "Catalogo_x_Centro_Costo";
				update.SetValue("Saldo_00", new TValue(Cols.Saldo_00));
				update.SetValue("Saldo_01", new TValue(Cols.Saldo_01));
				update.SetValue("Saldo_02", new TValue(Cols.Saldo_02));
				update.SetValue("Saldo_03", new TValue(Cols.Saldo_03));
				update.SetValue("Saldo_04", new TValue(Cols.Saldo_04));
				update.SetValue("Saldo_05", new TValue(Cols.Saldo_05));
				update.SetValue("Saldo_06", new TValue(Cols.Saldo_06));
				update.SetValue("Saldo_07", new TValue(Cols.Saldo_07));
				update.SetValue("Saldo_08", new TValue(Cols.Saldo_08));
				update.SetValue("Saldo_09", new TValue(Cols.Saldo_09));
				update.SetValue("Saldo_10", new TValue(Cols.Saldo_10));
				update.SetValue("Saldo_11", new TValue(Cols.Saldo_11));
				update.SetValue("Saldo_12", new TValue(Cols.Saldo_12));
				update.SetValue("Estado", new TValue(Cols.Estado));
				update.SetValue("EsHijo", new TValue(Cols.EsHijo));
				update.SetValue("Fecha_Actualizacion", new TGetDate());
				update.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
				update.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
				update.Where(new TField("Centro_Costo"), OperadoresFiltros.Igual, new TValue(Cols.Centro_Costo));

				if (!update.Execute())
				{
					WELVAVEX.Mensajes.Metodos.Save_Msg(this, update.MSG_Error, "Modificar");
					MsgError = update.MSG_Error;
					rpta = false;
				}

				return rpta;
			}
			catch (Exception ex)
			{
				WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "Modificar");
				MsgError = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Folds the monthly balances into Saldo_00 and clears them, for every account and cost
		/// centre of Cols.Empresa.
		/// </summary>
		public bool InicializarCatalogo()
		{
			try
			{
				bool rpta = true;

				var update = new TUpdate(_Transaccion.Conexion);
				update.Table = "Catalogo_x_Centro_Costo";
				// In a SQL UPDATE the right-hand side reads the row as it was before the
				// statement, so the sum still sees the old monthly values even though they are set
				// to zero in the same statement. Example: Saldo_00 100, Saldo_01 10, Saldo_05 -3
				// ends as Saldo_00 107 with all months at 0.
				update.SetValue("Saldo_00", new TField("", "Saldo_00 + Saldo_01 + Saldo_02 + Saldo_03 + Saldo_04 + Saldo_05 + Saldo_06 + Saldo_07 + Saldo_08 + Saldo_09 + Saldo_10 + Saldo_11 + Saldo_12"));
				update.SetValue("Saldo_01", new TValue(0));
				update.SetValue("Saldo_02", new TValue(0));
				update.SetValue("Saldo_03", new TValue(0));
				update.SetValue("Saldo_04", new TValue(0));
				update.SetValue("Saldo_05", new TValue(0));
				update.SetValue("Saldo_06", new TValue(0));
				update.SetValue("Saldo_07", new TValue(0));
				update.SetValue("Saldo_08", new TValue(0));
				update.SetValue("Saldo_09", new TValue(0));
				update.SetValue("Saldo_10", new TValue(0));
				update.SetValue("Saldo_11", new TValue(0));
				update.SetValue("Saldo_12", new TValue(0));
				update.SetValue("Fecha_Actualizacion", new TGetDate());
				update.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));

				if (!update.Execute())
				{
					WELVAVEX.Mensajes.Metodos.Save_Msg(this, update.MSG_Error, "InicializarCatalogo");
					MsgError = update.MSG_Error;
					rpta = false;
				}

				return rpta;
			}
			catch (Exception ex)
			{
				WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "InicializarCatalogo");
				MsgError = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Sets EsHijo for every cost-centre row of one account, since no Centro_Costo filter is
		/// added.
		/// </summary>
		public bool ModificarEsHijo()
		{
			try
			{
				bool rpta = true;

				var update = new TUpdate(_Transaccion.Conexion);
				update.Table = "Catalogo_x_Centro_Costo";
				update.SetValue("EsHijo", new TValue(Cols.EsHijo));
				update.SetValue("Fecha_Actualizacion", new TGetDate());
				update.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
				update.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
				// Only rows that hold the opposite flag are matched: with Cols.EsHijo true, only
				// rows where EsHijo is false change, so rows that already have the value keep
				// their old Fecha_Actualizacion.
				update.Where(new TField("EsHijo"), OperadoresFiltros.Igual, new TValue(!Cols.EsHijo));

				if (!update.Execute())
				{
					WELVAVEX.Mensajes.Metodos.Save_Msg(this, update.MSG_Error, "Modificar");
					MsgError = update.MSG_Error;
					rpta = false;
				}

				return rpta;
			}
			catch (Exception ex)
			{
				WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "Modificar");
				MsgError = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Deletes the single cost-centre row named by all three key values in Cols.
		/// </summary>
		public bool Eliminar()
		{
			try
			{
				bool rpta = true;

				var delete = new TDelete(_Transaccion.Conexion);
				delete.Table = "Catalogo_x_Centro_Costo";
				delete.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
				delete.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
				delete.Where(new TField("Centro_Costo"), OperadoresFiltros.Igual, new TValue(Cols.Centro_Costo));

				if (!delete.Execute())
				{
					WELVAVEX.Mensajes.Metodos.Save_Msg(this, delete.MSG_Error, "Eliminar");
					MsgError = delete.MSG_Error;
					rpta = false;
				}

				return rpta;
			}
			catch (Exception ex)
			{
				WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "Eliminar");
				MsgError = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Deletes every cost-centre row of one account in the company, whatever Centro_Costo
		/// holds.
		/// </summary>
		public bool EliminarXCuenta()
		{
			try
			{
				bool rpta = true;

				var delete = new TDelete(_Transaccion.Conexion);
				delete.Table = "Catalogo_x_Centro_Costo";
				delete.Where(new TField("Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
				delete.Where(new TField("ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));

				if (!delete.Execute())
				{
					WELVAVEX.Mensajes.Metodos.Save_Msg(this, delete.MSG_Error, "Eliminar");
					MsgError = delete.MSG_Error;
					rpta = false;
				}

				return rpta;
			}
			catch (Exception ex)
			{
				WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "Eliminar");
				MsgError = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Loads the one row named by Empresa, ID and Centro_Costo into Cols, which replaces
		/// whatever Cols held before.
		/// </summary>
		public bool ListKey()
		{
			try
			{
				var query = new TQuery(_Transaccion.Conexion);
				query.Selected(new TField("A", "Empresa"));
				query.Selected(new TField("A", "ID"));
				query.Selected(new TField("A", "Centro_Costo"));
				query.Selected(new TField("A", "Saldo_00"));
				query.Selected(new TField("A", "Saldo_01"));
				query.Selected(new TField("A", "Saldo_02"));
				query.Selected(new TField("A", "Saldo_03"));
				query.Selected(new TField("A", "Saldo_04"));
				query.Selected(new TField("A", "Saldo_05"));
				query.Selected(new TField("A", "Saldo_06"));
				query.Selected(new TField("A", "Saldo_07"));
				query.Selected(new TField("A", "Saldo_08"));
				query.Selected(new TField("A", "Saldo_09"));
				query.Selected(new TField("A", "Saldo_10"));
				query.Selected(new TField("A", "Saldo_11"));
				query.Selected(new TField("A", "Saldo_12"));
				query.Selected(new TField("A", "Estado"));
				query.Selected(new TField("A", "EsHijo"));
				query.Selected(new TField("A", "Fecha_Actualizacion"));
				query.From(new TFrom("Catalogo_x_Centro_Costo", "A", true));
				query.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(Cols.Empresa));
				query.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(Cols.ID));
				query.Where(new TField("A", "Centro_Costo"), OperadoresFiltros.Igual, new TValue(Cols.Centro_Costo));

				if (query.Open())
				{
					// An empty result counts as failure. The text logged through Save_Msg differs
					// from the one put in MsgError.
					if (query.RowCount > 0)
					{
						_Eof = false;
						// Record_Load reads _Data.Tables[0], so the result table is added only
						// after Clear.
						Clear();
						_Data.Tables.Add(query.Data);
						Record_Load();
						return true;
					}
					else
					{
						WELVAVEX.Mensajes.Metodos.Save_Msg(this, "No se encontró el registro", "ListKey");
						MsgError = "No hay datos por mostrar";
						return false;
					}
				}
				else
				{
					WELVAVEX.Mensajes.Metodos.Save_Msg(this, query.MSG_Error, "ListKey");
					MsgError = query.MSG_Error;
					return false;
				}
			}
			catch (Exception ex)
			{
				WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "ListKey");
				MsgError = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Inserts a full row from Cols; Fecha_Actualizacion comes from TGetDate and not from Cols,
		/// so any value set there is ignored.
		/// </summary>
		public bool Guardar()
		{
			try
			{
				bool rpta = true;

				var insert = new TInsert(_Transaccion.Conexion);

				insert.Table = "Catalogo_x_Centro_Costo";
				insert.Into("Empresa", new TValue(Cols.Empresa));
				insert.Into("ID", new TValue(Cols.ID));
				insert.Into("Centro_Costo", new TValue(Cols.Centro_Costo));
				insert.Into("Saldo_00", new TValue(Cols.Saldo_00));
				insert.Into("Saldo_01", new TValue(Cols.Saldo_01));
				insert.Into("Saldo_02", new TValue(Cols.Saldo_02));
				insert.Into("Saldo_03", new TValue(Cols.Saldo_03));
				insert.Into("Saldo_04", new TValue(Cols.Saldo_04));
				insert.Into("Saldo_05", new TValue(Cols.Saldo_05));
				insert.Into("Saldo_06", new TValue(Cols.Saldo_06));
				insert.Into("Saldo_07", new TValue(Cols.Saldo_07));
				insert.Into("Saldo_08", new TValue(Cols.Saldo_08));
				insert.Into("Saldo_09", new TValue(Cols.Saldo_09));
				insert.Into("Saldo_10", new TValue(Cols.Saldo_10));
				insert.Into("Saldo_11", new TValue(Cols.Saldo_11));
				insert.Into("Saldo_12", new TValue(Cols.Saldo_12));
				insert.Into("Estado", new TValue(Cols.Estado));
				insert.Into("EsHijo", new TValue(Cols.EsHijo));
				insert.Into("Fecha_Actualizacion", new TGetDate());

				if (!insert.Execute())
				{
					WELVAVEX.Mensajes.Metodos.Save_Msg(this, insert.MSG_Error, "Guardar");
					MsgError = insert.MSG_Error;
					rpta = false;
				}

				return rpta;
			}
			catch (Exception ex)
			{
				WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "Guardar");
				MsgError = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Passes only the three key values to the procedure Insertar_Catalogo_x_CentroCosto, so
		/// balances, Estado and EsHijo in Cols are not sent. ResultData false means no result set
		/// is read back.
		/// </summary>
		public bool GuardarSP()
		{
			try
			{
				var sp = new TStoreProcedure(_Transaccion.Conexion);
				sp.ResultData = false;
				sp.SpName = "Insertar_Catalogo_x_CentroCosto";
				sp.Param(new TValue(Cols.Empresa));
				sp.Param(new TValue(Cols.ID));
				sp.Param(new TValue(Cols.Centro_Costo));

				// A failed Execute sets MsgError but is not logged through Save_Msg; only an
				// exception is logged.
				if (sp.Execute())
				{
					return true;
				}
				else
				{
					MsgError = sp.MSG_Error;
					return false;
				}
			}
			catch (Exception ex)
			{
				WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "Listar");
				MsgError = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Adds each filter only when its parameter is set. Example: Empresa 1, Id 0, Centro_Costo
		/// 5 and an empty EstadoDoc filter on Empresa = 1 and Centro_Costo = 5. With nothing set,
		/// the whole table is read.
		/// </summary>
		public bool Listar(ParamFilter pParam)
		{
			try
			{
				var query = new TQuery(_Transaccion.Conexion);
				query.Selected(new TField("A", "Empresa"));
				query.Selected(new TField("A", "ID"));
				query.Selected(new TField("A", "Centro_Costo"));
				query.Selected(new TField("A", "Saldo_00"));
				query.Selected(new TField("A", "Saldo_01"));
				query.Selected(new TField("A", "Saldo_02"));
				query.Selected(new TField("A", "Saldo_03"));
				query.Selected(new TField("A", "Saldo_04"));
				query.Selected(new TField("A", "Saldo_05"));
				query.Selected(new TField("A", "Saldo_06"));
				query.Selected(new TField("A", "Saldo_07"));
				query.Selected(new TField("A", "Saldo_08"));
				query.Selected(new TField("A", "Saldo_09"));
				query.Selected(new TField("A", "Saldo_10"));
				query.Selected(new TField("A", "Saldo_11"));
				query.Selected(new TField("A", "Saldo_12"));
				query.Selected(new TField("A", "Estado"));
				query.Selected(new TField("A", "EsHijo"));
				query.Selected(new TField("A", "Fecha_Actualizacion"));
				query.From(new TFrom("Catalogo_x_Centro_Costo", "A", true));
				
				// Zero or negative numbers mean no filter on that column, so there is no way to
				// search for a value of 0.
				if (pParam.Empresa > 0)
				{
					query.Where(new TField("A", "Empresa"), OperadoresFiltros.Igual, new TValue(pParam.Empresa));
				}
				if (pParam.Id > 0)
				{
					query.Where(new TField("A", "ID"), OperadoresFiltros.Igual, new TValue(pParam.Id));
				}
				if (pParam.Centro_Costo > 0)
				{
					query.Where(new TField("A", "Centro_Costo"), OperadoresFiltros.Igual, new TValue(pParam.Centro_Costo));
				}
				if (pParam.EstadoDoc != null && pParam.EstadoDoc != "")
				{
					query.Where(new TField("A", "Estado"), OperadoresFiltros.Igual, new TValue(pParam.EstadoDoc));
				}

				if (query.Open())
				{
					// No rows gives false with a message but no Save_Msg entry, and it leaves
					// ColsList and _Data as they were.
					if (query.RowCount > 0)
					{
						_Eof = false;
						Clear();
						_Data.Tables.Add(query.Data);
						Record_Load_List();
						return true;
					}
					else
					{
						MsgError = "No hay datos por mostrar";
						return false;
					}
				}
				else
				{
					WELVAVEX.Mensajes.Metodos.Save_Msg(this, query.MSG_Error, "Listar");
					MsgError = query.MSG_Error;
					return false;
				}
			}
			catch (Exception ex)
			{
				WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "Listar");
				MsgError = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Builds a fresh list on each call, so earlier results are dropped. Because Record_Col
		/// also assigns Cols, after the loop Cols holds the last row read.
		/// </summary>
		private void Record_Load_List()
		{
			ColsList = new List<TRegCatalogoXCentroCosto>();
			foreach (DataRow item in _Data.Tables[0].Rows)
			{
				var vReg = Record_Col(item);
				ColsList.Add(vReg);
			}
		}

		/// <summary>
		/// Loads the first row of the first table in _Data into Cols; callers reach it only after
		/// checking that RowCount is above zero.
		/// </summary>
		private void Record_Load()
		{
			Cols = new TRegCatalogoXCentroCosto();
			Cols = Record_Col(_Data.Tables[0].Rows[0]);
		}

		/// <summary>
		/// Maps one DataRow onto a new record and stores it in Cols as well as returning it.
		/// Field&lt;T&gt; with a non-nullable type throws on a database null, and the exception
		/// reaches the calling method's catch, which then returns false.
		/// </summary>
		private TRegCatalogoXCentroCosto Record_Col(DataRow pItem)
		{
			Cols = new TRegCatalogoXCentroCosto();
			Cols.Empresa = pItem.Field<int>("Empresa");
			Cols.ID = pItem.Field<int>("ID");
			Cols.Centro_Costo = pItem.Field<int>("Centro_Costo");
			Cols.Saldo_00 = pItem.Field<decimal>("Saldo_00");
			Cols.Saldo_01 = pItem.Field<decimal>("Saldo_01");
			Cols.Saldo_02 = pItem.Field<decimal>("Saldo_02");
			Cols.Saldo_03 = pItem.Field<decimal>("Saldo_03");
			Cols.Saldo_04 = pItem.Field<decimal>("Saldo_04");
			Cols.Saldo_05 = pItem.Field<decimal>("Saldo_05");
			Cols.Saldo_06 = pItem.Field<decimal>("Saldo_06");
			Cols.Saldo_07 = pItem.Field<decimal>("Saldo_07");
			Cols.Saldo_08 = pItem.Field<decimal>("Saldo_08");
			Cols.Saldo_09 = pItem.Field<decimal>("Saldo_09");
			Cols.Saldo_10 = pItem.Field<decimal>("Saldo_10");
			Cols.Saldo_11 = pItem.Field<decimal>("Saldo_11");
			Cols.Saldo_12 = pItem.Field<decimal>("Saldo_12");
			Cols.Estado = pItem.Field<string>("Estado");
			Cols.EsHijo = pItem.Field<bool>("EsHijo");
			Cols.Fecha_Actualizacion = pItem.Field<DateTime>("Fecha_Actualizacion");
			return Cols;
		}

		/// <summary>
		/// Returns the first column of the first row from procedure PL_Consecutivo, or -1 when the
		/// call fails or throws.
		/// </summary>
		public int Next_Identity()
		{
			try
			{
				int rpta = -1;

				var query = new TStoreProcedure(_Transaccion.Conexion);
				query.ResultData = true;
				query.SpName = "PL_Consecutivo";

				if (query.Execute())
				{
					query.Data.TableName = "Consecutivo";
					// A DataSet does not accept two tables with the same name, so an earlier
					// Consecutivo table is removed before the new one is added.
					if (_Data.Tables.Contains("Consecutivo")) _Data.Tables.Remove("Consecutivo");
					_Data.Tables.Add(query.Data);
					// An empty result makes Rows[0] throw, which the catch turns into -1 with the
					// message kept in MsgError.
					rpta = query.Data.Rows[0].Field<int>(0);
				}
				else
				{
					MsgError = query.MSG_Error;
					rpta = -1;
				}

				return rpta;
			}
			catch (Exception ex)
			{
				WELVAVEX.Mensajes.Metodos.Save_Msg(this, ex.Message, "Next_Identity");
				MsgError = ex.Message;
				return -1;
			}
		}
		#endregion
	}
}
