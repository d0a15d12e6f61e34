using System;
using Talrorio.Depot.App.Commands.Responses.Base;
using Talrorio.Depot.BO;

namespace Talrorio.Depot.App.Commands.Responses
{
    /// <summary>
    /// Die Antwort auf einen SetCodeCommand
    /// </summary>
    public class SetCodeCommandResponse : DepotCommandResponse
    {
        #region properties
        /// <summary>
        /// Der gesetzte Code
        /// </summary>
        public string Code { get; private set; }
        /// <summary>
        /// Die Fachnummer des Faches, für das der Code gesetzt wurde
        /// </summary>
        public string BoxNr { get; private set; }
        #endregion
        #region constructors
        /// <summary>
        /// Erstellt eine neue SetCodeCommandResponse
        /// </summary>
        /// <param name="rawResponse">Die rohe Antwort des Depots</param>
        public SetCodeCommandResponse(string rawResponse)
            : base(rawResponse)
        {
            if (!String.IsNullOrEmpty(this.SanitizedResponse))
            {
                // Payload starts with the two-digit box number, then ":" and the code padded to
                // six positions; the code offset follows the same formula as
                // QueryAllCodesCommandResponse, e.g. 5 for a four-digit code.
                this.BoxNr = this.SanitizedResponse.Substring(0, 2);
                int startIndex = 2 /* BoxNr */ + ":".Length + 6 - APP_CONFIG.CodeDigitSize;
                // A payload shorter than startIndex makes Substring throw out of the constructor.
                this.Code = this.SanitizedResponse.Substring(startIndex);
            }
        } 
        #endregion
    }
}
