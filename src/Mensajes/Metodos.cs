using System;
using System.Diagnostics;

namespace WELVAVEX.Mensajes
{
    public static class Metodos
    {
        /// <summary>Logs an error of an operation of a manager; it never throws.</summary>
        public static void Save_Msg(object pOrigen, string pMensaje, string pMetodo)
        {
            try
            {
                Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}.{2}: {3}",
                    DateTime.Now, pOrigen?.GetType().Name, pMetodo, pMensaje));
            }
            catch
            {
            }
        }
    }
}
