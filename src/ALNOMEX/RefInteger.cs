/*
 * Wraps an int in a class so several holders share one mutable value.
 */
namespace ALNOMEX
{

public class RefInteger
{
    public int Value;

    public RefInteger()
    {
    }

    public RefInteger(int val)
    {
        Value = val;
    }
}

}
