/*
 * Groups cancelable operations so that one Cancel call stops them all, and ties that call to the
 * destruction of a Unity object. The Add overloads build callback objects from handler pairs and
 * register them. CancelableBehaviour cancels its bunch in OnDestroy, so pending callbacks no
 * longer hold handlers of a destroyed component.
 */
using System.Collections.Generic;

using System;
using UnityEngine;

namespace ALNOMEX
{
	public class CancelableBunch : ICancelableBunch
	{
		List<ICancelable> items;

		public CancelableBunch() { }
		public CancelableBunch(ICancelable item) { Add(item); }
		public bool isCanceled { get; private set; }
		public void Cancel()
		{
			// If nothing was ever added, Cancel leaves isCanceled false.
			if (items != null)
			{
				foreach (var item in items)
					item.Cancel();
				items.Clear();
				isCanceled = true;
			}
		}
		public void Add(ICancelable item)
		{
			if (items == null) items = new List<ICancelable>(1);
			items.Add(item);
			// Adding an item directly reopens a cancelled bunch.
			isCanceled = false;
		}
		public IAsyncCallback Add(Action<bool> onComplete)
		{
			var res = new AsyncCallback(() => onComplete(true), () => onComplete(false));
			// After Cancel, the returned callback still works but is not tracked, so a later
			// Cancel will not clear it; only the direct Add reopens the bunch.
			if (!isCanceled) Add(res);
			return res;
		}

		public IAsyncCallback Add(Action onSuccess, Action onFail)
		{
			var res = new AsyncCallback(onSuccess, onFail);
			if (!isCanceled) Add(res);
			return res;
		}
		public IAsyncCallback<TResult> Add<TResult>(Action<TResult> onSuccess, Action onFail)
		{
			var res = new AsyncCallback<TResult>(onSuccess, onFail);
			if (!isCanceled) Add(res);
			return res;
		}
		public IAsyncCallbackS2<TResult, TResult2> Add<TResult, TResult2>(Action<TResult, TResult2> onSuccess, Action onFail)
		{
			var res = new AsyncCallbackS2<TResult, TResult2>(onSuccess, onFail);
			if (!isCanceled) Add(res);
			return res;
		}
		public IAsyncCallback<TResult, TError> Add<TResult, TError>(Action<TResult> onSuccess, Action<TError> onFail)
		{
			var res = new AsyncCallback<TResult, TError>(onSuccess, onFail);
			if (!isCanceled) Add(res);
			return res;
		}
		public IAsyncCallbackNoResult<TError> Add<TError>(Action onSuccess, Action<TError> onFail)
		{
			var res = new AsyncCallbackNoResult<TError>(onSuccess, onFail);
			if (!isCanceled) Add(res);
			return res;
		}
	}

	public class CancelableBehaviour : MonoBehaviour
	{
		CancelableBunch mBunch = new CancelableBunch();
		public CancelableBunch bunch { get { return mBunch; } }

		void OnDestroy()
		{
			this.bunch.Cancel();
		}
	}
}
