/*
 * Callback interfaces for asynchronous work, each cancelable through ICancelable, that differ only
 * in what Succeed and Fail carry: nothing, one or two results, or an error value; ICancelableBunch
 * is a cancelable that takes in further items.
 */
namespace ALNOMEX
{
	public interface IAsyncCallback : ICancelable
	{
		void Succeed();
		void Fail();
	}

	public interface IAsyncCallback<TResult> : ICancelable
	{
		void Succeed(TResult result);
		void Fail();
	}

	public interface IAsyncCallbackS2<TResult, TResult2> : ICancelable
	{
		void Succeed(TResult result, TResult2 result2);
		void Fail();
	}

	public interface IAsyncCallback<TResult, TError> : ICancelable
	{
		void Succeed(TResult result);
		void Fail(TError error);
	}

	public interface IAsyncCallbackNoResult<TError> : ICancelable
	{
		void Succeed();
		void Fail(TError error);
	}

	public interface ICancelableBunch : ICancelable
	{
		void Add(ICancelable item);
	}
}
