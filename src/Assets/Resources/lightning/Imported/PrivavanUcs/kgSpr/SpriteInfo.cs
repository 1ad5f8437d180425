/*
 * Serializable record of one sprite frame: atlas data read from the sheet, derived placement and
 * UVs, and per-slot randomized copies.
 */
using UnityEngine;

[System.Serializable]
public class SpriteInfo
{
	public int		index;
	//フレーム情報
	public Rect		frame;
	public bool		rotated;
	public bool		trimmed;
	public Rect		spriteSourceSize;
	public Vector2	sourceSize;

	public Vector3	localPosition;
	public Vector3	localScale;
	
	// 四頂点のUV座標
	//    0--1
	//    | /|
	//    |/ |
	//    3--2
	public Vector2[]	uv;
	
	/// <summary>
	/// Arrays of uvCount entries filled by genRandomUV overrides; uvRandom holds four corners per
	/// slot.
	/// </summary>
	public Vector3[]	localPositionRandom;
	public Vector3[]	localScaleRandom;
	// 四頂点のUV座標
	public Vector2[]	uvRandom;
}
