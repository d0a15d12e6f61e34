using Talrorio.Depot.App.Commands.Responses.Base;

namespace Talrorio.Depot.App.Commands.Responses
{
    /// <summary>
    /// Antwort auf einen Löschen-Alle-Codes-Befehl
    /// </summary>    
    public class DeleteAllCodesCommandResponse : DepotCommandResponse
    {
        #region properties
        /// <summary>
        /// True wenn alle Codes gelöscht wurden, false wenn nicht
        /// </summary>
        public bool AllCodesDeleted { get; private set; }
        #endregion
        #region constructors
        /// <summary>
        /// Erstellt eine neue DeleteAllCodesCommandResponse
        /// </summary>
        /// <param name="rawResponse"></param>
        public DeleteAllCodesCommandResponse(string rawResponse)
            : base(rawResponse)
        {
            // Success is signalled by an empty payload after the frame characters are stripped;
            // any returned text counts as failure.
            this.AllCodesDeleted = string.IsNullOrEmpty(this.SanitizedResponse);
        } 
        #endregion
    }
}
