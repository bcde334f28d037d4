/*
 * Gives code without its own MonoBehaviour a host for coroutines and per-frame callbacks. Every
 * static call goes through Instance, which builds a host that survives scene loads on first use;
 * FireAfterDelay wraps an action in a timed routine, and handlers from AddUpdateHandler run
 * together in Update.
 */
using System;
using System.Collections;
using UnityEngine;

public class CoroutineUtil : MonoBehaviour
{
	private static CoroutineUtil instance;

	private event Action m_updateHandlers;

	private static CoroutineUtil Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject host = new GameObject("CoroutineUtil");
				DontDestroyOnLoad(host);
				instance = host.AddComponent<CoroutineUtil>();
			}
			return instance;
		}
	}

	public static Coroutine RunRoutine(IEnumerator routine)
	{
		return Instance.StartCoroutine(routine);
	}

	public static void KillRoutine(Coroutine routine)
	{
		Instance.StopCoroutine(routine);
	}

	public static Coroutine FireAfterDelay(Action action, float delaySeconds)
	{
		return RunRoutine(Delayed(action, delaySeconds));
	}

	private static IEnumerator Delayed(Action action, float delaySeconds)
	{
		// WaitForSeconds counts scaled time, so while Time.timeScale is 0 the action keeps
		// waiting.
		yield return new WaitForSeconds(delaySeconds);
		action();
	}

	public static void AddUpdateHandler(Action handler)
	{
		Instance.m_updateHandlers += handler;
	}

	private void Update()
	{
		if (m_updateHandlers != null)
		{
			m_updateHandlers();
		}
	}
}
