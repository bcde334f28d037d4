// Stand-in for the Unity engine: assets - Resources.Load reads the files of the Resources/ folder beside the program
// (text, XML and JSON as TextAsset, images as Texture2D) and prefabs the host registers; ScriptableObject and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public partial class TextAsset : Object
	{
		private readonly byte[] data;

		public TextAsset() : this("") { }

		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }

		internal TextAsset(string name, byte[] bytes) { this.name = name; data = bytes; }

		public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }

		public byte[] bytes { get { return data; } }

		public override string ToString() { return text; }
	}

	public partial class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Serializer.ResetFields(so);
			so.Message("Awake");
			so.Message("OnEnable");
			return so;
		}

		private void Message(string name)
		{
			System.Reflection.MethodInfo m = GetType().GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			m?.Invoke(this, null);
		}
	}

	public partial class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static partial class Resources
	{
		private static readonly Dictionary<string, Func<Object>> registered = new Dictionary<string, Func<Object>>();

		/// <summary>The host's part: an asset that is not a plain file (a prefab, a configured ScriptableObject) is made by a function registered under its path.</summary>
		public static void Register(string path, Func<Object> make) { registered[path] = make; }

		public static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (registered.TryGetValue(path, out Func<Object> make))
			{
				Object made = make();
				if (systemTypeInstance.IsInstanceOfType(made)) return made;
				if (made is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
			}
			string dir = Path.GetDirectoryName(Path.Combine(Root, path));
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f))
			{
				Object asset = FromFile(file, systemTypeInstance);
				if (asset != null) return asset;
			}
			return null;
		}

		internal static Object FromFile(string file, Type type)
		{
			string name = Path.GetFileNameWithoutExtension(file), ext = Path.GetExtension(file).ToLowerInvariant();
			byte[] bytes = File.ReadAllBytes(file);
			if ((ext == ".png" || ext == ".jpg") && type.IsAssignableFrom(typeof(Texture2D)))
			{
				var tex = new Texture2D(2, 2) { name = name };
				tex.LoadImage(bytes);
				return tex;
			}
			if (type.IsAssignableFrom(typeof(TextAsset)) && ext != ".png" && ext != ".jpg") return new TextAsset(name, bytes);
			if (typeof(ScriptableObject).IsAssignableFrom(type) && ext == ".json")
			{
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				JsonUtility.FromJsonOverwrite(Encoding.UTF8.GetString(bytes), so);
				so.name = name;
				return so;
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return new T[0];
			// Reads only the files directly inside the folder. Assets added through Register are
			// not returned here, unlike Unity, whose LoadAll also yields prefabs.
			return Directory.GetFiles(dir).Select(f => FromFile(f, typeof(T)) as T).Where(a => a != null).ToArray();
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var request = new ResourceRequest { asset = Load(path, type) };
			// The request is already complete when returned. Unity finishes an async load in a
			// later frame.
			request.Complete();
			return request;
		}

		/// <summary>
		/// Does nothing here. Unity frees the asset's loaded data.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }

		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}
}
