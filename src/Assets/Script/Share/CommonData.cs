using UnityEngine;

/// <summary>
/// Settings asset loaded from an asset bundle at ASSETPATH. The static properties all read it
/// through Instance.
/// </summary>
public class CommonData : ScriptableObject {

	public const int BASE_MAX_TROOPS_NUM			= 900;
	public const int BASE_MAX_ITEM_STORE_NUM		= 900;
	public const int BASE_MAX_GUARDIAN_NUM			= 900;
	public const int BattleMoveReadySec				= 30;	// 偵察戦術を使った時に延ばすバトル開始までの秒数
	
	public static string ASSETPATH					= "GameData/CommonDataAsset";
	private static CommonData instance		 	= null;	//なるべくアクセスしないように
	private static CommonData loadedInstance		= null;	//アクセスの無かったアセットに参照させる
	
	/// <summary>
	/// ユーザが同時保有できる兵士カードの最大保有数
	/// </summary>
	[Range(1,BASE_MAX_TROOPS_NUM)]
	public int LIMIT_STORE_TROOPS			= 500;
	/// <summary>
	/// ユーザが同時保有できるアイテムカードの最大保有数
	/// </summary>
	[Range(1,BASE_MAX_ITEM_STORE_NUM)]
	public int LIMIT_STORE_ITEM				= 500;
	/// <summary>
	/// ユーザが同時保有できるガーディアンカードの最大保有数
	/// </summary>
	[Range(1,BASE_MAX_GUARDIAN_NUM)]
	public int LIMIT_STORE_GUARDIAN			= 100;
	
	//スタミナ関連
	/// <summary>
	/// スタミナ全回復のために必要な待ち時間（分）
	/// </summary>
	public int FULL_STAMINA_RECOVERY_TIME	= 30;
	/// <summary>
	/// 協力要請出来るユーザ数取得のために必要な待ち時間(分)
	/// </summary>
	public int FRIENDHELPER_GET_WAIT_TIME	= 60;
	/// <summary>
	/// スタミナの自動回復のために必要な待ち時間（秒）
	/// </summary>	
	public int RECOVER_STAMINA_WAIT_TIME		= 30;

	//ボーナスNPC関連
	/// <summary>
	/// ボーナスNPCのボーナスを受け取れるまでの時間（分）
	/// </summary>
	public int NPC_BONUS_TIME		= 60;
	/// <summary>
	/// 妖精が消えるまでの残り時間から差し引く時間（分）
	/// </summary>
	public int FAIRY_BONUS_TIME		= 0;
	/// <summary>
	/// ボーナスNPCの研究所ボーナスの効果時間（分）
	/// </summary>
	public int NPC_PLANT_BONUS_TIME	= 60;
	
	//掲示板関連
	/// <summary>
	/// 掲示板に投稿できる最大文字数
	/// </summary>
	public int BOARD_TEXT_MAX		= 100;
	/// <summary>
	/// 掲示板にコメント化できる最大文字数
	/// </summary>
	public int BOARD_COMMENT_MAX	= 100;

	//ゲーム結果生成関連
	//
	//▼結果報酬経験値生成時の経験値加算率計算に使用する経験値の元値の調整用
	public CombineGetExpProperties CombineGetExpParam;
	/// <summary>
	/// 新規に設定する情報の初期値など
	/// </summary>
	public DefaultProperties DefaultInfo;
	
	//説明系の装飾に使用される変数群
	public float PAGE_IMAGE_WIDTH		= 30;
	public float PAGE_IMAGE_HEIGHT	= 100;
		
	/// <summary>
	/// Url.
	/// QRに入っているURLをまとめて管理
	/// </summary>
	public string URL = string.Empty;

	#region プロパティ
	/// <summary>
	/// 自アプリのCommonDataデータを読み出します
	/// </summary>
	/// <value>The instance.</value>
	public static CommonData Instance{
		get{
			// Load failures are not cached, so every access retries LoadAsset until it succeeds.
			// Meanwhile a separate fallback is returned.
			if(instance == null)
			{
				instance = LoadAsset();
				if(instance == null)
				{
					if(loadedInstance == null)
					{
						// The fallback carries only the field initializer values.
						loadedInstance = new CommonData();
					}
					return loadedInstance;
				}
			}
			return instance;
		}
	}

