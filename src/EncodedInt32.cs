/// <summary>
/// Keeps an int in memory only as two transformed copies, one complemented and XORed with
/// ENCODE_KEY and one XORed with CONTROL_KEY, and checks on every read that both still decode to
/// the same number. A mismatch sets the shared IsCheater flag and logs once, but the decoded value
/// is still returned. Store and Restore persist the raw pair through DataVault.
/// </summary>
public struct EncodedInt32 {
    private const int ENCODE_KEY = 0x6A6;

    private const int CONTROL_KEY = 0x817;

    private int encodedValue;

    private int controlValue;

    public EncodedInt32(int i = 0) {
        this.encodedValue = ~i ^ ENCODE_KEY;
        this.controlValue = i ^ CONTROL_KEY;
    }

    private EncodedInt32(int encodedValue, int controlValue) {
        this.encodedValue = encodedValue;
        this.controlValue = controlValue;
    }

    public static bool IsCheater { get; private set; }

    public static implicit operator EncodedInt32(int i) {
        return new EncodedInt32(i);
    }

    public static implicit operator int(EncodedInt32 ei) {
        // An all-zero pair comes only from default(EncodedInt32) and is read as 0 without the
        // check; a real 0 encodes to a non-zero pair.
        if(ei.encodedValue == 0 && ei.controlValue == 0) {
            return 0;
        }
        // Undoes the constructor: ~((~i ^ KEY) ^ KEY) gives back i.
        var val = ~(ei.encodedValue ^ ENCODE_KEY);
        if(val != (ei.controlValue ^ CONTROL_KEY)) {
            Cheater();
        }
        return val;
    }

    public override string ToString() {
        // Decodes without comparing against the control value, so printing never raises the flag.
        return (this.encodedValue == 0 && this.controlValue == 0 ? 0 : ~(this.encodedValue ^ ENCODE_KEY)).ToString();
    }

    private static void Cheater() {
        if(!IsCheater) {
            IsCheater = true;
            ALNOMEX.Log.Error("Cheater!");
        }
    }

    public void Store(string key) {
        DataVault.SetValue(key + "_enc", encodedValue);
        DataVault.SetValue(key + "_con", controlValue);
    }

    public static EncodedInt32 Restore(string key) {
        var encVal = DataVault.GetInt32(key + "_enc");
        var conVal = DataVault.GetInt32(key + "_con");
        if(encVal == 0 && conVal == 0) {
            return new EncodedInt32(0);
        }
        return new EncodedInt32(encVal, conVal);
    }
}
