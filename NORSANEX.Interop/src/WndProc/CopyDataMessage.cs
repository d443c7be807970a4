using System;
using System.Runtime.InteropServices;
using System.Text;

namespace NORSANEX.Interop.WndProc
{
    /// <summary>
    /// Creates and interprets inter-process important messages between my processes
    /// </summary>
    public class CopyDataMessage
    {
        /// <summary>
        /// This class's version on transmitted data messages that do not express a compatibility version
        /// </summary>
        public const byte ClassVersion = 1;
        /// <summary>
        /// The byte that represents all versions of this class not compatible with the current version
        /// </summary>
        public byte Version { get; private set; }
        /// <summary>
        /// How many bytes wide this class's version expression is in the message bytes
        /// </summary>
        public const int VersionSize = 1;
        /// <summary>
        /// The code referring to this message expected to have come through the sender side of the inter-process communications
        /// </summary>
        public uint Id { get; private set; }
        /// <summary>
        /// How many bytes wide the message id code is in the message bytes
        /// </summary>
        public const int IdSize = 4;

        /// <summary>
        /// The maximum name size in version 1 is 64 unicode characters.
        /// To allow future growth, a maximum size-in-bytes is reserved (NameSize), but not used.
        /// </summary>
        public const int NameMaxLength = 64;
        /// <summary>
        /// The width this implementation allocates for expressing the message name in between having sent/translated a message
        /// </summary>
        public const int NameSize = 130; // Two spare bytes - see above

        /// <summary>
        /// The name expected to have come through the sender side of the inter-process communications
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// This is how many bytes the whole header section is expected to take for this class at this Version number
        /// </summary>
        public const int HeaderSize = VersionSize + IdSize + NameSize; // 135

        /// <summary>
        /// This is the smallest possibly array of message bytes
        /// </summary>
        public const int MessageMinSize = HeaderSize /* 135 */ + sizeof(char) /* 2, for null */; // 137

        /// <summary>
        /// The content of the message as a whole
        /// </summary>
        public string Content { get; private set; }

        /// <summary>
        /// Defaults the creation of the object, initializing with some basic default values
        /// </summary>
        private CopyDataMessage()
        {
            // Fallback values stay in place whenever an inbound buffer is shorter than
            // MessageMinSize, so callers can recognise a rejected message by Id 0 and these names.
            Id = 0;
            Name = "(null)";
            Content = "(none)";
        }

        /// <summary>
        /// Creates an outbound message with a valid message id
        /// </summary>
        /// <param name="messageId">The datamessage object from the shared list of this class</param>
        public CopyDataMessage(DataMessageID messageId)
        {
            // Id and Name are both assigned before the length check, but an over-long name throws,
            // so the caller never receives a half-built object.
            Id = messageId.Id;
            Name = messageId.Name;
            // A 64-character limit at 2 bytes each fills 128 of the 130 name bytes, which leaves
            // room for a null terminator.
            if (messageId.Name.Length > NameMaxLength)
            {
                throw new ArgumentException("Version '" + ClassVersion + "' of CopyDataMessage does not allow message names greater than " + NameMaxLength + " characters...");
            }
        }

        /// <summary>
        /// Constructs a CopyDataMessage object member around an inbound data struct pointer
        /// </summary>
        /// <param name="wndProcLParam">The data payload in the callback method in WNDPROC from an inbound WM_COPYDATA message</param>
        /// <returns>A filled datamessage whose properties need to be checked against expected validity</returns>
        public static CopyDataMessage DataMessageFromCopyDataStruct(IntPtr wndProcLParam)
        {
            CopyDataMessage rtn = new CopyDataMessage();
            // The COPYDATASTRUCT and the block it points to are only readable while the sender is
            // blocked in SendMessage, so every byte is copied out before this method returns.
            User32.COPYDATASTRUCT copyData = (User32.COPYDATASTRUCT)Marshal.PtrToStructure(wndProcLParam, typeof(User32.COPYDATASTRUCT));
            int datalen = copyData.cbData;
            // The content length counts everything after the 135-byte header, including its
            // trailing null. For example, 145 bytes leaves 10 bytes, which is 5 UTF-16 chars.
            int contentLen = datalen - CopyDataMessage.HeaderSize;
            byte[] cpybytes = new byte[datalen];
            // Buffers shorter than the header plus one null char are returned with default values
            // and are never copied.
            if (datalen < CopyDataMessage.MessageMinSize)
            {
                return rtn; // Short circuit for pass-through default values...
            }
            Marshal.Copy(copyData.lpData, cpybytes, 0, datalen);
            // The version byte is stored as received and is not compared with ClassVersion here,
            // so callers must check it themselves.
            rtn.Version = cpybytes[0];
            // The id is little-endian: each byte is shifted by 0, 8, 16 and 24 bits, as SendMessage
            // packs it.
            rtn.Id = (uint)(
                (cpybytes[1] << 0)
                + (cpybytes[2] << 8)
                + (cpybytes[3] << 16)
                + (cpybytes[4] << 24));
            // The name field is a fixed 130 bytes, and padding nulls are stripped from it.
            // Embedded nulls are removed as well.
            rtn.Name = Encoding.Unicode.GetString(cpybytes, VersionSize + IdSize, NameSize).Replace("\0", "");
            rtn.Content = Encoding.Unicode.GetString(cpybytes, HeaderSize, contentLen).Replace("\0", "");
            return rtn;
        }

