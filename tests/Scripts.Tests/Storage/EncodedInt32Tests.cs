/*
 * Checks EncodedInt32, an int that the vault keeps together with a companion key, and its static
 * IsCheater flag. The constructor clears the vault and resets IsCheater through reflection, so a
 * flag set by one test does not leak into the next.
 */
using System.IO;
using Xunit;

public class EncodedInt32Tests : System.IDisposable
{
    public EncodedInt32Tests()
    {
        DataVault.Clear();
        typeof(EncodedInt32).GetProperty("IsCheater").SetValue(null, false);
    }

    public void Dispose() { DataVault.Clear(); }

    [Fact]
    public void ValueOutlivesIntAndVaultStoreRestore()
    {
        EncodedInt32 coins = 1234;
        Assert.Equal(1234, (int)coins);
        DataVault.SetValue("coins", coins);
        var stream = new MemoryStream();
        DataVault.Store(new BinaryWriter(stream));
        DataVault.Clear();
        stream.Position = 0;
        DataVault.Restore(new BinaryReader(stream));

        Assert.Equal(1234, (int)DataVault.GetEncodedInt32("coins"));
        // A missing key reads as 0, and a default EncodedInt32 is 0 and prints "0".
        Assert.Equal(0, (int)DataVault.GetEncodedInt32("missing"));
        Assert.Equal(0, (int)default(EncodedInt32));
        Assert.Equal("0", default(EncodedInt32).ToString());
        Assert.False(EncodedInt32.IsCheater);
    }

    [Fact]
    public void TamperedPairSetsIsCheater()
    {
        DataVault.SetValue("coins", new EncodedInt32(50));
        // Storing under coins also writes an int under coins_enc. Flipping one bit of it (64)
        // breaks the pair.
        DataVault.SetValue("coins_enc", DataVault.GetInt32("coins_enc") ^ 64);
        // Reading the tampered value is what sets IsCheater; coins itself is not used.
        int coins = DataVault.GetEncodedInt32("coins");
        Assert.True(EncodedInt32.IsCheater);
    }
}
