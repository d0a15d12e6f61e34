using System;
using Talrorio.Depot.App.Commands.Responses.Base;

namespace Talrorio.Depot.App.Commands.Responses
{
    /// <summary>
    /// Enthält die Fachnummer des Faches, dessen Code gelöscht wurde,
    /// sowie, falls der Code erfolgreich gelöscht wurde auch den Code selbst
    /// </summary>    
    public class DeleteCodeCommandResponse : DepotCommandResponse
    {
        #region properties
        /// <summary>
        /// True wenn der Code erfolgreich gelöscht wurde, false wenn nicht
        /// </summary>
        public bool CodeDeleted { get; private set; }
        /// <summary>
        /// Der gelöschte Code, falls der Code erfolgreich von dem Depot
        /// gelöscht wurde
        /// </summary>
        public string DeletedCode { get; private set; }
        #endregion
        #region constructors
        /// <summary>
        /// Erstellt eine neue DeleteCodeCommandResponse
        /// </summary>
        /// <param name="rawResponse">Die rohe Antwort des Depots</param>
        public DeleteCodeCommandResponse(string rawResponse)
            : base(rawResponse)
        {
            // An empty payload leaves CodeDeleted false and DeletedCode null.
            if (!string.IsNullOrEmpty(this.SanitizedResponse))
            {
                // "XX" marks a failed delete; the comparison ignores case.
                this.CodeDeleted = !this.SanitizedResponse.Equals("XX", StringComparison.CurrentCultureIgnoreCase);
                if (this.CodeDeleted)
                {
                    // On success the payload is the code itself, formatted without the option used
                    // when sending it.
                    DeletedCode = CApp.FormatCode(this.SanitizedResponse, false);
                }
            }
        } 
        #endregion
    }
}
