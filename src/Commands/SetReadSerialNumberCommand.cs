using System;
using System.Collections.Generic;
using Talrorio.Depot.App.Commands.Base;
using Talrorio.Depot.App.Commands.Responses.Base;
using Talrorio.Depot.App.Commands.Responses;

namespace Talrorio.Depot.App.Commands
{
    /// <summary>
    /// Befehl, der benutzt wird um die eingestellte Seriennummer auszulesen
    /// oder ein neuen Nummer zu setzen
    /// </summary>
    public class SetReadSerialNumberCommand : DepotCommand
    {
        #region properties
        /// <summary>
        /// Die Seriennummer, die gesetzt werden soll
        /// </summary>
        public string SerialNumberToSet { get; set; }
        #endregion
        #region constructors
        /// <summary>
        /// Erstellt einen neuen SetReadSerialNumberCommand
        /// </summary>
        public SetReadSerialNumberCommand()
            : base(DepotCommands.SetReadSerialNumber)
        {
            // Only sent when not blank, so the command just reads the serial number unless the
            // caller sets one.
            SerialNumberToSet = "";  
        }
        #endregion
        #region implementation
        /// <summary>
        /// Holt eine Liste von String, die die zusätzlichen Parameter
        /// für diesen Befehl enthalten
        /// </summary>
        protected override System.Collections.Generic.List<string> GetCommandParams()
        {
            var result = new List<string>();
            if (this.SerialNumberToSet != null && this.SerialNumberToSet.Trim() != string.Empty)
                result.Add(this.SerialNumberToSet);
            return result;
        }
        /// <summary>
        /// Holt eine entsprechende Antwort für diesen Befehl
        /// </summary>
        public override DepotCommandResponse CreateResponse(string resp)
        {
            return new SetReadSerialNumberCommandResponse(resp);
        }
        #endregion
    }
}