        /// <summary>
        /// Straight-forwardly constructs and sends data messages across applications.
        /// </summary>
        /// <param name="hWnd">The windows handle to an externall program to send the message to.</param>
        /// <param name="messageId">The datamessage object from the shared list of this class</param>
        /// <param name="content">The string payload of the data message to send to another process</param>
        /// <returns>The results from the WM_COPYDATA message, a LRESULT</returns>
        public static IntPtr SendMessage(IntPtr hWnd, DataMessageID messageId, string content)
        {
            CopyDataMessage message = new CopyDataMessage(messageId);
            return message.SendMessage(hWnd, content);
        }

        /// <summary>
        /// Straight-forwardly constructs and sends data messages across applications, using an existing object's messageID for the target program.
        /// </summary>
        /// <param name="hWnd">The windows handle to an externall program to send the message to.</param>
        /// <param name="content">The string payload of the data message to send to another process</param>
        /// <returns>The results from the WM_COPYDATA message, a LRESULT</returns>
        public IntPtr SendMessage(IntPtr hWnd, string content)
        {
            // Content length is the character count plus one null char, in bytes. For example,
            // "abc" gives (3+1)*2 = 8 bytes, for a total buffer of 143.
            int contentLen = ((content ?? "(none)").Length + 1) * sizeof(char); // Adding one for the null unicode char
            int bufferLen = HeaderSize + contentLen;
            byte[] cpybytes = new byte[bufferLen];
            // The version byte is always written as ClassVersion, whatever the Version property
            // holds.
            cpybytes[0] = ClassVersion;
            // Id:
            cpybytes[1] = (byte)((Id & 0x000000FF) >> 0);
            // These shifts mirror the decoding in DataMessageFromCopyDataStruct, and both must
            // change together to stay compatible with each other.
            cpybytes[2] = (byte)((Id & 0x0000FF00) >> 8);
            cpybytes[3] = (byte)((Id & 0x00FF0000) >> 16);
            cpybytes[4] = (byte)((Id & 0xFF000000) >> 24);
            // The name starts at byte 5, right after the version and id. The buffer is
            // zero-filled, so an unused name tail stays null.
            int runningCount = VersionSize + IdSize;
            // expected Name:
            foreach (byte nameByte in Encoding.Unicode.GetBytes(Name ?? "(null)"))
            {
                cpybytes[runningCount++] = nameByte;
            }
            // Content always starts at offset 135, regardless of how long the name is.
            runningCount = HeaderSize;
            // Content:
            foreach (byte contentByte in Encoding.Unicode.GetBytes(content ?? "(none)"))
            {
                cpybytes[runningCount++] = contentByte;
            }
            // WM_COPYDATA needs the data in memory the system can marshal to the other process.
            // Both unmanaged blocks are freed in the finally block only after the synchronous
            // SendMessage returns.
            IntPtr pDataUnmanaged = Marshal.AllocHGlobal(bufferLen);
            Marshal.Copy(cpybytes, 0, pDataUnmanaged, bufferLen);
            User32.COPYDATASTRUCT copyData = new User32.COPYDATASTRUCT
            {
                dwData = IntPtr.Zero,
                cbData = bufferLen,
                lpData = pDataUnmanaged,
            };
            IntPtr pCopyData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(User32.COPYDATASTRUCT)));

            try
            {
                Marshal.StructureToPtr(copyData, pCopyData, false);
                // SendMessage blocks until the target window finishes handling the message, so
                // freeing the buffers afterwards does not race with the receiver.
                return User32.SendMessage(hWnd, User32.WMSG.WM_COPYDATA, IntPtr.Zero, pCopyData);
            }
            finally
            {
                Marshal.FreeHGlobal(pDataUnmanaged);
                Marshal.FreeHGlobal(pCopyData);
            }
        }
    }
}
