using System;

namespace Talrorio.Depot.App
{
	/// <summary>
	/// Eine Zeile des Protokoll-Reports, von list&amp;label gebunden
	/// </summary>
	public class CReportLogEintrag
	{
		#region Konstruktor

		/// <summary>
		/// Standard Konstruktor
		/// </summary>
		public CReportLogEintrag(DateTime zeitpunkt, string benutzer, string ereignis, string schluesselautomat)
		{
			Zeitpunkt = zeitpunkt;
			Benutzer = benutzer;
			Ereignis = ereignis;
			Schluesselautomat = schluesselautomat;
		}

		#endregion Konstruktor

		#region Properties

		/// <summary>
		/// Zeitpunkt des Ereignisses
		/// </summary>
		public DateTime Zeitpunkt { get; private set; }

		/// <summary>
		/// Benutzer
		/// </summary>
		public string Benutzer { get; private set; }

		/// <summary>
		/// Ereignis
		/// </summary>
		public string Ereignis { get; private set; }

		/// <summary>
		/// Name des Schlüsselautomaten
		/// </summary>
		public string Schluesselautomat { get; private set; }

		#endregion Properties
	}
}
