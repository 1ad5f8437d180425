/*
 * Holds story text tables in a ScriptableObject fetched by path from the "GameData" bundle. Each
 * static getter loads the asset again and returns its array, or an empty array when the load or
 * cast yields null. The ByTextNo variants filter a table down to the lines of one page, in asset
 * order, and the debug dumps join each line with its character's image number.
 */
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// ストーリー用テキスト
/// </summary>
public class StoryTextData : ScriptableObject 
{
	public static string AssetPath = "GameData/StoryTextDataAsset";

	public StoryTextData.CharecterBasicInformation[] CharecterBasicInformationList;
	public StoryTextData.TextParam[] StageParams;		//バトル演出用テキストデータ（いまのところ尊・大尊リメイクでしか表示しないもの）
	public StoryTextData.TextParam[] ScenarioParams;	//さわってねパド用テキストデータ
	public StoryTextData.TextParam[] DownLoadParams;	//ダウンロード待ちメッセージ

	/// <summary>
	/// アセット読み込み
	/// </summary>
	public static StoryTextData LoadAsset()
	{
		// The as cast yields null if the loaded object is not a StoryTextData.
		return RexAssetBundle.Load(AssetPath, "GameData") as StoryTextData;
	}

	//----------------------
	//アイコンデータ用
	//----------------------

	/// <summary>
	/// キャラクタリスト取得
	/// </summary>
	public static StoryTextData.CharecterBasicInformation[] GetCharecterBasicInfos()
	{
		var asset = LoadAsset();
		if(asset != null) return asset.CharecterBasicInformationList;
		else return new StoryTextData.CharecterBasicInformation[0];
	}

	/// <summary>
	/// キャラクタ情報取得
	/// </summary>
	public static StoryTextData.CharecterBasicInformation GetCharecterBasicInfoByNo(int id)
	{
		// Returns null when no entry has that number; if several match, the first wins.
		return GetCharecterBasicInfos().FirstOrDefault(b => b.CharecterNo == id);
	}
	
	[System.Serializable]
	public class CharecterBasicInformation 
	{
		public string CharecterName;
		public int CharecterNo                      = 0;
		public int ImageNo                          = 0;
	}

	//----------------------
	//テキストパラメータ用
	//----------------------

	/// <summary>
	/// ステージ演出用テキスト取得
	/// </summary>
	public static StoryTextData.TextParam[] GetStageTextParams()
	{
		var asset = LoadAsset();
		if(asset != null) return asset.StageParams;
		else return new StoryTextData.TextParam[0];
	}

	/// <summary>
	/// ステージ演出用テキスト情報取得
	/// </summary>
	public static StoryTextData.TextParam[] GetStageTextParamsByTextNo(int textId)
	{
		// A page is every entry whose TextNo matches; an unknown number gives an empty array.
		return GetStageTextParams().Where(b => b.TextNo == textId).ToArray();
	}

	//デバグ用
	public static void DampStageText(int textId)
	{
		var list = GetStageTextParamsByTextNo(textId);
		if(list.Length > 0)
		{
			Debug.Log("==== Stage Text "+textId+" ====");
			foreach(var param in list)
			{
				StoryTextData.CharecterBasicInformation c = GetCharecterBasicInfoByNo(param.CharecterNo);
				// A speaker with no character entry is logged with ImageNo 0.
				var id = c != null ? c.ImageNo : 0;
				Debug.Log("@"+param.CharecterName+", ImageNo:"+id+"\n"+param.Text);
			}
		}
	}

	/// <summary>
	/// シナリオ用テキスト情報取得
	/// </summary>
	public static StoryTextData.TextParam[] GetScenarioTextParams()
	{
		var asset = LoadAsset();
		if(asset != null) return asset.ScenarioParams;
		else return new StoryTextData.TextParam[0];
	}
	
	/// <summary>
	/// 指定したTextNo.のシナリオテキスト情報取得
	/// </summary>
	public static StoryTextData.TextParam[] GetScenarioTextParamsByTextNo(int textId)
	{
		return GetScenarioTextParams().Where(b => b.TextNo == textId).ToArray();
	}
	
	//デバグ用
	public static void DampScenarioText(int textId)
	{
		var list = GetScenarioTextParamsByTextNo(textId);
		if(list.Length > 0)
		{
			Debug.Log("==== Scenario Text "+textId+" ====");
			foreach(var param in list)
			{
				StoryTextData.CharecterBasicInformation c = GetCharecterBasicInfoByNo(param.CharecterNo);
				var id = c != null ? c.ImageNo : 0;
				Debug.Log("@"+param.CharecterName+", ImageNo:"+id+"\n"+param.Text);
			}
		}
	}

	/// <summary>
	/// ダウンロード待ちテキスト取得
	/// </summary>
	public static StoryTextData.TextParam[] GetDownLoadTextParams()
	{
		var asset = LoadAsset();
		if(asset != null) return asset.DownLoadParams;
		else return new StoryTextData.TextParam[0];
	}

	/// <summary>
	/// 指定したTextNo.のダウンロード待ちテキスト情報取得
	/// </summary>
	public static StoryTextData.TextParam[] GetDownLoadTextParamByTextNo(int textId)
	{
		return GetDownLoadTextParams().Where(b => b.TextNo == textId).ToArray();
	}

	[System.Serializable]
	public class TextParam 
	{
		public int		TextNo			=	0;					//表示するページ番号
		public int		CharecterNo		=	0;					//表示する人　敬称付き	
		public string	CharecterName;							//敬称付人名
		[Multiline(4)]
		public string	Text;									//表示説明文
		public int		FairyVisible;							//妖精さんの表示オン/オフ・ビルボードでは実装しない
		public int		CharecterVisible;						//CharecterNoの表示オン/オフ　ビルボードでは無効なので消しても大丈夫なはずなのですが
	}
}
