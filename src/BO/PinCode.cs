using System.Runtime.Serialization;
using Talrorio.Depot.App;

namespace Talrorio.Depot.BO
{
    /// <summary>
    /// Der Code eines Faches
    /// </summary>
    [DataContract]
    public class PinCode
    {
        #region properties
        /// <summary>
        /// Der Code, sechsstellig wie im Depot
        /// </summary>
        [DataMember]
        public string PIN { get; set; }
        /// <summary>
        /// Die Fachnummer
        /// </summary>
        [DataMember]
        public string BoxNr { get; private set; }
        #endregion
        #region constructors
        /// <summary>
        /// Erstellt einen neuen PinCode
        /// </summary>
        public PinCode(string code, string boxNr)
        {
            this.PIN = CApp.FormatCode(code, true);
            this.BoxNr = boxNr;
        }
        #endregion
    }
}
