/*
 * Keeps one combined delegate per name, so listeners can be added and removed by name and the
 * whole chain fetched for invoking.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

public class NamedDelegateHolder<T> : IClear
    where T : class
{
    private Dictionary<string, T> _holder = new Dictionary<string, T>();

    [SuppressMessage("Microsoft.Performance" , "CA1810:InitializeReferenceTypeStaticFieldsInline" , Justification = "If static constructor is inlined, but type is illegal - it has no chance to do correct job.")]
    static NamedDelegateHolder()
    {
        // Runs once per closed type; for a non-delegate T, first use fails, with the runtime
        // wrapping this exception in a TypeInitializationException.
        if (!typeof(T).IsSubclassOf(typeof(Delegate)))
        {
            throw new InvalidOperationException(typeof(T).Name + " is not a delegate type");
        }
    }

    public void AddListener(string name, T function)
    {
        T summator;
        if (_holder.TryGetValue(name, out summator))
        {
            if (null != summator)
                function = (T)(object)Delegate.Combine((Delegate)(object)function, (Delegate)(object)summator);

            _holder[name] = function;
            return;
        }

        _holder.Add(name, function);
    }

    public bool RemoveListener(string name, T function)
    {
        T summator;
        if (!_holder.TryGetValue(name, out summator))
            return false;

        // Delegate.Remove drops the last occurrence of function and, when nothing is left, the
        // name is removed; true is returned whenever the name existed, even if function was not in
        // it.
        summator = (T)(object)Delegate.Remove((Delegate)(object)summator, (Delegate)(object)function);
        if (null == summator)
            _holder.Remove(name);
        else
            _holder[name] = summator;

        return true;
    }

    public T GetListener(string name)
    {
        T listener;
        return _holder.TryGetValue(name, out listener) ? listener : null;
    }

    public void Clear()
    {
        _holder.Clear();
    }

    public void Clear(string name)
    {
        _holder.Remove(name);
    }
}
