using System.Collections.Generic;

/// A dictionary whose indexer adds missing keys instead of throwing.
public class PropertyBag<TKey, TValue> : Dictionary<TKey, TValue>
{ 
    // hide the indexing to ensure we don't throw a key not found exception
    new public TValue this[TKey key]
    {
        get
        {
            // Hackery: force a default value in TValue in the event TryGetValue fails
            var tmp = default(TValue);

            if( !TryGetValue( key, out tmp ) )
                this[key] = tmp;

            return tmp;
        }
        set
        {
            // Don't go out of your way to avoid exceptions here, add it if it doesn't
            // exist. The error message of the underlying exception would be misleading
            // as to why you might not be able to set a value.
            if( !ContainsKey( key ) )
                Add( key, value );
            else
                base[key] = value;
        }
    }
}
