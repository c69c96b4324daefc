// TBitacoraGeneral imports this namespace of the framework; nothing from it is used.
namespace WELVAVEX.AccesoFunciones
{
}
