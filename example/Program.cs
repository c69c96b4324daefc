// An application's use of the library: an entry type, two accounts, and a journal entry with a
// debit line and a credit line, whose lines are then listed. The first argument is the company
// number (1 by default); the connection string comes from CONTABILIDAD_DB, as in the README.
using System;
using WELVAVEX.AccesoDatos;
using WELVAVEX.Contabilidad;

// A first argument that is not a whole number makes int.Parse throw before any database work.
int empresa = args.Length > 0 ? int.Parse(args[0]) : 1;
var conexion = new Acceso_Generico(Environment.GetEnvironmentVariable("CONTABILIDAD_DB")
    ?? "Host=localhost;Database=contabilidad;Username=contabilidad;Password=contabilidad");

// Prints the step and the error text only on failure and returns the result unchanged, so each
// step can end the program with exit code 1.
bool Ok(bool pResultado, string pPaso, string pMsgError)
{
    if (!pResultado) Console.WriteLine(pPaso + ": " + pMsgError);
    return pResultado;
}

var tipo = new TTipoAsientos(conexion);
// The new type's ID comes from Next_Identity before Guardar, and the entry header later refers to
// it through tipo.Cols.ID.
tipo.Cols = new TRegTipoAsientos { ID = tipo.Next_Identity(), Empresa = empresa, Nombre = "DIA", Mensual = true, Usuario_Modifica = "ejemplo" };
if (!Ok(tipo.Guardar(), "Tipo de asiento", tipo.MsgError)) return 1;

int[] cuentas = new int[2];
string[,] datos = { { "1-01", "Caja" }, { "4-01", "Ventas" } };
for (int i = 0; i < 2; i++)
{
    var cat = new TCatalogo(conexion);
    cat.Cols = new TRegCatalogo { Empresa = empresa, Cuenta = datos[i, 0], Nombre = datos[i, 1], Padres = "", Nivel = 2, Estado = 1, CuentaSAP = "", Usuario_Modifica = "ejemplo" };
    // ListKeyCuenta runs only when Guardar succeeded, and the account's ID is read from Cols after
    // it, since the record built above sets none.
    if (!Ok(cat.Guardar(), "Cuenta " + datos[i, 0], cat.MsgError) || !Ok(cat.ListKeyCuenta(), "Cuenta " + datos[i, 0], cat.MsgError)) return 1;
    cuentas[i] = cat.Cols.ID;
}

var asiento = new TEncabezadoAsiento(conexion);
// Debitos and Creditos both equal 150.75, the amount of the debit line and of the credit line
// below.
asiento.Cols = new TRegEncabezadoAsiento { empresa = empresa, Tipo = tipo.Cols.ID, Numero = 1, Descripcion = "Venta de contado", Fecha = DateTime.Today, Estado = (int)ELD_EstadoAsiento.Digitado, Debitos = 150.75m, Creditos = 150.75m, DigitadoX = "ejemplo", Usuario_Modifica = "ejemplo" };
if (!Ok(asiento.Guardar(), "Asiento", asiento.MsgError)) return 1;

var detalle = new TDetalleAsiento(conexion);
// One detail object is reused: Cols is replaced before each Guardar, and both lines point at the
// header's id, read after the header was saved.
detalle.Cols = new TRegDetalleAsiento { Asiento = asiento.Cols.id, Linea = 1, Cuenta = cuentas[0], Debe = 150.75m, Referencia = "F-001", Documento = "F-001", Fecha = DateTime.Today };
if (!Ok(detalle.Guardar(), "Línea 1", detalle.MsgError)) return 1;
detalle.Cols = new TRegDetalleAsiento { Asiento = asiento.Cols.id, Linea = 2, Cuenta = cuentas[1], Haber = 150.75m, Referencia = "F-001", Documento = "F-001", Fecha = DateTime.Today };
if (!Ok(detalle.Guardar(), "Línea 2", detalle.MsgError)) return 1;

if (!Ok(detalle.AsientoDetalle_Listar(asiento.Cols.id), "Líneas", detalle.MsgError)) return 1;
Console.WriteLine("Asiento " + asiento.Cols.id + ": " + asiento.Cols.Descripcion);
// Each line prints its number, account, name and amount with two decimals, then Haber when Credito
// is set, else Debe.
foreach (TRegDetalleAsiento linea in detalle.ColsList)
    Console.WriteLine(string.Format("{0,3} {1,-6} {2,-10} {3,10:N2} {4}", linea.Linea, linea.CuentaStr, linea.NombreCuenta, linea.Monto, linea.Credito ? "Haber" : "Debe"));
return 0;
