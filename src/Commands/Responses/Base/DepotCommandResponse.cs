using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Talrorio.Depot.App.Commands.Base;

namespace Talrorio.Depot.App.Commands.Responses.Base
{
    /// <summary>
    /// Basisklasse für alle Antworten die von einem Depot zurückgegeben werden ..
    /// </summary>
    [DataContract]
    public abstract class DepotCommandResponse
    {
        #region properties
        /// <summary>
        /// Die als Antwort auf einen Befehl zurückgegebenen Daten ..
        /// </summary>
        [DataMember]
        public string RawResponse { get; private set; }
        /// <summary>
        /// Die Nutzdaten der Antwort ..
        /// </summary>
        [DataMember]
        public string SanitizedResponse { get; private set; }
        #endregion
        #region constructors
        /// <summary>
        /// Erstellt eine neue DepotCommandResponse mit einer
        /// Antwort als Parameter
        /// </summary>
        /// <param name="rawResponse">Die als Antwort auf einen Befehl vom Depot zurückgegebenen Daten ..</param>
        public DepotCommandResponse(string rawResponse)
        {
            this.RawResponse = rawResponse;
            // Derived once at construction; subclasses read SanitizedResponse in their own
            // constructors, which run after this.
            this.SanitizedResponse = this.GetReferenceData();
              
            
        } 
        #endregion
        #region implementation
        /// <summary>
        /// Säubert die empfangenen Daten und entfernt dabei Steuerzeichen sowie
        /// Prüfsummen
        /// </summary>
        /// <returns>Säuberte Empfangsdaten</returns>
        protected string GetReferenceData()
        {
            // Null and empty responses both become an empty payload.
            if(String.IsNullOrEmpty(this.RawResponse)) return "";

            var dataList = new List<byte>(Encoding.ASCII.GetBytes(this.RawResponse));

            if (dataList != null && dataList.Count > 0)
            {
                // "$" and the command byte after it are only removed when the frame starts with
                // STX; every "$" pair in the payload is removed then.
                if (dataList[0] == DepotCommand.STX)
                {
                    dataList.RemoveAt(0);   // entfernen von STX an 1. Stelle
                    RemoveDollarAndCommandId(dataList); // entferne $ und nachfolgendes Zeichen
                }

                // ETX is removed before the line-end handling so the trailing CR or LF becomes the
                // last byte.
                if (dataList.Count > 0 && dataList[dataList.Count - 1] == DepotCommand.ETX)  // entferne ETX am Ende wenn vorhanden
                    dataList.RemoveAt(dataList.Count - 1);
                // Each line ends in its checksum and the line end, as in the request frame: LF CR
                // on XPort, whose frames may contain null bytes, CR LF on the serial link.
                if (APP_CONFIG.UseXPORT)
                {
                    // alle Nullbytes entfernen (XPort)
                    dataList.RemoveAll(b => b == 0);

                    if (dataList.Count > 0 && dataList[dataList.Count - 1] == DepotCommand.CR) // remove  CR am Ende der Nachricht
                        dataList.RemoveAt(dataList.Count - 1);
                    RemoveLfAndChecksum(dataList);
                }
                else
                {
                    if (dataList.Count > 0 && dataList[dataList.Count - 1] == DepotCommand.LF) // entferne  LF am  Ende der Nachricht
                        dataList.RemoveAt(dataList.Count - 1);
                    RemoveCrAndChecksum(dataList);
                }
            }
            var result = Encoding.ASCII.GetString(dataList.ToArray());
            return result;
        }

        /// <summary>
        /// With removeSucceedingCharackter the marker and the byte after it go; otherwise the byte
        /// before it goes too, or only the marker at index 0. The index after a match is skipped so
        /// an adjacent marker is not treated as a second one.
        /// </summary>
        private void RemoveChars(List<byte> data, byte charackterToRemove, bool removeSucceedingCharackter)
        {
            var indizesToRemove = new List<int>();

            for (var i = 0; i < data.Count; i++)
            {
                if (data[i] == charackterToRemove)
                {
                    if (removeSucceedingCharackter)
                    {
                        indizesToRemove.Add(i);
                        indizesToRemove.Add(i + 1);
                    }
                    else if ((i - 1) >= 0)
                    {
                        indizesToRemove.Add(i - 1);
                        indizesToRemove.Add(i);
                    }
                    else
                    {
                        indizesToRemove.Add(i);
                    }

                    i++;
                }
            }

            var removedCharacters = 0;
            foreach (var ind in indizesToRemove)
            {
                // Indices were collected against the original list; each earlier removal shifts
                // later ones left by one, e.g. indices 3 and 4 remove positions 3 and 3.
                var actualIndex = ind - removedCharacters;
                if (data != null && data.Count > actualIndex)
                {
                    data.RemoveAt(actualIndex);    
                }
                // Counted even when the index was out of range, so a marker at the very end shifts
                // nothing else wrongly.
                removedCharacters++;
            }
        }

        private void RemoveDollarAndCommandId(List<byte> data)
        {
            RemoveChars(data, Convert.ToByte('$'), true);
        }

        private void RemoveCrAndChecksum(List<byte> data)
        {
            RemoveChars(data, DepotCommand.CR, false);
        }
        private void RemoveLfAndChecksum(List<byte> data)
        {
            RemoveChars(data, DepotCommand.LF, false);
        }
        #endregion
    }
}
