using System.Collections.Generic;

/// <summary>
/// 武将・レベルごとに前もって生成しておく部隊の一覧.
/// </summary>
public class PreInstancedObjectList
{
	public GameData.GeneralParameter General;		// 武将
	public GameData.SoldierParameter Param;			// 兵士パラメータ
	public int Level;								// レベル
	public int Num;									// 生成数
	public List<SwipeBattle.PreInstancedObject> ObjectList = new List<SwipeBattle.PreInstancedObject>();	// 生成した部隊
}
