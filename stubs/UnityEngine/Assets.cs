// Stand-in for the Unity engine's assets and attributes: TextAsset, ScriptableObject, textures, sprites,
// materials, audio clips, and the attributes the scripts put on their fields. Assets are blank placeholders.
using System;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes = new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
		public TextAsset() { }
		public TextAsset(string text) { bytes = Encoding.UTF8.GetBytes(text); }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type t) { var o = (ScriptableObject)Activator.CreateInstance(t, true); o.name = t.Name; return o; }
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// Any non-empty data counts as loaded and the size stays, unlike Unity, which decodes PNG
		/// or JPG data, resizes the texture to it and returns false on data it cannot decode.
		/// </summary>
		public bool LoadImage(byte[] data) => data != null && data.Length > 0;
		public void Apply() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, while Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public int renderQueue = 3000;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; renderQueue = source.renderQueue; }
		readonly System.Collections.Generic.Dictionary<string, Texture> textures = new System.Collections.Generic.Dictionary<string, Texture>();
		readonly System.Collections.Generic.Dictionary<string, Color> colors = new System.Collections.Generic.Dictionary<string, Color>();
		public void SetTexture(string propertyName, Texture texture) { if (propertyName == "_MainTex") mainTexture = texture; else textures[propertyName] = texture; }
		public void SetColor(string propertyName, Color value) { if (propertyName == "_Color") color = value; else colors[propertyName] = value; }
		public Color GetColor(string propertyName) => propertyName == "_Color" ? color : colors.TryGetValue(propertyName, out Color c) ? c : default(Color);
		readonly System.Collections.Generic.Dictionary<string, float> floats = new System.Collections.Generic.Dictionary<string, float>();
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
	}

	public class AudioClip : Object
	{
		public float length;
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type t) { } }
}
