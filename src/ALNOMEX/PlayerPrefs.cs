/*
 * Static facade over three typed preference stores for int, string and float values; each store is
 * a BufferedPrefs wrapping a MasterSlave built from a DataVault-backed store and a
 * PlayerPrefs-backed store. The static constructor builds all three, and Clear wipes DataVault and
 * then rebuilds them. Keys are looked up across types: HasKey is true if any of the three stores
 * has the key, and DeleteKey removes it from all three.
 */
using System.Collections.Generic;
using ALNOMEX.Prefs;

namespace ALNOMEX
{
    public class PlayerPrefs
    {
        /// <summary>
        /// The same dictionary instance is passed to all three MasterSlave stores; only true is
        /// ever written into it, so it acts as a set of keys.
        /// </summary>
        static readonly Dictionary<string, bool> masterOnlyKeys = new Dictionary<string, bool>();
        
        static IPrefs<int> _prefsInt;
        static IPrefs<string> _prefsString;
        static IPrefs<float> _prefsFloat;
        /// <summary>
        /// Assigned as a side effect inside RecreateAllPrefs, so after each rebuild it refers to
        /// the int slave of the current _prefsInt.
        /// </summary>
        static PlayerPrefsInt _playerPrefs = null;
        
        static PlayerPrefs()
        {
            RecreateAllPrefs();
        }
        
        public static void AddMasterOnlyKeys(IEnumerable<string> keys)
        {
            foreach (var key in keys)
            {
                masterOnlyKeys[key] = true;
            }
        }
        
        public static void DeleteKey(string str)
        {
            _prefsInt.Remove(str);
            _prefsString.Remove(str);
            _prefsFloat.Remove(str);
        }

        static void RecreateAllPrefs()
        {
            _prefsInt = new BufferedPrefs<int>(new MasterSlave<int>(new DataVaultPrefsInt(), _playerPrefs = new PlayerPrefsInt(), masterOnlyKeys));
            _prefsString = new BufferedPrefs<string>(new MasterSlave<string>(new DataVaultPrefsString(), new PlayerPrefsString(), masterOnlyKeys));
            _prefsFloat = new BufferedPrefs<float>(new MasterSlave<float>(new DataVaultPrefsFloat(), new PlayerPrefsFloat(), masterOnlyKeys));
        }

        public static bool TryGetInt(string key, out int value)
        {
            return _prefsInt.TryGetValue(key, out value);
        }

        public static bool TryGetString(string key, out string value)
        {
            return _prefsString.TryGetValue(key, out value);
        }

        public static bool TryGetFloat(string key, out float value)
        {
            return _prefsFloat.TryGetValue(key, out value);
        }

        public static void SetInt(string key, int value)
        {
            _prefsInt.SetValue(key, value);
        }

        public static void SetString(string key, string value)
        {
            _prefsString.SetValue(key, value);
        }

        public static int GetInt(string key, int def = 0)
        {
            int value;
            if (TryGetInt(key, out value))
                return value;
            return def;
        }

        public static string GetString(string key, string def = null)
        {
            string value;
            if (TryGetString(key, out value))
                return value;
            return def;
        }

        public static bool UseOnce(string key)
        {
            // A stored 0 and a missing key both read as 0, so either counts as unused; the first
            // call stores 1 and returns true, and later calls return false.
            if (GetInt(key) == 0)
            {
                SetInt(key, 1);
                // The flag goes through the buffered stack and also straight to the int slave
                // store.
                if (_playerPrefs != null)
                  _playerPrefs.SetValue(key, 1);
                return true;
            }

            return false;
        }

        public static bool HasKey(string key)
        {
            return _prefsInt.HasKey(key) || _prefsString.HasKey(key) || _prefsFloat.HasKey(key);
        }

        public static void Clear()
        {
            DataVault.Clear();
            RecreateAllPrefs();
        }
    }
}
