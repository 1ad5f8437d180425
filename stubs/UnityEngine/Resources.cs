// Stand-in for UnityEngine.Resources: assets of the build's Resources folders, read as files under Resources.root.
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>The folder that stands for the merged Resources folders.</summary>
		public static string root = "Resources";

		public static Object Load(string path)
		{
			string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? string.Empty);
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
			if (file == null) return null;
			return new TextAsset { bytes = File.ReadAllBytes(file), name = Path.GetFileNameWithoutExtension(file) };
		}
	}
}
