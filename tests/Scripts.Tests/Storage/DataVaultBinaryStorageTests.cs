/*
 * Checks writing the vault at a position reserved earlier in a binary stream. PrepareSave reserves
 * the spot before other data, and Save fills it in after that data has been written. On reading,
 * LoadPrepared reads the vault from the reserved spot first. Load must then be called where Save
 * wrote, so the trailing 7 lines up.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class DataVaultBinaryStorageTests : IDisposable
{
    public DataVaultBinaryStorageTests()
    {
        EngineRunner.Reset();
        DataVault.Clear();
    }

    public void Dispose() { DataVault.Clear(); }

    [Fact]
    public void VaultSavedAfterOtherDataLoadsBeforeIt()
    {
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        DataVault.SetValue("gold", 120);
        var pos = DataVaultBinaryStorage.PrepareSave(writer);
        writer.Write("level data");
        DataVaultBinaryStorage.Save(writer, pos);
        writer.Write(7);
        // Clearing here means 120 can only come back from the stream.
        DataVault.Clear();

        stream.Position = 0;
        var reader = new BinaryReader(stream);
        DataVaultBinaryStorage.LoadPrepared(reader);
        Assert.Equal(120, DataVault.GetInt32("gold"));
        Assert.Equal("level data", reader.ReadString());
        DataVaultBinaryStorage.Load(reader);
        Assert.Equal(7, reader.ReadInt32());
        Assert.Empty(Debug.logs);
    }
}
