// Stand-in for the Unity engine: game objects, their components, active state, tags and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed partial class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool persistent;
		internal string sceneName;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, new Type[0]) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			sceneName = SceneManager.buildingScene ?? SceneManager.GetActiveScene().name;
			all.Add(this);
			AddComponentNow(typeof(Transform));
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public GameObject gameObject { get { return this; } }

		/// <summary>
		/// Any string is accepted as a tag here and compared as plain text; Unity throws when a tag
		/// not defined in the Tag Manager is assigned.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		/// <summary>
		/// Any int is kept as the layer here; Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public bool isStatic { get; set; }

		public SceneManagement.Scene scene { get { return new SceneManagement.Scene(persistent ? "DontDestroyOnLoad" : sceneName); } }

		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy
		{
			get { return !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (activeSelfValue == value || destroyed) return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			if (was != activeInHierarchy) PlayerLoop.ActiveChanged(this, !was);
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>
		/// Adding a Transform again gives this object a second Transform here, unlike Unity, which
		/// refuses, logs an error and returns null.
		/// </summary>
		public Component AddComponent(Type componentType)
		{
			AddRequired(componentType);
			Component c = AddComponentNow(componentType);
			Serializer.ResetFields(c);
			PlayerLoop.Added(c);
			return c;
		}

		internal void AddRequired(Type componentType)
		{
			// Only the first two types named by each RequireComponent are added here; Unity's
			// attribute can name a third, which Unity adds as well.
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { r.m_Type0, r.m_Type1 })
					if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
		}

		internal Component AddComponentNow(Type componentType)
		{
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.owner = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }

		public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }

		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			result.AddRange(GetComponentsInChildren<T>(includeInactive));
		}

		public void GetComponentsInChildren<T>(List<T> result) { GetComponentsInChildren(false, result); }

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var found = new List<Component>();
			Collect(this, type, includeInactive, found);
			return found.ToArray();
		}

		private static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
		{
			if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) return;
			found.AddRange(go.GetComponents(type));
			foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, type, includeInactive, found);
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public Component GetComponentInParent(Type type) { return GetComponentsInParent(type, false).FirstOrDefault(); }

		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

		public T[] GetComponentsInParent<T>(bool includeInactive) { return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray(); }

		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			var found = new List<Component>();
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents(type));
			return found.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			for (Transform t = transform; t != null; t = t.parent) any |= Messages.Send(t.gameObject, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }

		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = false;
			foreach (Transform t in transform.GetComponentsInChildren<Transform>()) any |= Messages.Send(t.gameObject, methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			string[] path = name.TrimStart('/').Split('/');
			foreach (GameObject go in all.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = path.Length - 2; i >= 0 && match; i--)
				{
					t = t.parent;
					match = t != null && t.name == path[i];
				}
				if (match && (!name.StartsWith("/") || t.parent == null)) return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined simply finds nothing here, unlike Unity, which throws.
			return all.Where(go => !go.destroyed && go.activeInHierarchy && go.tag == tag).ToArray();
		}

		internal GameObject CloneTree(Dictionary<object, object> map, Transform parent)
		{
			// isStatic is not carried over to the copy here, though Unity's Instantiate keeps it.
			var copy = new GameObject(name) { tag = tag, layer = layer, activeSelfValue = activeSelfValue };
			map[this] = copy;
			map[transform] = copy.transform;
			copy.transform.SetParent(parent, false);
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.localScale = transform.localScale;
			foreach (Component c in components.Skip(1))
				if (!c.destroyed) map[c] = copy.AddComponentNow(c.GetType());
			foreach (Transform child in transform.children.ToArray()) child.gameObject.CloneTree(map, copy.transform);
			return copy;
		}

		internal void DestroyNow()
		{
			if (destroyed) return;
			foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
			bool wasActive = activeInHierarchy;
			foreach (Component c in components.ToArray()) PlayerLoop.Destroying(c, wasActive);
			destroyed = true;
			foreach (Component c in components) c.destroyed = true;
			transform.SetParent(null, false);
			all.Remove(this);
		}
	}
}
