namespace ALNOMEX
{
    // marker of the classes that log through LogHelperExtenstion
    public interface ILogHelper
    {
    }
}
