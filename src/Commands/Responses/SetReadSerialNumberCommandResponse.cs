using System;
using Talrorio.Depot.App.Commands.Responses.Base;

namespace Talrorio.Depot.App.Commands.Responses
{
    /// <summary>
    /// Die Antwort auf einen SetReadSerialNumber Befehl
    /// </summary>
    public class SetReadSerialNumberCommandResponse : DepotCommandResponse
    {
        #region properties
        /// <summary>
        /// Die Seriennummer des Depots
        /// </summary>
        public string SerialNumber { get; private set; }
        /// <summary>
        /// Gibt an ob die Seriennummer gesetzt war
        /// </summary>
        public bool HasSerialNumber { get; private set; }
        #endregion
        #region constructors
        /// <summary>
        /// Erstellt eine neue SetReadSerialNumberCommandResponse
        /// </summary>
        /// <param name="rawResponse"></param>
        public SetReadSerialNumberCommandResponse(string rawResponse)
            : base(rawResponse)
        {
            // "XXXXXXX" means no serial number is set; the comparison ignores case.
            this.HasSerialNumber = !string.IsNullOrEmpty(this.SanitizedResponse) && !this.SanitizedResponse.Equals("XXXXXXX", StringComparison.InvariantCultureIgnoreCase);
            this.SerialNumber = this.HasSerialNumber ? this.SanitizedResponse : null;
        } 
        #endregion
    }
}
