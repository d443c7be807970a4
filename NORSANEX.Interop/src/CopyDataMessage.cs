/*
 * Packs a numbered, named text message into a byte buffer and sends it to another window through
 * WM_COPYDATA, and unpacks such a buffer on the receiving side. A sender builds an instance from a
 * DataMessageID, whose name is checked against the 64-character limit, then calls the instance
 * SendMessage; the static overload does both in one step. The receiver passes the lParam of its
 * WM_COPYDATA message to DataMessageFromCopyDataStruct. Both directions use the same layout: one
 * version byte, a little-endian 32-bit id, a fixed 130-byte UTF-16 name field, then the UTF-16
 * content with a trailing zero character.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace NORSANEX.Interop
{
    public class CopyDataMessage
    {
        public const byte ClassVersion = 0x1;

        // Header Contents 
        public const int VersionSize = sizeof(byte);
        public const int IdSize = sizeof(uint);
        public const int NameMaxLength = 64;
        /// <summary>
        /// Room for 64 UTF-16 characters plus a terminator, so 130 bytes; the name field is this
        /// wide even for short names, with the unused bytes left as zeros.
        /// </summary>
        public const int NameSize = (NameMaxLength + 1) * sizeof(char);
        /// <summary>
        /// 1 + 4 + 130 = 135 bytes, the offset where the content starts.
        /// </summary>
        public const int HeaderSize = VersionSize + IdSize + NameSize;

        // Data Content Limits
        public const int MessageMinSize = HeaderSize + 2;



        /* HEADER STRUCT (VERSION 0x1)
         * byte Version                      -- 1 byte
         * byte Id [1,...,4]                 -- 4 bytes
         * wchar_t Name[NameMaxLength + 1]   -- (NameMaxLength + 1) * 2 bytes
         */

        public byte Version { get; private set; }
        public uint Id { get; private set; }
        public string Name { get; private set; }

        public string Content { get; private set; }

        /// <summary>
        /// Used only by the decoder; a buffer too short to hold a header plus content comes back
        /// with these defaults and Version 0.
        /// </summary>
        private CopyDataMessage()
        {
            this.Id = 0;
            this.Name = "(null)";
            this.Content = "(none)";
        }

        public CopyDataMessage(DataMessageID messageId)
        {
            this.Id = messageId.Id;
            this.Name = messageId.Name;

            // Longer names would spill past the fixed name field into the content area, which
            // starts at HeaderSize.
            if (messageId.Name.Length > NameMaxLength)
            {
                throw new ArgumentException("Version '1' of CopyDataMessage does not allow message names greater than " + NameMaxLength +
                    " characters...");
            }
        }

        // So we know what our CopyDataStruct is... 
        public static CopyDataMessage DataMessageFromCopyDataStruct(IntPtr wndProcLParam)
        {
            object ret = Marshal.PtrToStructure(wndProcLParam, typeof(User32.COPYDATASTRUCT));
            if (ret == null)
            {
                return null;
            }

            CopyDataMessage message = new CopyDataMessage();
            User32.COPYDATASTRUCT cds = (User32.COPYDATASTRUCT)ret;

            Int32 dataSize = cds.cbData;
            // This can be negative here; it is only used after the minimum-size check below has
            // passed.
            Int32 contentSize = dataSize - CopyDataMessage.HeaderSize;

            // Empty or Invalid Message
            if (dataSize < CopyDataMessage.MessageMinSize)
            {
                return message;
            }
            
            // The bytes are copied into a managed array because the sender frees its unmanaged
            // block as soon as its SendMessage call returns.
            byte[] data = new byte[dataSize];
            // Reading mirrors the layout written by SendMessage: the id is little-endian, so bytes
            // 04 03 02 01 at positions 1 to 4 give 0x01020304, and Replace strips the zero padding
            // and terminators from the name and content.
            Marshal.Copy(cds.lpData, data, 0, dataSize);

            // BYTE 0x0 -- Version 
            message.Version = data[0];

            // BYTES 0x1-0x4 -- Id
            message.Id = ((uint)(data[4]) << 24) + ((uint)(data[3]) << 16) + ((uint)(data[2]) << 8) + (uint)data[1];

            // BYTES 0x5 to HEADER_SIZE -- Name
            message.Name = Encoding.Unicode.GetString(data, VersionSize + IdSize, CopyDataMessage.NameSize).Replace("\0", "");

            // BYTES HEADER_SIZE to End -- Content
            message.Content = Encoding.Unicode.GetString(data, CopyDataMessage.HeaderSize, contentSize).Replace("\0", "");
            return message;
        }

        public static IntPtr SendMessage(IntPtr hWnd, DataMessageID messageId, string content)
        {
            // If the name is too long, the constructor throws ArgumentException before anything is
            // sent.
            return (new CopyDataMessage(messageId)).SendMessage(hWnd, content);
        }

        public IntPtr SendMessage(IntPtr hWnd, string content)
        {
            // Fill our message byte array
            int contentLen = ((content ?? "(none)").Length + 1) * sizeof(char);
            // A null content is sent as "(none)", and the extra character leaves a zero terminator
            // because new arrays are zero-filled; for content "ab" this gives 6 bytes and a total
            // size of 141.
            int size = CopyDataMessage.HeaderSize + contentLen;

            byte[] data = new byte[size];
            // Name bytes start right after the version and id, at offset 5.
            int dataPos = VersionSize + IdSize;

            // BYTE 0x0 -- Version 
            data[0] = CopyDataMessage.ClassVersion;

            // BYTES 0x1-0x4 -- Id
            data[1] = (byte)((Id & 0x000000FF));
            data[2] = (byte)((Id & 0x0000FF00) >> 8);
            data[3] = (byte)((Id & 0x00FF0000) >> 16);
            data[4] = (byte)((Id & 0xFF000000) >> 24);

            // BYTES 0x5 to HEADER_SIZE -- Name
            foreach (byte chr in Encoding.Unicode.GetBytes(Name ?? "(null)"))
            {
                data[dataPos++] = chr;
            }

            // BYTES HEADER_SIZE to End -- Content
            dataPos = CopyDataMessage.HeaderSize;
            // Content always starts at HeaderSize whatever the name length, since the zero-filled
            // gap pads out the name field.
            foreach (byte chr in Encoding.Unicode.GetBytes(content ?? "(none)"))
            {
                data[dataPos++] = chr;
            }

            // Both blocks are unmanaged, so their addresses stay fixed while the target window
            // reads them.
            IntPtr ipData = Marshal.AllocHGlobal(size);
            IntPtr ipCds = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(User32.COPYDATASTRUCT)));

            Marshal.Copy(data, 0, ipData, size);

            User32.COPYDATASTRUCT cds = new User32.COPYDATASTRUCT
            {
                dwData = IntPtr.Zero,
                cbData = size,
                lpData = ipData,
            };

            try
            {
                Marshal.StructureToPtr(cds, ipCds, false);
                // SendMessage blocks until the receiving window procedure returns, which is why
                // the buffers can be freed right after; the result is whatever that procedure
                // returned.
                return User32.SendMessage(hWnd, User32.WMSG.WM_COPYDATA, IntPtr.Zero, ipCds);
            }
            finally
            {
                // Runs even if StructureToPtr or SendMessage throws, so neither block leaks.
                Marshal.FreeHGlobal(ipData);
                Marshal.FreeHGlobal(ipCds);
            }
        }
    }
}
