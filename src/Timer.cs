using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Timer wrapper with action.
/// </summary>
public static class Timer
{
    /// <summary>
    /// Calls the method after a short period.
    /// </summary>
    /// <param name="action">The method to be called.</param>
    public static void Delay(MonoBehaviour component, float seconds, Action action)
    {
		if (action == null)
			return;
		component.StartCoroutine(DelayCoroutine(seconds, action));
    }

    /// <summary>
    /// Calls the method after a short period.
    /// </summary>
    /// <param name="action">The method to be called.</param>
    public static void Delay(Action action)
    {
        Delay(0f, action);
    }

    private static IEnumerator DelayCoroutine(float seconds, Action action)
    {
        yield return new WaitForEndOfFrame();

		yield return new WaitForSeconds(seconds);
		action();
    }

    /// <summary>
    /// Calls the method after a certain period.
    /// </summary>
    /// <param name="seconds">Delay value in seconds.</param>
    /// <param name="action">The method to be called.</param>
    public static void Delay(float seconds, Action action)
    {
        Delay(PersistentGameObject.Instance, seconds, action);
    }

	public delegate bool NoParamPredicate();
	public static void WaitWhile(MonoBehaviour component, NoParamPredicate condition, float checkInterval = 0)
	{
		if (component == null)
			component = PersistentGameObject.Instance;
		component.StartCoroutine(WaitWhileEnumerator(condition, checkInterval));
	}
	
    public static void WaitWhile(NoParamPredicate condition, float checkInterval = 0)
	{
		WaitWhile(null, condition, checkInterval);
	}

	static IEnumerator WaitWhileEnumerator(NoParamPredicate condition, float checkInterval = 0)
	{
		while (condition())
		{
			if (checkInterval > 0)
				yield return new WaitForSeconds(checkInterval);
			else
				yield return new WaitForEndOfFrame();
		}
	}

    public static void WaitForEndOfFrame(MonoBehaviour component, Action action)
	{
		if (action == null)
			return;
		component.StartCoroutine(WaitForEndOfFrameCoroutine(action));
	}
	
	public static void WaitForEndOfFrame(Action action)
	{
		WaitForEndOfFrame(PersistentGameObject.Instance, action);
	}
	
	static IEnumerator WaitForEndOfFrameCoroutine(Action action)
	{
		yield return new WaitForEndOfFrame();		
		action();
	}

    /// <summary>
    /// Allows to control the timer action
    /// </summary>
    public interface IControl
    {
        /// <summary>
        /// Stops performing this timer action
        /// </summary>
        void Stop();

        /// <summary>
        /// Restarts timer
        /// </summary>
        void Restart();
    }

    /// <summary>
    /// Calls the method after a certain period which can be controller from outside
    /// </summary>
    /// <param name="seconds">Delay value in seconds.</param>
    /// <param name="action">The method to be called.</param>
    /// <returns>Control over the action</returns>
    public static IControl DelayControlled(MonoBehaviour component, float seconds, Action action)
    {
        if (action == null)
            return null;

        var coroutine = DelayCoroutine(seconds, action);
        component.StartCoroutine(coroutine);
        return new Control(component, coroutine, seconds, action);
    }

    /// <summary>
    /// Calls the method after a certain period which can be controller from outside
    /// </summary>
    /// <param name="seconds">Delay value in seconds.</param>
    /// <param name="action">The method to be called.</param>
    /// <returns>Control over the action</returns>
    public static IControl DelayControlled(float seconds, Action action)
    {
        return DelayControlled(PersistentGameObject.Instance, seconds, action);
    }

    class Control : IControl
    {
        MonoBehaviour component;
        IEnumerator routine;
        float seconds;
        Action action;
        bool stopped;

        public Control(MonoBehaviour component, IEnumerator routine, float seconds, Action action)
        {
            this.component = component;
            this.routine = routine;
            this.seconds = seconds;
            this.action = action;
        }

        public void Stop()
        {
            if (!stopped)
            {
                stopped = true;
                component.StopCoroutine(routine);
            }
        }

        public void Restart()
        {
            Stop();
            routine = DelayCoroutine(seconds, action);
            component.StartCoroutine(routine);
            stopped = false;
        }
    }
}
