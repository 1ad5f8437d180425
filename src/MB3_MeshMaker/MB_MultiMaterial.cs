/*
 * Pairs a list of source materials, empty rather than null at first, with one combined material.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class MB_MultiMaterial{

	public List<Material> sourceMaterials = new List<Material>();
	public Material combinedMaterial;
}
