/*
 * Implements IPrefs over the engine's PlayerPrefs: the base class checks presence and removes keys
 * for every type, and each subclass maps set and get to the int, string or float calls of
 * PlayerPrefs.
 */
namespace ALNOMEX.Prefs
{
    // the device's prefs, kept by the engine
    public abstract class DevicePrefs<T> : IPrefs<T>
    {
        public bool TryGetValue(string key, out T value)
        {
            // PlayerPrefs getters answer a default for a missing key, so presence is checked first
            // to tell a stored 0 or empty string from no value at all.
            if (!UnityEngine.PlayerPrefs.HasKey(key))
            {
                value = default(T);
                return false;
            }
            value = Get(key);
            return true;
        }

        public abstract void SetValue(string key, T value);
        /// <summary>
        /// Called only after HasKey has confirmed the key, so implementations need not handle a
        /// missing one.
        /// </summary>
        protected abstract T Get(string key);

        public void Remove(string key)
        {
            UnityEngine.PlayerPrefs.DeleteKey(key);
        }

        public bool HasKey(string key)
        {
            return UnityEngine.PlayerPrefs.HasKey(key);
        }
    }

    public class PlayerPrefsInt : DevicePrefs<int>
    {
        public override void SetValue(string key, int value) { UnityEngine.PlayerPrefs.SetInt(key, value); }
        protected override int Get(string key) { return UnityEngine.PlayerPrefs.GetInt(key); }
    }

    public class PlayerPrefsString : DevicePrefs<string>
    {
        public override void SetValue(string key, string value) { UnityEngine.PlayerPrefs.SetString(key, value); }
        protected override string Get(string key) { return UnityEngine.PlayerPrefs.GetString(key); }
    }

    public class PlayerPrefsFloat : DevicePrefs<float>
    {
        public override void SetValue(string key, float value) { UnityEngine.PlayerPrefs.SetFloat(key, value); }
        protected override float Get(string key) { return UnityEngine.PlayerPrefs.GetFloat(key); }
    }
}
