/*
 * Keeps one process-wide list of global protocol entries in a static field. The list is loaded on
 * first access from a file named after the active device, and the whole list is saved after each
 * add or clear. Load and save are both skipped while FrmMain.deviceList is empty, so entries then
 * live only in memory. DeleteEntries drops the cache so that the next access loads again.
 */
using Talrorio.Depot.App.Serialization.Base;
using Talrorio.Depot.BO;
using Talrorio.Depot.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;

namespace Talrorio.Depot.App.Serialization
{
    /// <summary>
    /// Serializer for global protocol
    /// </summary>
    sealed class GlobalProtocolSerializer : SerializationEngine<List<ProtocolEntry>>
    {
        #region Instance fields
        static List<ProtocolEntry> _protocolEntries;

        /// <summary>
        /// Entries of the global protocol,
        /// loaded on first access
        /// </summary>
        public static List<ProtocolEntry> GlobalProtocolEntries
        {
            get
            {
                if (_protocolEntries == null)
                {
                    LoadGlobalProtocol();
                }
                return _protocolEntries;
            }
        }
        #endregion

        #region Instance methods
        public static void AddProtocolEntry(String eventMessage, DateTime date)
        {
            ProtocolEntry protocolEntry = new ProtocolEntry(date, eventMessage);
            GlobalProtocolEntries.Add(protocolEntry);
            SaveGlobalProtocol();
        }

        
        /// <summary>
        /// Only the in-memory list is dropped and the file stays. The next read of
        /// GlobalProtocolEntries loads again, from the file named for whichever device is active at
        /// that time.
        /// </summary>
        public static void DeleteEntries()
        {
            if (_protocolEntries != null)
            {
                _protocolEntries.Clear();
                _protocolEntries = null;
            }
        }
                
        public static void AddProtocolEntry(String eventMessage)
        {
            ProtocolEntry protocolEntry = new ProtocolEntry(DateTime.Now, eventMessage);
            GlobalProtocolEntries.Add(protocolEntry);
            SaveGlobalProtocol();
        }

        public static List<ProtocolEntry> MergeWithProtocolEntries(List<ProtocolEntry> protocolEntries)
        {
            List<ProtocolEntry> merged = new List<ProtocolEntry>();
            if (protocolEntries != null)
            {
                merged.AddRange(protocolEntries);
            }
            merged.AddRange(GlobalProtocolEntries);

            // OrderBy is stable, so when two entries have the same EventDate, the passed entries
            // stay ahead of the global ones. A null argument merges only the global entries.
            return merged.OrderBy(pe => pe.EventDate).ToList();
        }

        public static void ClearGlobalProtocol()
        {
            GlobalProtocolEntries.Clear();
            SaveGlobalProtocol();
        }

        /// <summary>
        /// Entries are matched using ProtocolEntry's equality. The removal is not saved here; the
        /// file changes only at the next add or ClearGlobalProtocol.
        /// </summary>
        public static void RemoveGlobalProtocolEntries(List<ProtocolEntry> entriesToRemove)
        {
            if (entriesToRemove != null)
            {
                foreach (ProtocolEntry entryToRemove in entriesToRemove)
                {
                    if (GlobalProtocolEntries.Contains(entryToRemove))
                    {
                        GlobalProtocolEntries.Remove(entryToRemove);
                    }
                }
            }
        }

        private static void SaveGlobalProtocol()
        {
            if (FrmMain.deviceList.Count > 0)
            {
                GlobalProtocolSerializer engine = new GlobalProtocolSerializer();
                engine.Serialize(GlobalProtocolEntries);
            }
        }

        private static void LoadGlobalProtocol()
        {
            if (FrmMain.deviceList.Count > 0)
            {
                GlobalProtocolSerializer engine = new GlobalProtocolSerializer();
                _protocolEntries = engine.Deserialize();
            }

            // When no device is known, or the file is missing or unreadable, Deserialize yields
            // null, and an empty list is used instead so the property never returns null.
            if (_protocolEntries == null)
            {
                _protocolEntries = new List<ProtocolEntry>();
            }
        }

        private GlobalProtocolSerializer()
        {
            if (FrmMain.deviceList.Count > 0)
            {
                // Example: with activeDeviceNumber 0 and deviceList[0] formatting as "A", the file
                // name is "global_protocolA.xml".
                FileName = "global_protocol" + FrmMain.deviceList[FrmMain.activeDeviceNumber] + ".xml";
            }
        }
        #endregion
    }
}
