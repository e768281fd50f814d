/// <summary>
/// Cancellation contract: Cancel, and isCanceled to check it; the generic form also carries a
/// value.
/// </summary>
public interface ICancelable {
    bool isCanceled { get; }
    void Cancel();
}

public interface ICancelable<T> : ICancelable {
    T Value { get; }
}

public delegate void CancelAction();