	//現時点で使われている値はここから取得するべき
	/// <summary>
	/// 自アプリ　ユーザが同時保有できる兵士カードの数を返す
	/// </summary>
	/// <value>The store troops.</value>
	public static int StoreTroops{
		get{
			return Instance.LIMIT_STORE_TROOPS;
		}
	}
	/// <summary>
	/// 自アプリ　ユーザが同時保有できるアイテムカードの数を返す
	/// </summary>
	/// <value>The store item.</value>
	public static int StoreItem{
		get{
			return Instance.LIMIT_STORE_ITEM;
		}
	}
	/// <summary>
	/// 自アプリ　ユーザが同時保有できるガーディアンカードの数を返す
	/// </summary>
	/// <value>The store guardian.</value>
	public static int StoreGuardian{
		get{
			return Instance.LIMIT_STORE_GUARDIAN;
		}
	}
	
	// 所持上限取得（分割してあるのをまとめる）
	public static int GetLimitStoreFrameNum(Share.ShopStoreFrameData.FRAME_TYPE _type)
	{
		// A frame type without a case returns 0.
		int __result = 0;
		switch(_type)
		{
		case Share.ShopStoreFrameData.FRAME_TYPE.TROOPS:
			__result = StoreTroops;
			break;
			
		case Share.ShopStoreFrameData.FRAME_TYPE.ITEM:
			__result = StoreItem;
			break;
			
		case Share.ShopStoreFrameData.FRAME_TYPE.GUARDIAN:
			__result = StoreGuardian;
			break;
		}
		return __result;
	}

	//ユーザの設定初期情報
	/// <summary>
	/// ユーザ初期データとして設定されているデフォルトユーザ名　Instance参照
	/// </summary>
	/// <value>The user name.</value>
	public static string UserName{
		get{
			return Instance.DefaultInfo.UserName;
		}
	}
	/// <summary>
	/// 端末の国コード (ISO 3166の2文字)
	/// </summary>
	public static string CountryCode{
		get{
			// Comes from the device's current region, not from the asset.
			return System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
		}
	}
	/// <summary>
	/// ユーザ初期データとして設定されている初期ジェムの数　Instance参照
	/// </summary>
	/// <value>The gold.</value>
	public static int Gold{
		get{
			return Instance.DefaultInfo.Gold;
		}
	}
	/// <summary>
	/// ユーザ初期データとして設定されている初期金華石の数　Instance参照
	/// </summary>
	/// <value>The jewel.</value>
	public static int Jewel{
		get{
			return Instance.DefaultInfo.Jewel;
		}
	}
	/// <summary>
	/// ユーザ初期データとして設定されている、保有できる上限兵士数　Instance参照
	/// </summary>
	/// <value>The max troops num.</value>
	public static int MaxTroopsNum{
		get{
			return Instance.DefaultInfo.MaxTroopsNum;
		}
	}
	/// <summary>
	/// ユーザ初期データとして設定されている、保有できる上限アイテム数　Instance参照
	/// </summary>
	/// <value>The max item store num.</value>
	public static int MaxItemyStoreNum{
		get{
			return Instance.DefaultInfo.MaxItemyStoreNum;
		}
	}
	/// <summary>
	/// ユーザ初期データとして設定されている、保有できる上限ガーディアン数　Instance参照
	/// </summary>
	/// <value>The max guardian num.</value>
	public static int MaxGuardianNum{
		get{
			return Instance.DefaultInfo.MaxGuardianNum;
		}
	}
	/// <summary>
	/// ユーザ初期データとして設定されている、上限パーティデータ数　Instance参照
	/// </summary>
	/// <value>The max party num.</value>
	public static int MaxPartyNum{
		get{
			return Instance.DefaultInfo.MaxPartyNum;
		}
	}
	/// <summary>
	/// ユーザ初期データとして設定されている、初期兵士パーティー　Instance参照
	/// </summary>
	/// <value>The troops party.</value>
	public static TroopsPartyParam troopsParty{
		get{
			return Instance.DefaultInfo.TroopsParty;
		}
	}
	/// <summary>
	/// ユーザ初期データとして設定されている、フレンドカードのステータス　Instance参照
	/// </summary>
	/// <value>The friend point.</value>
	public static int FriendPoint{
		get{
			return Instance.DefaultInfo.FriendPoint;
		}
	}
	/// <summary>
	/// ユーザ初期データとして設定されている、協力要請したフレンドからもらえる仲良しポイント　Instance参照
	/// </summary>
	/// <value>The get friend point from helper.</value>
	public static int GetFriendPointFromHelper{
		get{
			return Instance.DefaultInfo.GetFriendPointFromHelper;
		}
	}
	/// <summary>
	/// ユーザ初期データとして設定されている、協力してくれたフレンドユーザからもらえる仲良しポイント　Instance参照
	/// </summary>
	/// <value>The get friend point from friend.</value>
	public static int GetFriendPointFromFriend{
		get{
			return Instance.DefaultInfo.GetFriendPointFromFriend;
		}
	}
	/// <summary>
	/// ユーザ初期データとして設定されている、ガチャに必要な金華石　コストの数値保持　Instance参照
	/// </summary>
	/// <value>The gacha use jewel.</value>
	public static int GachaUseJewel{
		get{
			return Instance.DefaultInfo.GachaUseJewel;
		}
	}
	
