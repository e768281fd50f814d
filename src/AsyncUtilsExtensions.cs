/*
 * Maps a success flag onto Succeed or Fail of a callback.
 */
using ALNOMEX;

public static class AsyncUtilsExtensions
{
	public static void Complete(this IAsyncCallback ac, bool success)
	{
		if (success) ac.Succeed();
		else ac.Fail();
	}
}
