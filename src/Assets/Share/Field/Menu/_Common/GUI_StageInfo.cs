using UnityEngine;
using Share;

// ----------@Obsolete----------
// ShareLibrary 側の物に統一されました。
// -----------------------------

[System.Obsolete( "Use Share.StageInformation instead." )]
[System.Serializable]
public class GUI_StageInfo
{
	public int status;	//!< 状態
	public int stageIndex; //!< メニューボタン用インデックス（メニュー順番号）
	public ELEMENT_TYPE elementType; //!< 属性
	public string name; //!< メニュー名
	public int battle; //!<バトル回数
	public long population; //!<人口

	/// <summary>
	/// The defaults give a placeholder stage: status 0, index 0, fire element, "noname", no
	/// battles, population 0.
	/// </summary>
	public GUI_StageInfo(int status = 0, int stage_index = 0, ELEMENT_TYPE element = ELEMENT_TYPE.FIRE, string name = "noname", int battle = 0, long population = 0)
	{
		// 引数
		this.status				= status; //状態
		this.stageIndex			= stage_index; // 番号
		this.elementType		= element;		// 属性
		this.name				= name;			// メニュー名
		this.battle				= battle;			// バトル回数
		this.population			= population;		// 人口
	}
}
