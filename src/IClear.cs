/// <summary>
/// An interface for types that can be emptied through Clear.
/// </summary>
public interface IClear
{
    void Clear();
}
