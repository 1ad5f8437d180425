/*
 * Pairs a material count with an atlas name, both set by the constructor.
 */
using UnityEngine;
using Share;

public class GUI_ResultGetMaterial
{
	// 指定建物取得素材数
    public int count;
	// 取得素材アトラス名
	public string AtlasName;

	// 素材取得情報
	public GUI_ResultGetMaterial(int count, string atlasname)
	{
		this.count		= count;	// 取得個数
		this.AtlasName	= atlasname;// 取得素材アトラス名
	}
}
