/*
 * Defines the fixed set of message ids shared by the sender and receiver of copy-data messages,
 * each pairing a number with a name. Instances are created only in the static list, and each takes
 * the next value of a shared counter, so ids follow list order from 0 to 4.
 */
using System;
using System.Collections.Generic;

namespace NORSANEX.Interop
{
    public sealed class DataMessageID
    {
        /// <summary>
        /// This must stay declared above Messages: static fields initialize in text order, so the
        /// counter is zero before the list entries read it.
        /// </summary>
        private static uint DataMessageIDCounter = 0x0;
        private static readonly List<DataMessageID> Messages = new List<DataMessageID>
        {
            new DataMessageID("NOOP"),
            new DataMessageID("DropLocation"),
            new DataMessageID("PasteLocation"),
            new DataMessageID("Activation"),
            new DataMessageID("OpenFile")
        };

        private static readonly Dictionary<UInt32, DataMessageID> DataMessagesByIds = new Dictionary<UInt32, DataMessageID>();
        private static readonly Dictionary<string, DataMessageID> DataMessagesByNames = new Dictionary<string, DataMessageID>();

        public UInt32 Id { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// Runs after all static field initializers, so the list is complete when both lookup
        /// tables are filled.
        /// </summary>
        static DataMessageID()
        {
            foreach (DataMessageID msg in Messages)
            {
                DataMessagesByIds[msg.Id] = msg;
                DataMessagesByNames[msg.Name] = msg;
            }
        }

        private DataMessageID(string name)
        {
            this.Id = DataMessageID.DataMessageIDCounter++;
            this.Name = name;
        }

        public static bool IsValidDataMessageID(uint id, string name)
        {

            // Id doubles as the list index because ids were handed out in list order; an
            // out-of-range id, or a name that does not match that id's entry, is rejected.
            if (name == null || id >= DataMessageID.Messages.Count)
            {
                return false;
            }

            return DataMessageID.Messages[(int)id].Name == name;
        }

        public static DataMessageID GetDataMessageID(string name)
        {
            // Names match case-sensitively; an unknown name returns null, and a null name makes
            // ContainsKey throw ArgumentNullException.
            if (DataMessageID.DataMessagesByNames.ContainsKey(name))
            {
                return DataMessageID.DataMessagesByNames[name];
            }
            return null;
        }
        
    }
}
