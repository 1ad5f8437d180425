/*
 * Obsolete containers for world map data. GUI_WorldMapProperties holds three arrays of
 * GUI_QuestInfo, for normal, technical and special worlds. Each GUI_QuestInfo holds stage entries,
 * a name, a stamina cost, a world type, a status and an optional bonus.
 */
using UnityEngine;
using Share;

// ----------@Obsolete----------
// ShareLibrary 側の物に統一されました。
// -----------------------------

[System.Obsolete( "Use Share.WorldMapProperties instead." )]
[System.Serializable]
public class GUI_WorldMapProperties
{
    public GUI_QuestInfo[] normalQuests; //!< "通常"ワールド情報一覧
    public GUI_QuestInfo[] technicalQuests; //!< "技術"ワールド情報一覧
    public GUI_QuestInfo[] specialQuests; //!< "特殊"ワールド情報一覧

	/// <summary>
	/// Stores the caller's arrays by reference, so later changes to those arrays show here.
	/// </summary>
	public GUI_WorldMapProperties(GUI_QuestInfo[] normal, GUI_QuestInfo[] technical, GUI_QuestInfo[] special)
	{
		// 各配列を格納
		normalQuests	= normal;	// 通常
		technicalQuests	= technical;	// 技術
		specialQuests	= special;	// 特殊
	}
}

[System.Obsolete( "Use Share.QuestInformation instead." )]
[System.Serializable]
public class GUI_QuestInfo
{
	public int status; //!< 状態

	public GUI_StageInfo[] stages; //!< ステージ情報一覧
	public int questIndex; //!< メニュー一覧番号
	public string name; //!< メニュー名
	public int lostStamina; //!< 消費スタミナ
    public WORLD_TYPE worldType;

    public GUI_QuestBonus bonus; //!< ボーナス情報

	// クエストインフォ
	public GUI_QuestInfo(int index = 0, string name = "noname", int consume = 0, WORLD_TYPE world_type = WORLD_TYPE.JAPAN, int Locked = 0)
	{
		// 引数
		this.questIndex		= index;		// メニューボタン用インデックス（メニュー順番号）
		this.name			= name;			// メニュー名（マップ名）
		this.lostStamina	= consume;		// 消費スタミナ

        this.worldType      = world_type;   // World 区分

		// Locked fills status directly, and stages and bonus stay null with this constructor.
		this.status			= Locked;		// 状態
	}

	// クエストインフォ
	public GUI_QuestInfo(GUI_StageInfo[] stage, int index = 0, string name = "noname", int consume = 0)
	{
		// 引数
		this.stages			= stage;		// ステージ情報
		// This constructor leaves status at 0, worldType at its zero value and bonus null.
		this.questIndex		= index;		// メニューボタン用インデックス（メニュー順番号）
		this.name			= name;			// メニュー名（マップ名）
		this.lostStamina	= consume;		// 消費スタミナ
	}
}
