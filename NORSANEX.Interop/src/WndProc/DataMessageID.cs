using System;
using System.Collections.Generic;

namespace NORSANEX.Interop.WndProc
{
    /// <summary>
    /// A fixed registry of message ids shared by sender and receiver. Both processes must build the
    /// same list, in the same order, for ids to match.
    /// </summary>
    public sealed class DataMessageID
    {
        /// <summary>
        /// This counter must be declared before _Messages. Static field initializers run in textual
        /// order, so the entries get ids 0 to 3 from list position.
        /// </summary>
        private static uint _DataMessageIDCounter = 0;
        private static List<DataMessageID> _Messages = new List<DataMessageID>()
        {
            new DataMessageID("NOOP"),
            new DataMessageID("DropLocation"),
            new DataMessageID("PasteLocation"),
            new DataMessageID("Activation"),
        };
        /// <summary>
        /// These dictionaries are declared after _Messages and are filled in the static
        /// constructor, which runs after all field initializers.
        /// </summary>
        private static Dictionary<uint, DataMessageID> _DataMessagesByIds = new Dictionary<uint, DataMessageID>();
        private static Dictionary<string, DataMessageID> _DataMessagesByNames = new Dictionary<string, DataMessageID>();

        static DataMessageID()
        {
            foreach (DataMessageID message in _Messages)
            {
                // A duplicate name in _Messages would overwrite its earlier entry in the name
                // index without any error.
                _DataMessagesByIds[message.Id] = message;
                _DataMessagesByNames[message.Name] = message;
            }
        }

        /// <summary>
        /// What is this message's MessageId as defined/indexed in the DataMessageID.cs class for a communications handshake and interaction protocol
        /// </summary>
        public uint Id { get; private set; }
        /// <summary>
        /// What is the name of this MessageId as defined/indexed in the DataMessageID.cs class for a communications handshake and interaction protocol
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Only a constructor for indexing and counting the message ids.
        /// </summary>
        /// <param name="name"></param>
        private DataMessageID(string name)
        {
            Id = _DataMessageIDCounter++;
            Name = name;
        }

        /// <summary>
        /// Checks if a message id is valid
        /// </summary>
        /// <param name="messageId">The message id to be tested</param>
        /// <returns>True if within bounds of the valid element access and the string names match, false or null objects otherwise.</returns>
        public static bool IsValidDataMessageID(DataMessageID messageId)
        {
            if (messageId == null)
                return false;
            // This check depends on each Id equalling its index in _Messages, which holds only
            // because the ids come from the counter in list order.
            if (messageId.Id >= _Messages.Count)
                return false;
            return _Messages[(int)messageId.Id].Name == messageId.Name;
        }

        /// <summary>
        /// Checks if a message id is valid
        /// </summary>
        /// <param name="id">The id to be checked</param>
        /// <param name="name">The name of the message id to check it against</param>
        /// <returns>true if the messageId's correspond, false otherwise.</returns>
        public static bool IsValidDataMessageID(uint id, string name)
        {
            if (name == null)
                return false;
            // Any id of the list count or above is rejected before indexing, so the cast to int
            // cannot go out of range.
            if (id >= _Messages.Count)
                return false;
            return _Messages[(int)id].Name == name;
        }

        /// <summary>
        /// Returns a message object from the table of DataMessages corresponding to the id
        /// </summary>
        /// <param name="id">The id of the message to look up</param>
        /// <returns>The message object, or null if the id is out of bounds.</returns>
        public static DataMessageID GetDataMessageID(uint id)
        {
            if (!_DataMessagesByIds.ContainsKey(id))
                return null;
            return _DataMessagesByIds[id];
        }

        /// <summary>
        /// Returns a message object from the table of DataMessages corresponding to the name
        /// </summary>
        /// <param name="name">The name of the message to look up</param>
        /// <returns>The message object, or null if it is not found.</returns>
        public static DataMessageID GetDataMessageID(string name)
        {
            // A null name throws ArgumentNullException from ContainsKey rather than returning
            // null.
            if (!_DataMessagesByNames.ContainsKey(name))
                return null;
            return _DataMessagesByNames[name];
        }
    }
}
