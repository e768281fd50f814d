/*
 * Tests that SaveableHeader writes a fixed-size header carrying the save version, and that data
 * written after the header is read back in place.
 */
using System.IO;
using ALNOMEX.Saveable;
using Xunit;

public class SaveableTests
{
    [Fact]
    public void HeaderSavedWithPaddingAndReadBack()
    {
        var stream = new MemoryStream();
        ISaveableParamSave save = new SaveableParamSaveDefault(new BinaryWriter(stream), 3);
        new SaveableHeader { version = save.Version }.Save(save.Writer);
        save.Writer.Write(-5);
        // 20 bytes is the 16-byte header (as headerSize reports below) plus the 4-byte int -5.
        Assert.Equal(20, stream.Length);

        stream.Position = 0;
        // The loader is given 0, yet the header read from the stream still carries version 3.
        ISaveableParamLoad load = new SaveableParamLoadDefault(new BinaryReader(stream), 0);
        var header = SaveableHeader.FromReader(load.Reader);
        Assert.Equal(3, header.version);
        Assert.Equal(16, header.headerSize);
        Assert.Equal(-5, load.Reader.ReadInt32());
    }
}
