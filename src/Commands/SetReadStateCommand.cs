using System;
using System.Collections.Generic;
using Talrorio.Depot.App.Commands.Base;
using Talrorio.Depot.App.Commands.Responses.Base;
using Talrorio.Depot.App.Commands.Responses;

namespace Talrorio.Depot.App.Commands
{
    /// <summary>
    /// Befehl, der benutzt wird um entweder den aktuellen Status des Depots auszulesen
    /// oder Einstellungen am Depot vorzunehmen
    /// </summary>
    public sealed class SetReadStateCommand : DepotCommand
    {
        #region members
        /// <summary>
        /// Holds the last accepted door time; rejected values leave the previous one in place.
        /// </summary>
        private string _doorTime = "";
        #endregion
        #region properties
        /// <summary>
        /// Die Länge der Codes im Depot.
        /// Wird der Parameter NICHT gesetzt, so wird der aktuelle
        /// Status der Anwendung nur ausgelesen.
        /// </summary>
        public string CodeDigitAmount { get; set; }
        /// <summary>
        /// Die Türzeit, die am Depot gesetzt werden soll.
        /// Wird der Parameter NICHT gesetzt, so wird der aktuele Status
        /// der Anwendung nur ausgelesen
        /// </summary>
        public string DoorTime
        {
            // Returns the normalised number without padding; padding to two digits happens when
            // the frame is built.
            get { return _doorTime; }
            set 
            {
                int val = 0;
                // Only whole numbers 1 to 99 are accepted; "0", "100", "abc" or null are ignored
                // silently, so the setter never clears the field.
                if (Int32.TryParse(value, out val) && val > 0 && val < 100)
                    _doorTime = val.ToString();
            }
        }
        #endregion
        #region constructors
        /// <summary>
        /// Erstellt einen neuen SetReadStateCommand
        /// </summary>
        public SetReadStateCommand()
            : base(DepotCommands.SetReadState)
        {
            CodeDigitAmount = "";
            // No door time preset either, so a new command only reads the state unless a caller
            // assigns a valid value.
            _doorTime = "";
        }
        #endregion
        #region implementation
        /// <summary>
        /// Holt eine Liste von String, die die zusätzlichen Parameter
        /// für diesen Befehl enthalten ..
        /// </summary>
        protected override System.Collections.Generic.List<string> GetCommandParams()
        {
            // Code length goes first, then door time; the device reply is parsed in the same
            // order.
            List<string> result = new List<string>();
            if (!string.IsNullOrEmpty(CodeDigitAmount))
                result.Add(this.CodeDigitAmount);
            if (!string.IsNullOrEmpty(this.DoorTime))
                result.Add(this.DoorTime.PadLeft(2, '0'));
            return result;

        }
        /// <summary>
        /// Holt eine entsprechende Antwort für diesen Befehl
        /// </summary>
        public override DepotCommandResponse CreateResponse(string resp)
        {
            return new SetReadStateCommandResponse(resp);
        }
        #endregion

    }
}
