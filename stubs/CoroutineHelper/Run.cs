/*
 * Stand-in for the coroutine helper pack's Run: runs an action after a delay of engine time
 * (After) or on the next frame (NextFrame) as a coroutine on CoroutineHelper; Abort() cancels it.
 */
using System;
using System.Collections;
using UnityEngine;

public class Run
{
	private bool aborted;

	public static Run After(float delay, Action action)
	{
		var run = new Run();
		CoroutineHelper.Instance.StartCoroutine(run.after(delay, action));
		return run;
	}

	public static Run NextFrame(Action action)
	{
		var run = new Run();
		CoroutineHelper.Instance.StartCoroutine(run.nextFrame(action));
		return run;
	}

	public void Abort()
	{
		aborted = true;
	}

	private IEnumerator after(float delay, Action action)
	{
		yield return new WaitForSeconds(delay);
		if (!aborted)
			action();
	}

	private IEnumerator nextFrame(Action action)
	{
		yield return null;
		if (!aborted)
			action();
	}
}
