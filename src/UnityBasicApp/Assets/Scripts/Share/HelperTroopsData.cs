using System;

namespace Share
{
	/// <summary>
	/// ヘルパーPCクライアントで入手した兵士情報
	/// </summary>
	[Serializable]
	public class HelperTroopsData
	{
		/// <summary>
		/// ヘルパーのUID
		/// </summary>
		[UnityEngine.SerializeField]
		private	int				m_helperUid;
		
		/// <summary>
		/// ヘルパーキー
		/// </summary>
		[UnityEngine.SerializeField]
		private int				m_helperKey;
		
		/// <summary>
		/// アシスト兵士のASSIST ID
		/// 兵士のNO
		/// </summary>
		[UnityEngine.SerializeField]
		private int				m_assist;
		
		/// <summary>
		/// アシスト兵士のレベル
		/// </summary>
		[UnityEngine.SerializeField]
		private int				m_assistLv;
		
		/// <summary>
		/// アシスト兵士の必殺レベル
		/// </summary>
		[UnityEngine.SerializeField]
		private int				m_assistSkillLv;
		
		/// <summary>
		/// アシスト兵士のリミット解除回数
		/// </summary>
		[UnityEngine.SerializeField]
		private int				m_assistRevNum;
		
		/// <summary>
		/// ヘルパーの武器NO
		/// </summary>
		[UnityEngine.SerializeField]
		private int				m_helperWeaponNo;
		
		/// <summary>
		///  ヘルパーが装備している武器を使うかどうかを示すフラグ
		/// </summary>
		[UnityEngine.SerializeField]
		private bool			m_helperWeaponUse;
		
		/// <summary>
		/// ヘルパー名
		/// </summary>
		[UnityEngine.SerializeField]
		private string			m_helperName;
		
		/// <summary>
		/// ステートタイプ
		/// </summary>
		[UnityEngine.SerializeField]
		private string			m_stateType;
		
		/// <summary>
		/// ステートタイプ毎のデータ
		/// </summary>
		[UnityEngine.SerializeField]
		private int				m_state;
		
		/// <summary>
		/// キラキラポイント
		/// </summary>
		[UnityEngine.SerializeField]
		private int				m_Sparkle;
		
		/// <summary>
		/// 作成時刻
		/// </summary>
		private System.DateTime m_creationTime;
		
		/// <summary>
		/// 情報を読んだ時刻
		/// </summary>
		private System.DateTime m_readTime;
		
		/// <summary>
		/// Not serialized and rebuilt lazily on first read, so after deserialization the cache
		/// starts empty and is looked up again from the assist number.
		/// </summary>
		[System.NonSerialized]
		private TroopsData			m_trpData;
		[System.NonSerialized]
		private TroopsInformation	m_trpInfo;
			
		/// <summary>
		/// Two values go through property setters and are clamped: State to 1..999 and Sparkle to
		/// 0..999999999. m_stateType and m_readTime are left at their defaults here.
		/// </summary>
		public HelperTroopsData(int helperUid,int helperKey,int assistId,int assistLv,
			int assistRevNum,int assistSkillLv,int heplerWpNo,bool helperWpUse,string helperName,
			int helperLv,int sparklePoint, System.DateTime creationTime	
		) {
			
			m_helperUid				= helperUid;				// ヘルパーのUID
			m_helperName			= helperName;				// ヘルパー名
			m_assist				= assistId;					// アシスト兵士のASSIST ID
			m_assistLv				= assistLv;					// アシスト兵士のレベル
			m_assistSkillLv			= assistSkillLv;			// アシスト兵士の必殺レベル
			m_assistRevNum			= assistRevNum;				// アシスト兵士のリミット解除回数
			m_helperWeaponNo		= heplerWpNo;				// ヘルパーの武器NO
			m_helperWeaponUse		= helperWpUse;				// ヘルパーが武器を装備しているかどうか
			m_helperKey				= helperKey;				// ヘルパーキー
			// State goes through the clamping setter, so a helper level of 0 is stored as 1 and
			// 1500 as 999.
			State					= helperLv;					// 実力
			m_creationTime			= creationTime;				// 作成時刻
			// Negative points are stored as 0.
			Sparkle					= sparklePoint;				// ヘルパーのキラキラポイント
		}
		
		/// <summary>
		/// ヘルパーのUID
		/// </summary>
		public int HelperUid {
			get { 	return m_helperUid;	}
		}
		
