// Stand-in for the Unity engine's AssetBundle: a downloaded bundle keeps its bytes; its assets load as the blank placeholders Resources gives.
using System;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		public byte[] bytes;
		bool unloaded;

		public Object mainAsset => unloaded ? null : Load(name, typeof(Texture2D));

		public Object Load(string name, Type type) => unloaded ? null : Resources.Load(name ?? string.Empty, type);

		public void Unload(bool unloadAllLoadedObjects) { unloaded = true; }
	}
}
