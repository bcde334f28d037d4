// Stand-in for the Unity engine: components, behaviours and the MonoBehaviour script base.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }

		public Transform transform { get { return owner.transform; } }

		public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }

		public string tag { get { return owner.tag; } set { owner.tag = value; } }

		public bool CompareTag(string tag) { return owner.CompareTag(tag); }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }

		public Component GetComponent(string type) { return owner.GetComponent(type); }

		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }

		public Component[] GetComponents(Type type) { return owner.GetComponents(type); }

		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }

		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }

		public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }

		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { owner.GetComponentsInChildren(includeInactive, result); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return owner.GetComponentsInChildren(type, includeInactive); }

		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return owner.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }

		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }

		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }

		public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			owner.SendMessageUpwards(methodName, value, options);
		}

		public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }

		public void BroadcastMessage(string methodName, object parameter) { owner.BroadcastMessage(methodName, parameter); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { owner.BroadcastMessage(methodName, parameter, options); }

		public void BroadcastMessage(string methodName, SendMessageOptions options) { owner.BroadcastMessage(methodName, options); }

		internal void DestroyNow()
		{
			if (destroyed) return;
			// Destroying the Transform here destroys its whole game object, unlike Unity, which
			// refuses to destroy a Transform and only logs an error.
			if (this is Transform) { owner.DestroyNow(); return; }
			PlayerLoop.Destroying(this, owner.activeInHierarchy);
			destroyed = true;
			owner.components.Remove(this);
		}
	}

	public partial class Behaviour : Component
	{
		private bool enabledValue = true;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				if (!destroyed && owner.activeInHierarchy) PlayerLoop.EnabledChanged(this, value);
			}
		}

		public bool isActiveAndEnabled { get { return enabledValue && !destroyed && owner.activeInHierarchy; } }
	}

	public partial class MonoBehaviour : Behaviour
	{
		public bool useGUILayout { get; set; } = true;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutines.Start(this, routine);
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var routine = Messages.Call(this, methodName, value, out bool found) as IEnumerator;
			if (!found || routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			Coroutine c = StartCoroutine(routine);
			if (c != null) c.methodName = methodName;
			return c;
		}

		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }

		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.routine == routine); }

		public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.methodName == methodName); }

		public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

		public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.AddInvoke(this, methodName, time, repeatRate); }

		public void CancelInvoke() { PlayerLoop.CancelInvoke(this, null); }

		public void CancelInvoke(string methodName) { PlayerLoop.CancelInvoke(this, methodName); }

		public bool IsInvoking() { return PlayerLoop.IsInvoking(this, null); }

		public bool IsInvoking(string methodName) { return PlayerLoop.IsInvoking(this, methodName); }
	}
}
