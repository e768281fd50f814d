/*
 * Lets any ILogHelper write trace or error lines tagged with its runtime class name, routed
 * through Log.
 */
namespace ALNOMEX
{
    public static class LogHelperExtenstion
    {
        public static void trace (this ILogHelper lh, string format, params string[] args)
        {
            Log.Write (lh.GetType ().Name, format, args);
        }
        public static void error (this ILogHelper lh, string format, params string[] args)
        {
            Log.Error (lh.GetType ().Name + ": " + string.Format (format, args));
        }
    }
}