	//体力に関する設定系ゲッタ
	/// <summary>
	/// 体力を全快にするのに必要な時間。分単位 Instance参照
	/// </summary>
	/// <value>The full stamina recovery time.</value>
	public static int FullStaminaRecoveryTime{
		get{
			return Instance.FULL_STAMINA_RECOVERY_TIME;
		}
	}
	/// <summary>
	/// 体力を全快にするのに必要な時間。TimeSpan型。FullStaminaRecoveryTime(分単位)
	/// </summary>
	/// <value>The full stamina recovery time_ts.</value>
	public static System.TimeSpan FullStaminaRecoveryTime_TS{
		// For example, 30 gives a 30-minute span.
		get{
			return System.TimeSpan.FromMinutes(FullStaminaRecoveryTime);
		}
	}
	/// <summary>
	/// 協力要請出来るユーザ数取得のために必要な待ち時間(分)　Instance参照
	/// </summary>
	/// <value>The frienn helper get wait time.</value>
	public static System.TimeSpan FrienHelperGetWaitTime{
		get{
			return System.TimeSpan.FromMinutes(Instance.FRIENDHELPER_GET_WAIT_TIME);
		}
	}
	/// <summary>
	/// 体力の自動回復のために必要な待ち時間（秒）　Instance参照
	/// </summary>
	/// <value>The recover stamina wait time.</value>
	public static System.TimeSpan RecoverStaminaWaitTime{
		get{
			// Unlike the neighbouring settings, this one is in seconds, so 30 means 30 seconds.
			return System.TimeSpan.FromSeconds(Instance.RECOVER_STAMINA_WAIT_TIME);
		}
	}
	
	/// <summary>
	/// ボーナスNPCのボーナスを受け取れるまでの時間　Instance参照
	/// </summary>
	public static System.TimeSpan NpcBonusTime{
		get{
			return System.TimeSpan.FromMinutes(Instance.NPC_BONUS_TIME);
		}
	}
	/// <summary>
	/// 妖精が消えるまでの残り時間から差し引く時間　Instance参照
	/// </summary>
	public static System.TimeSpan FairyBonusTime{
		get{
			return System.TimeSpan.FromMinutes(Instance.FAIRY_BONUS_TIME);
		}
	}
	/// <summary>
	/// ボーナスNPCの研究所ボーナスの効果時間　Instance参照
	/// </summary>
	public static System.TimeSpan BONUS_NPC_PLANT_TIME{
		get{
			return System.TimeSpan.FromMinutes(Instance.NPC_PLANT_BONUS_TIME);
		}
	}
	/// <summary>
	/// ユーザ初期データとして設定されているコメント　Instance参照
	/// </summary>
	public static string DefaultComment{
		get{
			return Instance.DefaultInfo.Comment;
		}
	}
	
	//掲示板による書き込み数制限
	/// <summary>
	/// 掲示板に投稿できる最大文字数　Instance参照
	/// </summary>
	/// <value>The board text max.</value>
	public static int boardTextMax {
		get{
			return Instance.BOARD_TEXT_MAX;
		}
	}

	/// <summary>
	/// 掲示板に書き込める文字数の上限値をゲットします
	/// </summary>
	/// <value>The boardcomment max.</value>
	public static int boardcommentMax {
		get{
			return Instance.BOARD_COMMENT_MAX;
		}
	}
	
