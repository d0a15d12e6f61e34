using System;
using System.Globalization;
using Talrorio.Depot.App.Commands.Responses.Base;

namespace Talrorio.Depot.App.Commands.Responses
{
    /// <summary>
    /// Die Antwort auf einen SetDateTimeCommand
    /// </summary>
    public class SetDateTimeCommandResponse : DepotCommandResponse
    {
        #region properties
        /// <summary>
        /// Das Datum auf das die Systemzeit gesetzt wurde
        /// </summary>
        public DateTime SetDate { get; private set; }
        /// <summary>
        /// Gibt an ob die Systemzeit am Depot gesetzt wurde
        /// </summary>
        public bool DateSet { get; private set; }
        #endregion
        #region constructors
        /// <summary>
        /// Erstellt eine neue SetDateTimeCommandResponse
        /// </summary>
        /// <param name="rawResponse">Die rohe Antwort des Depots</param>
        public SetDateTimeCommandResponse(string rawResponse)
            : base(rawResponse)
        {
            DateSet = false;
            DateTime tmp;
            // Device sends date and time separated by a comma, which is turned into a space before
            // parsing in the device's day.month.year order (de-DE).
            if (!String.IsNullOrEmpty(this.SanitizedResponse) && DateTime.TryParse(this.SanitizedResponse.Replace(",", " "), new CultureInfo("de-DE"), DateTimeStyles.None, out tmp))
            {
                SetDate = tmp;
                DateSet = true;
            }

        } 
        #endregion
    }
}
