using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Talrorio.Depot.BO;

namespace Talrorio.Depot.App
{
    /// <summary>
    /// Anwendungsklasse: Formatierung von Codes und Fachnummern sowie Export des Protokolls
    /// </summary>
    public class CApp
    {
        #region Members

        /// <summary>
        /// Report Manager dieser Anwendung
        /// </summary>
        private CReportManager _reportManager;

        #endregion Members

        #region Properties

        /// <summary>
        /// list&amp;label Manager dieser Anwendung, beim ersten Zugriff erstellt
        /// </summary>
        public CReportManager ReportManager
        {
            get
            {
                if (_reportManager == null)
                    _reportManager = new CReportManager(this);
                return _reportManager;
            }
        }

        #endregion Properties

        #region Operationen

        /// <summary>
        /// Protokoll exportieren: CSV wird hier geschrieben, PDF und Excel über den Report Manager
        /// </summary>
        /// <param name="fileName">Dateiname/Pfad der Exportdatei</param>
        /// <param name="typ">Exportformat</param>
        /// <param name="entries">Protokolleinträge mit dem Namen des Schlüsselautomaten</param>
        public void ExportProtokoll(string fileName, EExportTyp typ, List<KeyValuePair<ProtocolEntry, string>> entries)
        {
            if (typ != EExportTyp.CSV)
            {
                ReportManager.ProtokollExport(typ, fileName, entries);
                return;
            }

            var csv = new StringBuilder();
            csv.AppendLine("Zeitpunkt;Schlüsselautomat;Ereignis");
            foreach (KeyValuePair<ProtocolEntry, string> item in entries)
            {
                csv.AppendLine(item.Key.EventDate.ToString() + ";" + item.Value + ";" + item.Key.Event);
            }
            File.WriteAllText(fileName, csv.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Formatiert einen Code: für das Depot auf sechs Stellen mit führenden Nullen,
        /// sonst die letzten CodeDigitSize Zeichen
        /// </summary>
        public static string FormatCode(string code, bool forDevice)
        {
            if (forDevice)
                return code.PadLeft(6, '0');
            return code.Substring(Math.Max(0, code.Length - APP_CONFIG.CodeDigitSize));
        }

        /// <summary>
        /// Formatiert eine Fachnummer zweistellig mit führender Null
        /// </summary>
        public static string FormatBoxNr(string boxNr)
        {
            return boxNr.PadLeft(2, '0');
        }

        #endregion Operationen
    }

    /// <summary>
    /// Mögliche Typen für Meldungen, die vom Depot ausgegeben werden
    /// </summary>
    public enum EMsgType
    {
        /// <summary>
        /// Numeric values ordered by severity, Error lowest.
        /// </summary>
        Error = 0,
        Warning = 1,
        Info = 2,
        Debug = 3
    }

    public enum EExportTyp
    {
        CSV = 0,
        PDF,
        XLS
    }

    public delegate void AppEventHandler(object sender, AppEventArgs e);
}