	//結果報酬経緯値関連
	//
	/// <summary>
	/// 結果報酬経験値に使用されている経験値の基礎値　Instance参照
	/// </summary>
	/// <value>The combin get exp base.</value>
	public static int combinGetExpBase{
		get{
			return Instance.CombineGetExpParam.BaseExp;
		}
	}
	/// <summary>
	/// 結果報酬経験値に使用されている、召喚マシンに配置している兵士のレアリティに対する経験値　Instance参照
	/// </summary>
	/// <returns>The combine get exp rate by rarity.</returns>
	/// <param name="rarity">Rarity.</param>
	public static double GetCombineGetExpRateByRarity(Share.RARITY rarity)
	{
		return Instance.CombineGetExpParam.GetRateByRarity(rarity);
	}
	/// <summary>
	/// 結果報酬経験値に使用されている、合成に使用された兵士の数に対する経験値加算率の設定値から返します　Instance参照
	/// </summary>
	/// <returns>The combine get exp rate by combine troops flag.</returns>
	/// <param name="combineCount">Combine count.</param>
	public static double GetCombineGetExpRateByCombineTroopsFlag(int combineCount)
	{
		return Instance.CombineGetExpParam.GetRateByCombineTroopsFlag(combineCount);
	}	
	/// <summary>
	/// 結果報酬経験値に使用されている、同属性を召喚マシンに配置している時の経験値レート　Instance参照
	/// </summary>
	/// <value>The combine get exp rate same element.</value>
	public static double combinGetExpRateSameElement {
		get {
			return Instance.CombineGetExpParam.Rate_SameElemetType;
		}
	}

	/// <summary>
	/// 結果報酬経験値に使用されている、召喚の結果（大成功、成功、失敗）に対する経験値レート　Instance参照
	/// </summary>
	/// <returns>The combine get exp rate by success grade.</returns>
	/// <param name="grade">Grade.</param>
	public static double GetCombineGetExpRateBySuccessGrade(Share.SUCCESS_GRADE grade)
	{
		return Instance.CombineGetExpParam.GetRateBySuccessGrade(grade);
	}
	
	/// <summary>
	/// アセットバンドルで格納されているScritableObject型のアセットを取得します
	/// </summary>
	/// <returns>The asset.</returns>
	public static CommonData LoadAsset()
	{
		// Yields null when the asset is missing or is not a CommonData, which is what makes
		// Instance use its fallback.
		ScriptableObject asset = RexAssetBundle.Load(ASSETPATH, "GameData") as ScriptableObject;
		
		return asset as CommonData;
	}

	/// <summary>
	/// 説明で使用されているサイズに関する情報を保持　wight Instance参照
	/// </summary>
	/// <value>The width of the page image.</value>
	public static float pageImageWidth {
		get {
			return Instance.PAGE_IMAGE_WIDTH;
		}
	}

	/// <summary>
	/// 説明で使用されているサイズに関する情報を保持　height Instance参照
	/// </summary>
	/// <value>The height of the page image.</value>
	public static float pageImageHeight {
		get {
			return Instance.PAGE_IMAGE_HEIGHT;
		}
	}
	
	/// <summary>
	/// QRに入っているURLを取得します
	/// </summary>
	/// <value>The URL.</value>
	public static string Url {
		get {
			return Instance.URL;
		}
	}
	#endregion
	
	#region クラス用サブコンテンツ、MonoBehaviourは設置できない（CommonData型のインスタンスを作れないため。）
	/// <summary>
	/// 装備兵設定
	/// </summary>
	[System.Serializable]
	public class TroopsPartyParam{
		//出撃兵士の番号
		public int[]	TroopsNos;

		//助っ人兵の番号
		public int 		FriendTroopsNo;

		//助っ人兵の名前
		public string 	FriendName;

		//助っ人兵のランク
		public int 		FriendRank;
	}

	/// <summary>
	/// ユーザ初期化に使用されるパラメータ達
	/// </summary>
	[System.Serializable]
	public class DefaultProperties{
		/// <summary>
		/// 現時点で設定されているデフォルトユーザ名
		/// </summary>
		public string UserName			= "ムゲンナイツ";
		/// <summary>
		/// 現時点で設定されているデフォルトコメント
		/// </summary>
		public string Comment			= "よろしくお願いします";
		/// <summary>
		/// 現時点で設定されているユーザの初期金華石数
		/// </summary>
		public int Jewel = 100;//初期100
		
