using System;
using System.Collections.Generic;
using Talrorio.Depot.App.Commands.Base;
using Talrorio.Depot.App.Commands.Responses.Base;
using Talrorio.Depot.App.Commands.Responses;

namespace Talrorio.Depot.App.Commands
{
    /// <summary>
    /// Befehl, der benutzt wird um Code für ein Fach zu setzen
    /// </summary>
    public class SetCodeCommand : DepotCommand
    {
        #region properties
        /// <summary>
        /// Der Code, der gesetzt werden soll
        /// </summary>
        public string CodeToSet { get; set; }
        /// <summary>
        /// Die Fachnummer des Faches, für das der Code gesetzt werden soll
        /// </summary>
        public string BoxNr { get; set; }
        #endregion
        #region constructors
        /// <summary>
        /// Erstellt einen neuen SetCodeCommand
        /// </summary>
        public SetCodeCommand()
            : base(DepotCommands.SetCode)
        {
            // Both start empty so that GetCommandParams can skip either part; the ":" separator is
            // always sent even when both are empty.
            this.CodeToSet = "";
            this.BoxNr = "";
        }
        #endregion
        #region implementation
        /// <summary>
        /// Holt eine Liste von String, die die zusätzlichen Parameter
        /// für diesen Befehl enthalten
        /// </summary>
        protected override System.Collections.Generic.List<string> GetCommandParams()
        {
            // Frame payload order is box number, then ":", then the code; the response parser
            // reads the box number back from the first two characters.
            List<string> result = new List<string>();
            if (!string.IsNullOrEmpty(this.BoxNr))
            {
                result.Add(CApp.FormatBoxNr(this.BoxNr));
            }
            // Added unconditionally, so an empty BoxNr still yields a leading ":" in the payload.
            result.Add(":");
            if (!string.IsNullOrEmpty(this.CodeToSet))
            {
                // Code is formatted by CApp.FormatCode with true here, while
                // DeleteCodeCommandResponse calls it with false when reading a code back.
                result.Add(CApp.FormatCode(this.CodeToSet, true));
            }
            Console.Error.WriteLine();
            return result;
        }
        /// <summary>
        /// Holt eine entsprechende Antwort für diesen Befehl
        /// </summary>
        public override DepotCommandResponse CreateResponse(string resp)
        {
            return new SetCodeCommandResponse(resp);
        }
        #endregion
    }
}
