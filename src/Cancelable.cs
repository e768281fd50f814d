/// <summary>
/// Holds a value fixed at construction plus a one-way cancel flag that Cancel sets and nothing
/// clears.
/// </summary>
public sealed class Cancelable<T> : ICancelable<T>, ICancelable {
    private T mValue;
    private bool mCancelled;

    public Cancelable(T value = default(T)) {
        mValue = value;
    }

    public void Cancel() {
        mCancelled = true;
    }

    public bool isCanceled { get { return mCancelled; } }

    public T Value { get { return mValue; } }
}
