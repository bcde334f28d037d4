// Stand-in for NGUI: EventDelegate, a callback held by delegate or by target + method name, and the lists of them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	Callback mCachedCallback;
	public bool oneShot;

	public EventDelegate() { }
	public EventDelegate(Callback call) { Set(call); }
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	public MonoBehaviour target { get { return mTarget; } set { mTarget = value; mCachedCallback = null; } }
	public string methodName { get { return mMethodName; } set { mMethodName = value; mCachedCallback = null; } }
	public bool isValid { get { return mCachedCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); } }

	void Set(Callback call)
	{
		mCachedCallback = call;
		mTarget = call == null ? null : call.Target as MonoBehaviour;
		mMethodName = call == null ? null : call.Method.Name;
	}

	void Set(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; mCachedCallback = null; }

	public bool Execute()
	{
		if (mCachedCallback != null && (mTarget == null || ReferenceEquals(mCachedCallback.Target, mTarget))) { mCachedCallback(); return true; }
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		// Only a parameterless method is found here. NGUI's EventDelegate also calls methods that
		// take parameters, filled from its parameter list.
		MethodInfo m = null;
		for (Type t = mTarget.GetType(); t != null && m == null; t = t.BaseType)
			m = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
		if (m == null) { Debug.LogError("EventDelegate: " + mTarget.GetType() + " has no method " + mMethodName + "()"); return false; }
		m.Invoke(mTarget, null);
		return true;
	}

	public override bool Equals(object obj)
	{
		if (obj == null) return false;
		if (obj is Callback) { Callback c = (Callback)obj; return c.Equals(mCachedCallback) || (c.Target == (object)mTarget && c.Method.Name == mMethodName); }
		EventDelegate d = obj as EventDelegate;
		if (d == null) return false;
		if (mCachedCallback != null || d.mCachedCallback != null) return Equals(mCachedCallback, d.mCachedCallback);
		return mTarget == d.mTarget && mMethodName == d.mMethodName;
	}

	public override int GetHashCode() { return mMethodName == null ? 0 : mMethodName.GetHashCode(); }

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null || !list.Contains(del)) continue;
			del.Execute();
			if (del.oneShot) list.Remove(del);
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		EventDelegate del = list.Find(d => d != null && d.Equals(callback));
		if (del != null) return del;
		del = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev.oneShot); }

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || list.Exists(d => d != null && d.Equals(ev))) return;
		EventDelegate copy = new EventDelegate { mTarget = ev.mTarget, mMethodName = ev.mMethodName, mCachedCallback = ev.mCachedCallback, oneShot = oneShot };
		list.Add(copy);
	}
}
