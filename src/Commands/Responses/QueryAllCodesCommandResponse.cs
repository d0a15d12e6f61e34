/*
 * Turns the depot's answer to a query-all-codes request into a sorted list of PinCode objects. The
 * base constructor has already removed the framing and checksums. The constructor splits the
 * remaining text into lines and filters them by length and box number. It then cuts each code out
 * at a fixed offset and drops repeated PINs. The result is held in _codes and exposed, and
 * serialized, through Codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrorio.Depot.App.Commands.Base;
using Talrorio.Depot.App.Commands.Responses.Base;
using System.Runtime.Serialization;
using Talrorio.Depot.BO;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;

namespace Talrorio.Depot.App.Commands.Responses
{
    /// <summary>
    /// Die Antwort auf einen QueryAllCodesCommand
    /// </summary>    
    [DataContract]
    public class QueryAllCodesCommandResponse : DepotCommandResponse
    {
        #region members
        /// <summary>
        /// Die Liste der verfügbaren Codes
        /// </summary>
        private List<PinCode> _codes = new List<PinCode>();
        #endregion
        #region properties
        /// <summary>
        /// Die Liste der verfügbaren Codes
        /// </summary>
        [DataMember(Name = "_codes")]
        public List<PinCode> Codes
        {
            // Replaces a null backing list with an empty one, so Codes never returns null, even on
            // an object built without running the constructor, as DataContract deserialization
            // does.
            get 
            {
                if (_codes == null)
                    _codes = new List<PinCode>();
                return _codes; 
            }
        }
        #endregion
        #region constructors
        /// <summary>
        /// Erstellt ein neues QueryAllCodesCommandResponse
        /// </summary>
        /// <param name="rawResponse">Die rohe Antwort des Depots</param>
        public QueryAllCodesCommandResponse(string rawResponse)
            : base(rawResponse)
        {
            CultureInfo ciDE = new CultureInfo("de-DE");
            // The de-DE culture is set on the calling thread and stays in effect after the
            // constructor returns, so all later culture-dependent work on that thread uses it.
            Thread.CurrentThread.CurrentCulture = ciDE;
            Thread.CurrentThread.CurrentUICulture = ciDE;

            _codes = new List<PinCode>();

            if (!String.IsNullOrEmpty(this.SanitizedResponse))
            {
                string[] parts;
                // The line separator left after sanitizing depends on the link. On XPort the base
                // removes each checksum together with its LF, which leaves CR between lines. On
                // the serial link it removes the checksum together with CR, which leaves LF.
                // "XXXXXX" also acts as a separator, and empty pieces are dropped.
                if (APP_CONFIG.UseXPORT)
                {
                    parts = this.SanitizedResponse.Split(new string[] { Convert.ToChar(DepotCommand.CR).ToString(), "XXXXXX" }, StringSplitOptions.RemoveEmptyEntries);
                }
                else
                {
                    parts = this.SanitizedResponse.Split(new string[] { Convert.ToChar(DepotCommand.LF).ToString(), "XXXXXX" }, StringSplitOptions.RemoveEmptyEntries);
                }
                try
                {
                    foreach (var s in parts)
                    {
                        string sanitizedPin = s.Replace("?", "").Replace("\r", "");
                        Console.WriteLine("sanitizedPin: " + sanitizedPin);
                        string boxNrString = "";

                        // Lines shorter than nine characters (two box digits, a colon and six code
                        // characters) are skipped.
                        if (sanitizedPin.Length > 8)
                        {
                            Console.WriteLine(sanitizedPin.Length);
                             boxNrString = sanitizedPin.Substring(0, 2);
                             // If the first two characters are not a number, boxNr stays 11 and
                             // the line fails the boxNr <= 10 check below.
                             int boxNr;
                            if (!Int32.TryParse(boxNrString, out boxNr)) boxNr = 11;
                            Console.WriteLine("boxNr: " + boxNr.ToString());
                            // The code is the tail of the six-character field. With CodeDigitSize
                            // 4, startIndex is 2 + 1 + 6 - 4 = 5, so "03:001234" gives "1234".
                            // With CodeDigitSize 6 it is 3 and gives "001234".
                            int startIndex = 2 /* BoxNr */  + ":".Length +  6 - APP_CONFIG.CodeDigitSize;
                            Console.WriteLine("startIndex: " + startIndex.ToString());
                            if (startIndex <= sanitizedPin.Length && sanitizedPin.Length != 0 && boxNr <= 10)
                            {
                                string code = sanitizedPin.Substring(startIndex);
                                if (!string.IsNullOrEmpty(code) && boxNr <= 10 )
                                {
                                    var pinCode = new PinCode(code, boxNrString);
                                    // A PIN already in the list is not added again, so the first
                                    // line carrying that PIN is the one kept.
                                    if (this._codes.Where(p2 => p2.PIN.Equals(pinCode.PIN)).Count() == 0)
                                    {
                                        _codes.Add(pinCode);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception stops parsing of the remaining lines; codes collected before it
                    // are kept and are still sorted below.
                    Console.WriteLine("Exception outOfIndex");
                    MessageBox.Show(ex.Message, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                // Sorting by PIN makes the order independent of the order in which the lines
                // arrived.
                this._codes = this._codes.OrderBy(p => p.PIN).ToList();
            }
         }
        #endregion
    }
}
