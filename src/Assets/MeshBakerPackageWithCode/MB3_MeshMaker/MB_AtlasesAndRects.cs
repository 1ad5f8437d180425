/*
 * Bundles atlas textures, texture property names and a Rect for each material.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MB_AtlasesAndRects
{
	public Texture2D[] atlases = null;
	public Dictionary<Material,Rect> mat2rect_map = null;
	public string[] texPropertyNames;
}
