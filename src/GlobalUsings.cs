// The files of this library use the framework's types without importing their namespaces.
global using WELVAVEX.AccesoDatos;
global using WELVAVEX.AccesoTablas;
global using WELVAVEX.Mensajes;
global using static WELVAVEX.AccesoDatos.TStandarQuery;
global using static WELVAVEX.AccesoDatos.TQuery;
