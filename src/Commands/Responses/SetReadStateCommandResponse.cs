using System;
using Talrorio.Depot.App.Commands.Responses.Base;

namespace Talrorio.Depot.App.Commands.Responses
{
    /// <summary>
    /// Die Antwort auf einen SetReadStateCommand
    /// </summary>
    public class SetReadStateCommandResponse : DepotCommandResponse
    {
        #region properties        
        /// <summary>
        /// Die Länge der Codes im System
        /// </summary>
        public int CodeDigitAmount { get; private set; }
        /// <summary>
        /// die Türzeit des Faches
        /// </summary>
        public int DoorTime { get; private set; }      
        /// <summary>
        /// Die Versionsnummer der Hardware
        /// </summary>
        public string HardwareVersion { get; private set; }
        /// <summary>
        /// Die Versionsnummer der Software
        /// </summary>
        public string SoftwareVersion { get; private set; }
        #endregion
        #region constructors
        /// <summary>
        /// Erstellt eine neue SetReadStateCommandResponse
        /// </summary>
        public SetReadStateCommandResponse(string rawResponse) : base(rawResponse)
        {
            if (!string.IsNullOrEmpty(this.SanitizedResponse))
            {
                int val = 0;
                // First character is the code length, second the door time, each a single digit.
                if (Int32.TryParse(this.SanitizedResponse[0].ToString(), out val))
                {
                    this.CodeDigitAmount = val;
                }

                if (Int32.TryParse(this.SanitizedResponse[1].ToString(), out val))
                {
                    this.DoorTime = val;
                }
                // Fixed positions: hardware version in characters 4 to 6, software version in 8 to
                // 10; a payload shorter than 11 characters makes Substring throw.
                this.HardwareVersion = this.SanitizedResponse.Substring(4, 3);
                this.SoftwareVersion = this.SanitizedResponse.Substring(8, 3);

            }
        } 
        #endregion
    }
}
