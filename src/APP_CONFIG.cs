using System;
using System.Configuration;

namespace Talrorio.Depot.App
{
    /// <summary>
    /// Einstellungen der Anwendung aus den appSettings der .config-Datei
    /// </summary>
    public static class APP_CONFIG
    {
        /// <summary>
        /// True wenn das Depot über einen XPort (TCP) angebunden ist, false bei serieller Anbindung
        /// </summary>
        public static bool UseXPORT
        {
            get { return Convert.ToBoolean(ConfigurationManager.AppSettings["UseXPORT"]); }
        }

        /// <summary>
        /// Die Anzahl der Stellen eines Codes
        /// </summary>
        public static int CodeDigitSize
        {
            get { return Convert.ToInt32(ConfigurationManager.AppSettings["CodeDigitSize"]); }
        }
    }
}
