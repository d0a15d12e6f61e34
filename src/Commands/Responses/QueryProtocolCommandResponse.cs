/*
 * Parses the depot's protocol dump into timestamped events and adds new ones to the shared
 * GlobalProtocolSerializer store. Unlike the other responses, it works on the raw response rather
 * than the sanitized one, so it strips the framing itself. The text is split on LF, consecutive
 * pieces are taken as a timestamp and its event text, and control characters are removed from
 * each. The instance's ProtoclEntries list is created empty and is not filled by this parsing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrorio.Depot.App.Commands.Responses.Base;
using System.Runtime.Serialization;
using Talrorio.Depot.BO;
using Talrorio.Depot.App.Serialization;

namespace Talrorio.Depot.App.Commands.Responses
{
    /// <summary>
    /// Die Antwort auf einen QueryProtocol Befehl
    /// </summary>    
    [DataContract]
    public class QueryProtocolCommandResponse : DepotCommandResponse
    {
        #region members
        /// <summary>
        /// Liste von Protokolleintraegen
        /// </summary>
        private List<ProtocolEntry> _protoclEntries;
        #endregion
        #region properties
        /// <summary>
        /// Liste von Protokolleintraegen
        /// </summary>
        [DataMember(Name="_protcolEntries")]
        public List<ProtocolEntry> ProtoclEntries
        {
            // Replaces null, whether it came from the setter or from deserialization, with an
            // empty list, so the getter never returns null.
            get 
            {
                if (_protoclEntries == null)
                    _protoclEntries = new List<ProtocolEntry>();
                return _protoclEntries; 
            }
            set { _protoclEntries = value; }
        }
        #endregion
        #region constructors
        /// <summary>
        /// Erstellt ein neues QueryProtocolCommandResponse
        /// </summary>
        public QueryProtocolCommandResponse(string rawResponse) : base(rawResponse)
        {
            _protoclEntries = new List<ProtocolEntry>();
            this.ParsePrtocolEntries(rawResponse);

        }

        private void ParsePrtocolEntries(string rawresponse)
        {
            var parts = rawresponse.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (parts != null)
            {
                // Pieces are consumed in pairs: even index is the timestamp and odd index is the
                // event. A trailing piece without a partner is ignored, so five pieces give two
                // entries.
                for (int i = 0; i < parts.Length; i+=2)
                {
                    if (i + 1 < parts.Length)
                    {
                        // Removes "?", CR, STX, ETX, null bytes and "$7", which is '$' followed by
                        // the digit that BuiltCommand writes for QueryProtocol (value 7). Any
                        // other "$" is removed next. The event text gets the same treatment except
                        // for STX.
                        var part1 = parts[i].Replace("?", "").Replace("\r", "").Replace("\x02", "").Replace("\x03", "").Replace("$7", "").Replace("\0", "");
                        if (part1.Contains("$"))
                            part1 = part1.Replace("$", "");
                        var part2 = parts[i + 1].Replace("?", "").Replace("\r", "").Replace("\x03", "").Replace("$7", "").Replace("\0", "");
                        if (part2.Contains("$"))
                            part2 = part2.Replace("$", "");
                        try
                        {
                            // Convert.ToDateTime throws on text that is not a date in the current
                            // culture; the catch then skips this pair and only writes the message
                            // to the console.
                            var time = Convert.ToDateTime(part1);
                            ProtocolEntry newEntry = new ProtocolEntry(part1, part2, false);
                            ProtocolEntry[] globalProtocolEntries = GlobalProtocolSerializer.GlobalProtocolEntries.ToArray(); // erstellt neues Array über copy
                            bool timeAlreadyExist = false;
                            for (int j = 0; j < globalProtocolEntries.Length; j++)
                            {
                                // Timestamps are compared as formatted strings; an event already
                                // present with the same timestamp and text is not added again.
                                if (globalProtocolEntries[j].EventDate.ToString() == time.ToString() && globalProtocolEntries[j].Event == newEntry.Event)
                                {
                                     timeAlreadyExist = true;
                                }
                            }
                            if (!timeAlreadyExist)
                                GlobalProtocolSerializer.AddProtocolEntry(newEntry.Event, newEntry.EventDate);

                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }                        
                    }
                }
            }
        }
        #endregion
    }
}
