using System.Collections.Generic;

namespace Talrorio.Depot.BO
{
    /// <summary>
    /// Die aus einem Depot ausgelesenen Codes
    /// </summary>
    public class PinCodeStorage
    {
        #region properties
        /// <summary>
        /// Die Codes der Fächer
        /// </summary>
        public List<PinCode> PinCodes { get; private set; }
        #endregion
        #region constructors
        /// <summary>
        /// Erstellt einen neuen PinCodeStorage
        /// </summary>
        public PinCodeStorage(List<PinCode> pinCodes)
        {
            this.PinCodes = pinCodes;
        }
        #endregion
    }
}
