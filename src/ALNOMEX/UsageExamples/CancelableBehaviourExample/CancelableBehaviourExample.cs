using System;
using UnityEngine;

namespace ALNOMEX.UsageExamples.CancelableBehaviourExample
{
	class LongLifeTimeService
	{
		public static void DoSomething(IAsyncCallback callback)
		{
		}
		public static void DoSomething2(System.Action onSuccess, System.Action onFail)
		{
		}
	}

	// example of using CancelableBunch and CancelableBehaviour
	class SomeComponent : MonoBehaviour
	{
		CancelableBunch cb;
		void Awake()
		{
			cb = this.gameObject.AddComponent<CancelableBehaviour>().bunch;
		}
		void SomeAction()
		{
			// for methods marked with "IAsyncCallback" we use auto-cancellable behaviour
			var onComplete = cb.Add(/*success callback*/() => { Log.Trace("Ok"); },
				/*fail callback*/() => { Log.Trace("Failed"); }
			);
			LongLifeTimeService.DoSomething(onComplete);

			// and same, for System.Action-style callbacks
			LongLifeTimeService.DoSomething2(
				() => onComplete.Succeed(),
				() => onComplete.Fail()
			);
		}
	}
}
