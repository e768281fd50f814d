/*
 * Defines a typed key-value prefs interface and two wrappers over it: MasterSlave layers a master
 * store over a fallback slave store, and BufferedPrefs caches another store in memory. Since all
 * share IPrefs, either can wrap the other or a concrete store such as DataVaultPrefs or
 * DevicePrefs.
 */
using System.Collections.Generic;

namespace ALNOMEX.Prefs
{
    public interface IPrefs<T>
    {
        bool TryGetValue(string key, out T value);
        void SetValue(string key, T value);
        void Remove(string key);
        bool HasKey(string key);
    }

    // reads the master first, then the slave unless the key is master-only; writes go to the master only
    public class MasterSlave<T> : IPrefs<T>
    {
        readonly IPrefs<T> master;
        readonly IPrefs<T> slave;
        /// <summary>
        /// Keys present here are never read from the slave; only the presence of a key counts, not
        /// its bool value, and null makes no key master-only.
        /// </summary>
        readonly IDictionary<string, bool> masterOnlyKeys;

        public MasterSlave(IPrefs<T> master, IPrefs<T> slave, IDictionary<string, bool> masterOnlyKeys)
        {
            this.master = master;
            this.slave = slave;
            this.masterOnlyKeys = masterOnlyKeys;
        }

        bool IsMasterOnly(string key)
        {
            return masterOnlyKeys != null && masterOnlyKeys.ContainsKey(key);
        }

        public bool TryGetValue(string key, out T value)
        {
            // On a master miss the slave is asked unless the key is master-only, in which case
            // value stays as the master's TryGetValue left it.
            if (master.TryGetValue(key, out value))
                return true;
            if (IsMasterOnly(key))
                return false;
            return slave.TryGetValue(key, out value);
        }

        public void SetValue(string key, T value)
        {
            master.SetValue(key, value);
        }

        public void Remove(string key)
        {
            // Both stores are cleared, or a removed key would come back through the slave
            // fallback.
            master.Remove(key);
            slave.Remove(key);
        }

        public bool HasKey(string key)
        {
            return master.HasKey(key) || (!IsMasterOnly(key) && slave.HasKey(key));
        }
    }

    // keeps in memory what it read or wrote and writes through
    public class BufferedPrefs<T> : IPrefs<T>
    {
        readonly IPrefs<T> inner;
        readonly Dictionary<string, T> buffer = new Dictionary<string, T>();

        public BufferedPrefs(IPrefs<T> inner)
        {
            this.inner = inner;
        }

        public bool TryGetValue(string key, out T value)
        {
            if (buffer.TryGetValue(key, out value))
                return true;
            // Misses are not cached, so a later lookup of the same key asks the inner store again.
            if (!inner.TryGetValue(key, out value))
                return false;
            buffer[key] = value;
            return true;
        }

        public void SetValue(string key, T value)
        {
            buffer[key] = value;
            inner.SetValue(key, value);
        }

        public void Remove(string key)
        {
            buffer.Remove(key);
            inner.Remove(key);
        }

        public bool HasKey(string key)
        {
            return buffer.ContainsKey(key) || inner.HasKey(key);
        }
    }
}
