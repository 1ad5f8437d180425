// Stand-in for the Unity engine's Resources: a text asset is read from a file under Resources.root, and a data asset
// (ScriptableObject) from a NAME.asset file there holding its serialized fields as JSON with its script's class in "$type"; the game
// ships no other assets here, so a prefab loads as a blank placeholder (GetComponent on it adds the asked component,
// filled as a scene fills it) and other assets as blank ones.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization.Metadata;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>The folder that stands for the merged Resources folders.</summary>
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			string assetFile = Path.Combine(root, path + ".asset");
			if (File.Exists(assetFile) && !type.IsSubclassOf(typeof(Component)) && type != typeof(GameObject)) return LoadAsset(assetFile, name);
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? string.Empty);
				string file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
				if (file != null) return new TextAsset { bytes = File.ReadAllBytes(file), name = name };
				if (type == typeof(TextAsset)) return null;
			}
			if (type == typeof(GameObject) || type == typeof(Object)) return Placeholder(path);
			if (typeof(Component).IsAssignableFrom(type)) return Placeholder(path).GetComponent(type);
			Object asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type)
				: type == typeof(Texture2D) || type == typeof(Texture) ? new Texture2D(1, 1) : (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}

		static Object LoadAsset(string file, string name)
		{
			JsonNode json = JsonNode.Parse(File.ReadAllText(file));
			string typeName = (string)json["$type"];
			Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).First(t => t != null);
			json.AsObject().Remove("$type");
			Object asset = (Object)json.Deserialize(type, AssetOptions);
			if (asset is Component data)   // a prefab that holds one data component
			{
				GameObject prefab = Placeholder(name);
				data.gameObject = prefab;
				prefab.components.Add(data);
				return prefab;
			}
			asset.name = name;
			return asset;
		}

		// Unity's serialization: public fields and non-public ones marked [SerializeField]; a class without a parameterless
		// constructor is made without running one
		static readonly JsonSerializerOptions AssetOptions = new JsonSerializerOptions { IncludeFields = true, TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { Serialized } } };

		static void Serialized(JsonTypeInfo info)
		{
			if (info.Kind != JsonTypeInfoKind.Object) return;
			if (!info.Type.IsValueType && info.Type.GetConstructor(Type.EmptyTypes) == null) info.CreateObject = () => RuntimeHelpers.GetUninitializedObject(info.Type);
			for (Type t = info.Type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
					if (f.IsDefined(typeof(SerializeField)) && info.Properties.All(p => p.Name != f.Name))
					{
						JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
						p.Get = f.GetValue;
						p.Set = f.SetValue;
						info.Properties.Add(p);
					}
		}

		/// <summary>Adds what a prefab holds to its blank placeholder; the host sets it (prefabs are not part of the scripts).</summary>
		public static Action<string, GameObject> prefabBuilder;

		/// <summary>A blank prefab: an object outside the scene, cloned by Instantiate.</summary>
		public static GameObject Placeholder(string path)
		{
			GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1)) { isAsset = true, isPlaceholder = true };
			GameObject.roots.Remove(go);
			prefabBuilder?.Invoke(path, go);
			return go;
		}

		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
		public static void UnloadAsset(Object asset) { }
	}
}
