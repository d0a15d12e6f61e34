using System;
using Talrorio.Depot.App.Commands.Responses.Base;

namespace Talrorio.Depot.App.Commands.Responses
{
    /// <summary>
    /// Enthält die Information ob das Protokoll gelöscht werden konnte oder nicht
    /// </summary>    
    public class DeleteProtocolCommandResponse : DepotCommandResponse
    {
        #region properties
        /// <summary>
        /// True wenn das Protokoll erfolgreich gelöscht wurde, false wenn nicht
        /// </summary>
        public bool ProtocolDeleted { get; private set; }
        #endregion
        #region constructors
        /// <summary>
        /// Erstellt eine neue DeleteProtocolCommandResponse
        /// </summary>
        /// <param name="rawResponse"></param>
        public DeleteProtocolCommandResponse(string rawResponse)
            : base(rawResponse)
        {
            // Only a payload of exactly "0" counts as deleted; empty or any other text leaves this
            // false.
            ProtocolDeleted = false;
            if (!string.IsNullOrEmpty(SanitizedResponse))
            {
                ProtocolDeleted = SanitizedResponse.Equals("0");
            }
        } 
        #endregion
    }
}
