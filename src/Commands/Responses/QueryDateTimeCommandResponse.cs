using System;
using System.Globalization;
using Talrorio.Depot.App.Commands.Responses.Base;
using Talrorio.Depot.BO;

namespace Talrorio.Depot.App.Commands.Responses
{
    /// <summary>
    /// Die Antwort auf einen QueryDateTimeCommand
    /// </summary>
    public class QueryDateTimeCommandResponse : DepotCommandResponse
    {
        #region properties
        /// <summary>
        /// Der Zeitpunkt, zu dem die Systemzeit zuletzt gesetzt wurde
        /// </summary>
        public DateTime LastSet { get; private set; }
        /// <summary>
        /// Die aktuelle Systemzeit
        /// </summary>
        public DateTime ActualTime { get; private set; }
        /// <summary>
        /// True wenn beide Werte gefunden und gesetzt wurden
        /// </summary>
        public bool Success { get; private set; }
        #endregion
        #region constructors
        /// <summary>
        /// Erstellt eine neue QueryDateTimeCommandResponse
        /// </summary>
        /// <param name="rawResponse"></param>
        public QueryDateTimeCommandResponse(string rawResponse)
            : base(rawResponse)
        {
            if (!string.IsNullOrEmpty(this.SanitizedResponse))
            {
                string[] parts;
                // First line is the time of the last set, second is the current device time;
                // separators depend on the link type.
                if (APP_CONFIG.UseXPORT)
                {
                    parts = this.SanitizedResponse.Split(new string[] { "\r" }, StringSplitOptions.RemoveEmptyEntries);
                }
                else
                {
                    parts = this.SanitizedResponse.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                }
                if (parts != null)
                {
                    if (parts.Length >= 1)
                        parts[0] = parts[0].Replace(",", " ");
                    if (parts.Length >= 2)
                        parts[1] = parts[1].Replace(",", " ");
                    DateTime tmp = DateTime.MinValue;
                    // A failed parse leaves tmp at DateTime.MinValue, which the success check
                    // relies on.
                    if (parts.Length >= 1 && DateTime.TryParse(parts[0], new CultureInfo("de-DE"), DateTimeStyles.None, out tmp))
                        LastSet = tmp;
                    DateTime tmpActualTime;
                    if (parts.Length >= 2 && DateTime.TryParse(parts[1], new CultureInfo("de-DE"), DateTimeStyles.None, out tmpActualTime))
                        ActualTime = tmpActualTime;

                    // wir sind nur erfolgreich wenn beide parse-Operationen erfolgreich waren
                    if ((ActualTime != DateTime.MinValue) && (tmp != DateTime.MinValue))
                        Success = true;
                }
            }
        } 
        #endregion
    }
}
