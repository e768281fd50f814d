/*
 * Wraps a success handler and a failure handler into one callback object that can be cancelled.
 * The base class holds the two delegates and the cancel flag. Each derived class only fixes the
 * delegate signatures and supplies Succeed and Fail, which invoke the matching handler through
 * Fire and then drop both delegates. Cancel sets isCanceled and also drops the delegates, so a
 * callback handed to a long-running operation no longer holds its handlers once it is cancelled.
 */
using System;

using Extensions;

namespace ALNOMEX
{
	public abstract class BaseAsyncCallback<TSuccess, TFail> : ICancelable
		where TSuccess : class
		where TFail : class
	{
		public BaseAsyncCallback(TSuccess onSuccess, TFail onFail)
		{
			this.onSuccess = onSuccess;
			this.onFail = onFail;
		}

		public bool isCanceled { get; private set; }
		/// <summary>
		/// Succeed and Fail never check isCanceled. Cancellation works only by nulling the
		/// delegates, which Clear also does after the first outcome.
		/// </summary>
		public void Cancel()
		{
			isCanceled = true;
			this.Clear();
		}

		/// <summary>
		/// The setters are private, so after construction only Clear can drop the delegates.
		/// </summary>
		protected TSuccess onSuccess { get; private set; }
		protected TFail onFail { get; private set; }
		protected void Clear()
		{
			onSuccess = null;
			onFail = null;
		}
	}

	public class AsyncCallback : BaseAsyncCallback<Action, Action>, IAsyncCallback
	{
		public AsyncCallback(Action onSuccess, Action onFail) : base(onSuccess, onFail) { }
		public void Succeed() { onSuccess.Fire(); this.Clear(); }
		public void Fail() { onFail.Fire(); this.Clear(); }
	}

	public class AsyncCallback<TResult> : BaseAsyncCallback<Action<TResult>, Action>, IAsyncCallback<TResult>
	{
		public AsyncCallback(Action<TResult> onSuccess, Action onFail) : base(onSuccess, onFail) { }
		public void Succeed(TResult result) { onSuccess.Fire(result); this.Clear(); }
		public void Fail() { onFail.Fire(); this.Clear(); }
	}

	public class AsyncCallbackS2<TResult, TResult2> : BaseAsyncCallback<Action<TResult, TResult2>, Action>, IAsyncCallbackS2<TResult, TResult2>
	{
		public AsyncCallbackS2(Action<TResult, TResult2> onSuccess, Action onFail) : base(onSuccess, onFail) { }
		public void Succeed(TResult result, TResult2 result2) { onSuccess.Fire(result, result2); this.Clear(); }
		public void Fail() { onFail.Fire(); this.Clear(); }
	}

	public class AsyncCallback<TResult, TError> : BaseAsyncCallback<Action<TResult>, Action<TError>>, IAsyncCallback<TResult, TError>
	{
		public AsyncCallback(Action<TResult> onSuccess, Action<TError> onFail) : base(onSuccess, onFail) { }
		public void Succeed(TResult result) { onSuccess.Fire(result); this.Clear(); }
		public void Fail(TError error) { onFail.Fire(error); this.Clear(); }
	}
	public class AsyncCallbackNoResult<TError> : BaseAsyncCallback<Action, Action<TError>>, IAsyncCallbackNoResult<TError>
	{
		public AsyncCallbackNoResult(Action onSuccess, Action<TError> onFail) : base(onSuccess, onFail) { }
		public void Succeed() { onSuccess.Fire(); this.Clear(); }
		public void Fail(TError error) { onFail.Fire(error); this.Clear(); }
	}
}
