/*
 * Tests the two CopyDataMessage decoders, in NORSANEX.Interop and in its WndProc namespace. Layout
 * builds the message bytes by hand, and Decode places them in unmanaged memory behind a
 * COPYDATASTRUCT and decodes them. It also checks each namespace's DataMessageID lookups by name
 * and id.
 */
using System.Runtime.InteropServices;
using System.Text;
using Xunit;
using NORSANEX.Interop;
using Wnd = NORSANEX.Interop.WndProc;

namespace Tests;

public class InteropTests
{
    // The layout SendMessage writes (the same in both versions): byte version, uint id,
    // name as NameMaxLength+1 zero-padded wchars, then content followed by a null wchar.
    static byte[] Layout(byte version, uint id, string name, string content)
    {
        // Header plus content plus one null wchar; for content "x" that adds 4 bytes. Name bytes
        // past the string stay zero from the new array, which gives the padding.
        var data = new byte[CopyDataMessage.HeaderSize + (content.Length + 1) * sizeof(char)];
        data[0] = version;
        // BitConverter writes the id in machine byte order just after the version byte.
        BitConverter.GetBytes(id).CopyTo(data, CopyDataMessage.VersionSize);
        Encoding.Unicode.GetBytes(name).CopyTo(data, CopyDataMessage.VersionSize + CopyDataMessage.IdSize);
        Encoding.Unicode.GetBytes(content).CopyTo(data, CopyDataMessage.HeaderSize);
        return data;
    }

    // Puts data in unmanaged memory behind a COPYDATASTRUCT (the WM_COPYDATA lParam) that
    // claims cbData bytes, then decodes it with the chosen version.
    static (byte Version, uint Id, string Name, string Content) Decode(bool wndProc, byte[] data, int cbData)
    {
        IntPtr pData = Marshal.AllocHGlobal(data.Length);
        IntPtr pCds = Marshal.AllocHGlobal(Marshal.SizeOf<User32.COPYDATASTRUCT>());
        try
        {
            Marshal.Copy(data, 0, pData, data.Length);
            // cbData may differ from data.Length, which lets a test claim a shorter buffer than it
            // allocated.
            Marshal.StructureToPtr(new User32.COPYDATASTRUCT { cbData = cbData, lpData = pData }, pCds, false);
            if (wndProc)
            {
                var w = Wnd.CopyDataMessage.DataMessageFromCopyDataStruct(pCds);
                return (w.Version, w.Id, w.Name, w.Content);
            }
            var r = CopyDataMessage.DataMessageFromCopyDataStruct(pCds);
            return (r.Version, r.Id, r.Name, r.Content);
        }
        finally
        {
            Marshal.FreeHGlobal(pData);
            Marshal.FreeHGlobal(pCds);
        }
    }

    [Theory]
    [InlineData(false, 3u)]
    [InlineData(true, 3u)]
    [InlineData(false, 0x01020304u)]
    [InlineData(true, 0x01020304u)]
    public void DecodesVersionIdNameAndContent(bool wndProc, uint id)
    {
        // The non-ASCII content checks the UTF-16 round trip. The id 0x01020304 has four distinct
        // bytes, so a byte-order mix-up would show.
        var data = Layout(CopyDataMessage.ClassVersion, id, "Activation", @"C:\Temp\Größe ü.txt");

        var m = Decode(wndProc, data, data.Length);

        Assert.Equal((CopyDataMessage.ClassVersion, id, "Activation", @"C:\Temp\Größe ü.txt"), m);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BufferShorterThanMinSizeGivesDefaults(bool wndProc)
    {
        // A complete, valid message whose cbData claims one byte less than MessageMinSize.
        var data = Layout(CopyDataMessage.ClassVersion, 3, "Activation", "x");

        // One byte below MessageMinSize is rejected even though the bytes themselves are valid.
        var m = Decode(wndProc, data, CopyDataMessage.MessageMinSize - 1);

        // A rejected buffer decodes to version 0, id 0, "(null)" and "(none)".
        Assert.Equal(((byte)0, 0u, "(null)", "(none)"), m);
    }

    [Fact]
    public void RootDataMessageIdLookupAndValidity()
    {
        Assert.Equal(4u, DataMessageID.GetDataMessageID("OpenFile").Id);
        Assert.Null(DataMessageID.GetDataMessageID("Unknown"));

        // Validity needs the id and the name to belong to the same entry, so ids on either side of
        // 4 fail.
        Assert.True(DataMessageID.IsValidDataMessageID(4, "OpenFile"));
        Assert.False(DataMessageID.IsValidDataMessageID(3, "OpenFile"));
        Assert.False(DataMessageID.IsValidDataMessageID(5, "OpenFile"));
        Assert.False(DataMessageID.IsValidDataMessageID(0, null));
    }

    [Fact]
    public void WndProcDataMessageIdLookupAndValidity()
    {
        var byName = Wnd.DataMessageID.GetDataMessageID("Activation");
        Assert.Equal(3u, byName.Id);
        // Lookups by name and by id return the same instance.
        Assert.Same(byName, Wnd.DataMessageID.GetDataMessageID(3u));
        Assert.Null(Wnd.DataMessageID.GetDataMessageID(4u));
        // OpenFile exists only in the root table, not in the WndProc one.
        Assert.Null(Wnd.DataMessageID.GetDataMessageID("OpenFile"));

        Assert.True(Wnd.DataMessageID.IsValidDataMessageID(3, "Activation"));
        Assert.False(Wnd.DataMessageID.IsValidDataMessageID(2, "Activation"));
        Assert.False(Wnd.DataMessageID.IsValidDataMessageID(4, "Activation"));
        Assert.False(Wnd.DataMessageID.IsValidDataMessageID(0, null));
        // The instance overload accepts a known entry and rejects null.
        Assert.True(Wnd.DataMessageID.IsValidDataMessageID(byName));
        Assert.False(Wnd.DataMessageID.IsValidDataMessageID(null));
    }
}
