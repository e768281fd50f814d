/*
 * Wraps a Dictionary so callers can read it through IDictionary while every write throws
 * InvalidOperationException. Reads pass straight to the wrapped instance, so later changes made
 * through the original dictionary are visible here.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace NorleTia.Collections
{
    public class ReadOnlyDictionary<Tk, Tv> : IDictionary<Tk, Tv>, ICollection<KeyValuePair<Tk, Tv>>
    {

        private Dictionary<Tk, Tv> _wrapped;
        private string _writeErrorText;

        public ReadOnlyDictionary(Dictionary<Tk, Tv> wrapped, string writeErrorText)
        {
            if (ReferenceEquals(wrapped, null))
                throw new ArgumentNullException("wrapped");

            _wrapped = wrapped;
            _writeErrorText = writeErrorText;
        }

        private void write()
        {
            // A null message falls back to the default text.
            throw new InvalidOperationException(_writeErrorText ?? "This dictionary is read only. Write is illegal.");
        }

        #region IDictionary<Tk, Tv> Members

        public void Add(Tk key, Tv value)
        {
            write();
        }

        public bool ContainsKey(Tk key)
        {
            return _wrapped.ContainsKey(key);
        }

        public ICollection<Tk> Keys
        {
            get { return _wrapped.Keys; }
        }

        public bool Remove(Tk key)
        {
            // write always throws, so the return after it is never reached; it exists only to
            // satisfy the signature.
            write();
            return false;
        }

        public bool TryGetValue(Tk key, out Tv value)
        {
            return _wrapped.TryGetValue(key, out value);
        }

        public ICollection<Tv> Values
        {
            get { return _wrapped.Values; }
        }

        public Tv this[Tk key]
        {
            get { return _wrapped[key]; }
            set { write(); GC.KeepAlive(value); }
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// A foreach over a variable typed as this class binds to this public method, so items come
        /// out as object; through IEnumerable&lt;KeyValuePair&gt; the explicit method below yields
        /// typed pairs.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _wrapped.GetEnumerator();
        }

        #endregion

        #region ICollection<KeyValuePair<Tk,Tv>> Members

        public void Add(KeyValuePair<Tk, Tv> item)
        {
            write();
        }

        public void Clear()
        {
            write();
        }

        public bool Contains(KeyValuePair<Tk, Tv> item)
        {
            // Goes through the pair interface, so it is true only when the key is present with an
            // equal value.
            return _wrapped.Contains(item);
        }

        public void CopyTo(KeyValuePair<Tk, Tv>[] array, int arrayIndex)
        {
            // No room check is made beyond the array's own bounds checks; e.g. copying 3 entries
            // at index 2 into a 4-slot array fails on the third entry.
            foreach (KeyValuePair<Tk, Tv> pair in _wrapped)
            {
                array[arrayIndex++] = pair;
            }
        }

        public int Count
        {
            get { return _wrapped.Count; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool Remove(KeyValuePair<Tk, Tv> item)
        {
            write();
            return false;
        }

        #endregion

        #region IEnumerable<KeyValuePair<Tk,Tv>> Members

        IEnumerator<KeyValuePair<Tk, Tv>> IEnumerable<KeyValuePair<Tk, Tv>>.GetEnumerator()
        {
            return _wrapped.GetEnumerator();
        }

        #endregion
    }
}
