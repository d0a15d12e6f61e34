using System;
using System.Collections.Generic;
using Talrorio.Depot.App.Commands.Responses.Base;

namespace Talrorio.Depot.App.Commands.Responses
{
    /// <summary>
    /// Enthält die Antwort auf einen QueryKeyStateCommand
    /// </summary>
    public class QueryKeyStateCommandResponse : DepotCommandResponse
    {
        #region members
        /// <summary>
        /// Der Zustand der einzelnen Schlüssel
        /// </summary>
        private readonly Dictionary<int, bool> _keyStates;
        #endregion
        #region properties
        /// <summary>
        /// Der Zustand der einzelnen Schlüssel
        /// </summary>
        public Dictionary<int, bool> KeyStates
        {
            // Keyed by box number starting at 1.
            get { return _keyStates; }
        }
        #endregion
        #region constructors
        /// <summary>
        /// Erstellt ein neues QueryKeyStateCommandResponse
        /// </summary>
        /// <param name="rawResponse">Die rohe Antwort des Depots</param>
        public QueryKeyStateCommandResponse(string rawResponse)
            : base(rawResponse)
        {
            this._keyStates = new Dictionary<int, bool>();
            if (this.SanitizedResponse != null)
            {
                // At most the first ten characters are read, one per box; digit 1 means true, any
                // other digit false, and non-digits are skipped without shifting later box
                // numbers.
                for (int i = 0; i < this.SanitizedResponse.Length; i++)
                {
                    if (i > 9)
                        break;
                    int val = 0;
                    if (Int32.TryParse(this.SanitizedResponse[i].ToString(), out val))
                    {
                        this._keyStates.Add(i + 1, val == 1);
                    }
                }
            }
        }
        #endregion
    }
}