		/// <summary>
		/// ヘルパーキー
		/// </summary>
		public int HelperKey {
			get { 	return m_helperKey;	}
		}

		/// <summary>
		/// アシスト兵士のASSIST ID
		/// </summary>
		public int	Assist {
			get { 	return m_assist;	}
		}

		/// <summary>
		/// アシスト兵士のレベル
		/// </summary>
		public int	AssistLv {
			get { 	return m_assistLv;	}
		}
		
		/// <summary>
		/// アシスト兵士の必殺レベル
		/// </summary>
		public int	AssistSkillLv {
			get { 	return m_assistSkillLv;	}
		}
		
		/// <summary>
		/// アシスト兵士のリミット解除回数
		/// </summary>
		public int	AssistRevNum {
			get { 	return m_assistRevNum;	}
		}
		
		/// <summary>
		/// ヘルパーの装備武器
		/// </summary>
		public int HelperWeaponNo {
			get { 	return m_helperWeaponNo;	}
		}
		
		/// <summary>
		///  ヘルパーが装備している武器を使うかどうかを示すフラグ
		/// </summary>
		public bool HelperWeaponUse {
			get { 	return m_helperWeaponUse;	}
		}

		/// <summary>
		/// ヘルパー名
		/// </summary>
		public string HelperName {
			get { 	return m_helperName;	}
		}	
		
		/// <summary>
		/// ステートタイプ毎のデータ
		/// </summary>
		public int State {
			get { 	return m_state;	}
			private set {
				// State is always in 1..999, including when built from out-of-range input.
				if ( value < 1 )
				{
					value = 1;
				}
				if ( value > 999 )
				{
					value = 999;
				}	
				m_state = value;
			}
		}
		
		/// <summary>
		/// キラキラポイント
		/// </summary>
		public int Sparkle {
			get {	return m_Sparkle;	}
			private set {
				if ( value < 0 )
				{
					value = 0;
				}
				if ( value > 999999999 )
				{
					value = 999999999;
				}
				m_Sparkle = value;
			}
		}
		
		/// <summary>
		/// 作成時刻
		/// </summary>
		public System.DateTime CreationTime {
			get {	return m_creationTime;	}
		}
		
		/// <summary>
		/// 情報を読んだ時刻
		/// </summary>
		public System.DateTime ReadTime {
			get {	return m_readTime;	}
			set {	m_readTime = value;	}
		}
		
        /// <summary>
        /// Recomputed on every read from the local clock, so the text changes between reads. The
        /// four placeholders receive the parts of the elapsed span that ShareUtils.ToTimeString
        /// fills in.
        /// </summary>
        public string ElapsedTime {
            get
			{
				string[] formats = new string[]{
					"{0}日", 
					"{1}時間",
					"{2}分",
					"{3}秒"
				};
				
				return string.Format("{0}前" ,ShareUtils.ToTimeString(System.DateTime.Now - CreationTime, formats));
			}
		}
		
		/// <summary>
		/// ヘルパーの兵士情報
		/// </summary>
		public TroopsData HelperTrpData {
			// Built once and cached. Level, skill level, limit count and weapon come from this
			// helper's fields, which have no setters, so the cache cannot go stale. A later change
			// to the returned TroopsData is kept for the next read.
			get	{	
				
				if ( m_trpData != null )
				{
					return m_trpData;	
				}
				
				// The constructor sets level 1, so the overrides below must come after it.
				m_trpData = new TroopsData(TroopsInfo);
				
				m_trpData.SkillLevel = m_assistSkillLv;
				m_trpData.Level = m_assistLv;
				m_trpData.LimitExceedCount = m_assistRevNum;
				
				// The weapon is resolved through the item DB. If the lookup yields null, the
				// weapon is cleared to 0.
				m_trpData.EquipWeapon(m_helperWeaponNo);
				
				return m_trpData;
			}
		}
		
		/// <summary>
		/// アシスト兵士のパラメータ
		/// </summary>
		public TroopsInformation TroopsInfo {
			// Looked up by the assist number once. A null result is retried on the next read.
			get	{	
					if ( m_trpInfo == null )
					{
						m_trpInfo = ShareTroopsDB.inst.GetTroopsInfoByNo(Assist);
					}
					return m_trpInfo;	
				
					}
		}
	}
}
