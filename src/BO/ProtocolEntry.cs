using System;
using System.Runtime.Serialization;

namespace Talrorio.Depot.BO
{
    /// <summary>
    /// Ein Eintrag im Protokoll eines Schlüsselautomaten
    /// </summary>
    [DataContract]
    public class ProtocolEntry
    {
        #region properties
        /// <summary>
        /// Der Zeitpunkt des Ereignisses
        /// </summary>
        [DataMember]
        public DateTime EventDate { get; private set; }
        /// <summary>
        /// Das Ereignis
        /// </summary>
        [DataMember]
        public string Event { get; private set; }
        #endregion
        #region constructors
        /// <summary>
        /// Erstellt einen neuen Protokolleintrag
        /// </summary>
        public ProtocolEntry(DateTime eventDate, string eventMessage)
        {
            this.EventDate = eventDate;
            this.Event = eventMessage;
        }

        /// <summary>
        /// Erstellt einen Protokolleintrag aus der Antwort des Depots; der Zeitpunkt wird
        /// mit der Kultur des aufrufenden Threads gelesen
        /// </summary>
        /// <param name="isGlobalEntry">Wird vom Antwort-Parser immer mit false übergeben und nicht gespeichert</param>
        public ProtocolEntry(string eventDate, string eventMessage, bool isGlobalEntry)
            : this(Convert.ToDateTime(eventDate), eventMessage)
        {
        }
        #endregion
    }
}
