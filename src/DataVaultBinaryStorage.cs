/// <summary>
/// Lays out the vault in a seekable stream so it can be written after other data yet found from an
/// earlier point. PrepareSave reserves an 8-byte slot between two fences and returns its position.
/// Save later writes the vault, then back-patches that slot with the vault's start and its own
/// length slot with the vault's end. LoadPrepared follows the slot to restore the vault and returns
/// to where it was, and Load, read at Save's position, skips over the vault data. Each Flush
/// precedes a Position read so the position covers everything written.
/// </summary>
public static class DataVaultBinaryStorage {
    private static byte[] VaultFencePrepared = System.Text.Encoding.ASCII.GetBytes("<vault_prepared>");
    private static byte[] VaultFenceStorage = System.Text.Encoding.ASCII.GetBytes("<v.storage>");

    public static long PrepareSave(System.IO.BinaryWriter writer) {
        writer.WriteFence(VaultFencePrepared);
        writer.Flush();
        var dataPos = writer.BaseStream.Position;
        writer.Write(0L);
        writer.WriteFence(VaultFencePrepared);
        writer.Flush();
        return dataPos;
    }

    public static void LoadPrepared(System.IO.BinaryReader reader) {
        reader.ReadFence(VaultFencePrepared);
        long dataBegin = reader.ReadInt64();
        reader.ReadFence(VaultFencePrepared);

        var lastPos = reader.BaseStream.Position;
        reader.BaseStream.Position = dataBegin;
        DataVault.Restore(reader);
        reader.BaseStream.Position = lastPos;
    }

    public static void Save(System.IO.BinaryWriter writer, long preparedDataPos) {
        writer.WriteFence(VaultFenceStorage);
        writer.Flush();
        var dataLengthPos = writer.BaseStream.Position;
        writer.Write(0L);

        writer.Flush();
        var dataBegin = writer.BaseStream.Position;
        DataVault.Store(writer);

        writer.Flush();
        var dataEnd = writer.BaseStream.Position;

        writer.BaseStream.Position = dataLengthPos;
        writer.Write(dataEnd);

        writer.Flush();
        writer.BaseStream.Position = preparedDataPos;
        writer.Write(dataBegin);

        writer.Flush();
        writer.BaseStream.Position = dataEnd;
        writer.WriteFence(VaultFenceStorage);
        writer.Flush();
    }

    public static void Load(System.IO.BinaryReader reader) {
        reader.ReadFence(VaultFenceStorage);
        long dataEnd = reader.ReadInt64();
        reader.BaseStream.Position = dataEnd;
        reader.ReadFence(VaultFenceStorage);
    }
}
