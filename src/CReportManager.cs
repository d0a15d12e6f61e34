/*
 * Turns protocol entries into a list&label report and either exports it to a PDF or Excel file or,
 * on request, opens the designer on the matching template. ProtokollExport maps each entry to a
 * CReportLogEintrag and binds that list to a fresh ListLabel from GetNewLL. It then points the
 * instance at a template in the Reports folder beside the executable and disposes it after
 * printing or designing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using combit.ListLabel17;
using Talrorio.Depot.BO;

namespace Talrorio.Depot.App
{
	/// <summary>
	/// list&label Manager zum initialisieren von Reports und Aufruf
	/// </summary>
	public class CReportManager : IDisposable
	{
		#region Members

		/// <summary>
		/// App Referenz
		/// </summary>
		private readonly CApp _App;

		#endregion Members

		#region Konstruktor

		/// <summary>
		/// Standard Konstruktor
		/// </summary>
		public CReportManager(CApp app)
		{
			_App = app;
		}

		#endregion Konstruktor

		#region Operationen

		/// <summary>
		/// Erstelle eine neue list&label Instanz
		/// </summary>
		/// <returns>Neue ListLabel Instanz</returns>
		private ListLabel GetNewLL()
		{
			// Each call returns a new licensed instance that the caller owns and has to dispose,
			// as ProtokollExport does after printing or designing.
			ListLabel theLL = new ListLabel
			{
				LicensingInfo = "<LICENSING_INFO>",
			};

			return theLL;
		}

		#endregion Operationen

		#region IDisposable

		public void Dispose()
		{
		}

		#endregion IDisposable

		#region Properties

		/// <summary>
		/// Gibt den Pfad der Reportvorlagen zurück
		/// </summary>
		private string ReportTemplateFolder
		{
			get
			{
				// Computed on every access from the executable's folder, for example
				// <StartupPath>\Reports.
				return Path.Combine(System.Windows.Forms.Application.StartupPath, "Reports");
			}
		}

		#endregion Properties

		#region Report Druck, Export und Nachbereitung

		/// <summary>
		/// Protokoll nach PDF oder Excel exportieren
		/// </summary>
		/// <param name="fn">Dateiname/Pfad der Exportdatei</param>
		public void ProtokollExport(EExportTyp t, string fn, List<KeyValuePair<ProtocolEntry,string>> logEintraege, bool bDesign = false)
		{
            string strReportvorlage;
            string strExportTyp;
			// Only PDF and XLS are handled, and any other type returns before a report is created.
			// The template file and the export target string are always chosen as a pair.
			switch (t)
			{
                case EExportTyp.PDF:
					strReportvorlage = "ProtokollPDF.lst";
					strExportTyp = "PDF";
					break;
				case EExportTyp.XLS:
					strReportvorlage = "ProtokollExcel.lst";
					strExportTyp = "XLS";
					break;
				default:
					return;
			}
			// The export options take the folder and the file name separately, so fn is split
			// here.
			string strPath = Path.GetDirectoryName(fn);
			string strFileName = Path.GetFileName(fn);
            List<CReportLogEintrag> viewModel = new List<CReportLogEintrag>(logEintraege.Count);
            foreach (KeyValuePair<ProtocolEntry, string> item in logEintraege)
            {
                // The second constructor argument is always empty, and the string paired with each
                // entry is passed as the last argument.
                viewModel.Add(new CReportLogEintrag(item.Key.EventDate, "", item.Key.Event, item.Value));
            }

			ListLabel ll = GetNewLL();
            ll.SetDataBinding(viewModel, string.Empty);
            ll.DataMember = typeof(CReportLogEintrag).Name;
			ll.AutoMasterMode = LlAutoMasterMode.None;
			ll.AutoShowSelectFile = false;
			ll.AutoShowPrintOptions = false;
			ll.AutoProjectFile = Path.Combine(ReportTemplateFolder, strReportvorlage);

			if(bDesign)
			{
				ll.AutoShowSelectFile = false;
				ll.AutoShowPrintOptions = true;
				// FileAlsoNew lets the designer open the template path even when no file exists
				// there yet.
				ll.AutoProjectType = LlProject.List | LlProject.FileAlsoNew;
				ll.Design();
			}
			else
			{
				ll.ExportOptions.Add(LlExportOption.ExportTarget, strExportTyp);
				ll.ExportOptions.Add(LlExportOption.ExportFile, strFileName);
				ll.ExportOptions.Add(LlExportOption.ExportPath, strPath);
				// ShowResult 1 asks list&label to open the finished file, and Quiet 0 keeps its
				// export dialog enabled.
				ll.ExportOptions.Add(LlExportOption.ExportShowResult, "1");
				ll.ExportOptions.Add(LlExportOption.ExportQuiet, "0");
				ll.Print();
			}

			ll.Dispose();
		}

		#endregion Report Druck, Export und Nachbereitung
	}
}