		/// <summary>
		/// 現時点で設定されているユーザの初期ジェム数
		/// </summary>
		public int Gold = 0;//仮実装
		
		//アプリによって扱いが違うはずなので、この数値は暫定
		//兵士数
		/// <summary>
		/// ユーザが保有可能な上限数　自アプリの兵士カード保持上限数
		/// </summary>
		[Range(1,BASE_MAX_TROOPS_NUM)]
		public int MaxTroopsNum = 10;
		//アイテム数
		/// <summary>
		/// ユーザが保有可能な上限数　自アプリのアイテムカード保持上限数
		/// </summary>
		[Range(1,BASE_MAX_ITEM_STORE_NUM)]
		public int MaxItemyStoreNum = 10;
		//ガーディアン数
		/// <summary>
		/// ユーザが保有可能な上限数　自アプリのガーディアンカード保持上限数
		/// </summary>
		[Range(1,BASE_MAX_GUARDIAN_NUM)]
		public int MaxGuardianNum = 2;
		//　パーティData数 = これまでの最大出撃パーティー（所持ではなく実際の枠数）
		/// <summary>
		/// パーティの編成可能な最大枠数
		/// </summary>
		public int MaxPartyNum = 5;//今後増やすことがあるかもしれない
		
		/// <summary>
		/// Has no initializer, so it holds only what the asset provides.
		/// </summary>
		public TroopsPartyParam TroopsParty;
		
		//フレンドカードリスト情報
		/// <summary>
		/// フレンドカードの所有ステータスに使用される初期ユーザ値
		/// </summary>
		public int FriendPoint;
		
		//協力バトル
		public int GetFriendPointFromHelper = 10;
		
		public int GetFriendPointFromFriend = 50;
		
		//ガチャ
		public int GachaUseJewel = 500;
	}
	
	/// <summary>
	/// 結果報酬経験値に使用されている経験値加算設定値
	/// </summary>
	[System.Serializable]
	public class CombineGetExpProperties{
		public int BaseExp = 1000;	
		
		/// <summary>
		/// Indexed by the Share.RARITY integer value, so entries must follow the enum's order.
		/// </summary>
		public float[] Rate_Rarity = new float[]{	
			1.0f,					//RARITY_N
			1.5f,					//RARITY_R
			3.0f,					//RARITY_SR
			5.0f,					//RARITY_SSR
			10.0f					//RARITY_UR
		};

		public float[] Rate_CombineTroops = new float[]{
			8.00f				//TORPS_SYNTHESIS_1
		};
		
		public float	Rate_SameElemetType		= 1.5f;

		/// <summary>
		/// Indexed by the Share.SUCCESS_GRADE integer value, so the order must follow that enum.
		/// </summary>
		public float[] Rate_SuccessGrade = new float[]{	
			1.0f,		//SUCCESS_GRADE.FAILURE
			1.5f,		//SUCCESS_GRADE.SUCCESS
			2.0f		//SUCCESS_GRADE.BEAT_SUCCESS
		};

		public float GetRateByRarity(Share.RARITY rarity)
		{
			float __out = 1f;
			// A null or empty table gives the neutral rate 1.
			if (this.Rate_Rarity != null && 0 < this.Rate_Rarity.Length) {
				int __index = ShareUtils.ClampIndex((int)rarity, this.Rate_Rarity.Length);
				__out = this.Rate_Rarity [__index];
			}
			return __out;
		}
		public float GetRateByCombineTroopsFlag(int combineCount)
		{
			float __out = 1f;
			// A count of zero or less gives 1. Count 1 reads index 0, which is 8.0 with the
			// defaults.
			if (this.Rate_CombineTroops != null && 0 < this.Rate_CombineTroops.Length && 0 < combineCount) {
				int __index = ShareUtils.ClampIndex(combineCount - 1, this.Rate_CombineTroops.Length);
				__out = this.Rate_CombineTroops [__index];
			}
			return __out;
		}
		public float GetRateBySuccessGrade(Share.SUCCESS_GRADE grade)
		{
			float __out = 1f;
			if (this.Rate_SuccessGrade != null && 0 < this.Rate_SuccessGrade.Length) {
				int __index = ShareUtils.ClampIndex((int)grade, this.Rate_SuccessGrade.Length);
				__out = this.Rate_SuccessGrade [__index];
			}
			return __out;
		}
	}
	#endregion
}
