/*
 * Stores town NPC settings in a ScriptableObject: shared properties plus one NpcParameter per NPC,
 * giving its prefab, movement, placement and optional move points. Static helpers load the asset,
 * build prefab names from the NpcPrefabList enum and turn a stored integer back into that enum.
 * UpdatePosition and UpdateMovePoints copy world transform poses into the data.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// 街のキャラクタ（缶の用心棒になりそうなノーブルレッド陣営の方々）の設定
/// </summary>
public class TownNpcData : ScriptableObject 
{
	//Asset取得用
	public static string AssetPath = "GameData/TownNpcDataAsset";

	public TownNpcData.NpcSettingsProperties npcProperties;
	public TownNpcData.NpcParameter[] NpcParameterList;

	/// <summary>
	/// プレハブ名
	/// </summary>
	public const string ResouceFolderPath = "Models/2D/";

	/// <summary>
	/// アセット用のプレハブ名リストの作成
	/// </summary>
	/// <returns>The resources path.</returns>
	public static string[] CreatePrefabNames()
	{
		// Negative values, meaning None, are skipped. Each name drops everything up to its first
		// underscore and gains "_Mu", so Models_0601_Knight becomes "0601_Knight_Mu".
		TownNpcData.NpcPrefabList[] names = ShareUtils.GetEnumValues<TownNpcData.NpcPrefabList>().Where( a => (int)a >= 0 ).ToArray();
		return names.Select( a =>{
			string workName = a.ToString();
			var i = workName.IndexOf("_");
			if(i != -1) workName = workName.Remove(0,i+1);
			return workName + "_Mu";
		}).ToArray();
	}

	//シリアライズ用NpcPrefabList取得
	public static TownNpcData.NpcPrefabList ToNpcPrefabListEnum(int npcPrefabListInt)
	{
		// Only defined values pass, so -1 to 8 map through and 9 returns None.
		if(Enum.IsDefined(typeof(TownNpcData.NpcPrefabList),npcPrefabListInt))
		{
			return (TownNpcData.NpcPrefabList)npcPrefabListInt;

		}
		return TownNpcData.NpcPrefabList.None;
	}

	/// <summary>
	/// アセット読み込み
	/// </summary>
	public static TownNpcData LoadAsset()
	{
		return RexAssetBundle.Load(AssetPath, "GameData") as TownNpcData;
	}

	//--------------------------------------
	
	[System.Serializable]
	public class NpcParameter 
	{
		public int No;
		public NpcPrefabList Prefab;
		public NpcMoveType MoveType;
		public NpcWaitType WaitType;
		public float MoveSpeed = 1.0f;
		public Vector3 Position;
		public Vector3 Rotation;
		[SerializeField]private MovePointParam[] MovePointList;
		public int MessageTypeNo;
		public int NpcTable;	// メッセージのテーブル (0:ナビ 1:ポップアップ)
		
		public MovePointParam[] MovePoints
		{
			get 
			{
				// A null array is replaced by an empty one, so callers and HasMovePoints never see
				// null.
				if(MovePointList == null)
				{
					MovePointList = new MovePointParam[0];
				}
				return MovePointList;
			}
			set 
			{
				MovePointList = value;
			}
		}

		public bool HasMovePoints
		{
			get
			{
				return MovePoints != null && MovePoints.Length > 0;
			}
		}
		
		public int AttackRangeType 
		{
			get
			{
				// Names containing "Archer" or "Witch" give 1; all others, including None, give 0.
				if(Prefab != TownNpcData.NpcPrefabList.None)
				{
					var workName = Prefab.ToString();
					if(workName.IndexOf("Archer") != -1 || workName.IndexOf("Witch") != -1)
					{
						return 1;
					}
				}
				return 0;
			}
		}
		
		public void UpdatePosition(Transform T)
		{
			if(T == null) return;
			
			Position = T.position;
			Rotation = T.eulerAngles;
		}
		
		public void UpdateMovePoints(Transform[] Transforms)
		{
			if(Transforms == null) return;
			
			// The list grows to the transform count, and new entries start with IsSet false. A
			// null transform leaves its entry unchanged, and old points beyond the transform count
			// are kept.
			var listWork = MovePoints.ToList();
			
			for(int i = 0;i < Transforms.Length;i++)
			{
				if(i >= listWork.Count)
				{
					listWork.Add(new TownNpcData.MovePointParam());
				}
				
				if(Transforms[i] != null)
				{
					listWork[i].IsSet = true;
					listWork[i].Position = Transforms[i].position;
					listWork[i].Rotation = Transforms[i].eulerAngles;
				}
			}
			
			MovePoints = listWork.ToArray();
		}
	}
	
	[System.Serializable]
	public class MovePointParam
	{
		public bool IsSet;
		public bool UseStartPositon;
		public Vector3 Position;
		public Vector3 Rotation;
		public float MoveWaitTime = 0f;
	}
	
	[System.Serializable]
	public class NpcSettingsProperties
	{
		public bool ShowTextBalloon;
	}
	
	public enum NpcPrefabList
	{
		/// <summary>
		/// -1 keeps None out of CreatePrefabNames and is the fallback of ToNpcPrefabListEnum.
		/// </summary>
		None = -1,
		Models_0601_Knight,
		Models_0602_Archer,
		Models_0606_Witch,
		
		Models_0611_Knight,
		Models_0612_Archer,
		Models_0616_Witch,
		
		Models_0621_Knight,
		Models_0622_Archer,
		Models_0626_Witch,
	}
	
	public enum NpcMoveType
	{
		None,
		Walk,
		Run,
	}
	
	public enum NpcWaitType
	{
		StandBy,
		Sit,
	}

}
