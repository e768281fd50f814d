/*
 * Implements IPrefs over the static DataVault store: the base class shares key removal and
 * presence checks for every value type, and each subclass routes get and set to DataVault's call
 * for int, string or float.
 */
namespace ALNOMEX.Prefs
{
    // the game's prefs, kept in the DataVault
    public abstract class DataVaultPrefs<T> : IPrefs<T>
    {
        /// <summary>
        /// Left abstract because DataVault is reached through a separate typed call for each value
        /// type.
        /// </summary>
        public abstract bool TryGetValue(string key, out T value);
        public abstract void SetValue(string key, T value);

        /// <summary>
        /// Removal works on the key alone, so one body serves every value type.
        /// </summary>
        public void Remove(string key)
        {
            DataVault.Remove(key);
        }

        public bool HasKey(string key)
        {
            return DataVault.Contains(key);
        }
    }

    public class DataVaultPrefsInt : DataVaultPrefs<int>
    {
        public override bool TryGetValue(string key, out int value) { return DataVault.TryGetValue(key, out value); }
        public override void SetValue(string key, int value) { DataVault.SetValue(key, value); }
    }

    public class DataVaultPrefsString : DataVaultPrefs<string>
    {
        public override bool TryGetValue(string key, out string value) { return DataVault.TryGetValue(key, out value); }
        public override void SetValue(string key, string value) { DataVault.SetValue(key, value); }
    }

    public class DataVaultPrefsFloat : DataVaultPrefs<float>
    {
        public override bool TryGetValue(string key, out float value) { return DataVault.TryGetValue(key, out value); }
        public override void SetValue(string key, float value) { DataVault.SetValue(key, value); }
    }
}
