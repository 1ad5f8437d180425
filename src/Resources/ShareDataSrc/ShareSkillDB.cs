/*
 * Lazily built singleton that looks up skill parameters by number. Its field initializers run on
 * the first Instance access: the special, offense and defense tables come from
 * TroopsInformationData.LoadAsset, while the guardian table stays empty. Each lookup scans its
 * table in order, skips null slots and returns the first match, or null when nothing matches.
 */
using System.Linq;
using Share;

/// <summary>
/// スキル（必殺技、攻撃スキル、守備スキル、ガーディアンスキル）のパラメータ情報
/// </summary>
public class ShareSkillDB
{
	private static ShareSkillDB m_Instance;

	public static ShareSkillDB Instance
	{
		get
		{
			if( m_Instance == null )
			{
				m_Instance = new ShareSkillDB();
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// The next Instance access builds a new object and loads the tables from the asset again.
	/// </summary>
	public static void RemoveInstance()
	{
		m_Instance = null;
	}

	private ShareDummyData m_shareData;
	public ShareDummyData shareData
	{
		get{ return m_shareData; }
		set{ m_shareData = value; }
	}

	private ShareSkillDB()
	{
	}

	// パラメータ情報 (部隊のスキルは部隊のマスターデータから。ガーディアンのスキルは設定するデータは無く空のまま)
	private SpecialAttackParameterInfomation[] m_SpecialParamInfos = TroopsInformationData.LoadAsset().SpecialAttackList;
	private OffenseSkillParameterInfomation[] m_OffenseParamInfos = TroopsInformationData.LoadAsset().OffenseSkillList;
	private DefenseSkillParameterInfomation[] m_DefenseParamInfos = TroopsInformationData.LoadAsset().DefenseSkillList;
	private GuardianSkillParameterInformation[] m_GuardianParamInfos = new GuardianSkillParameterInformation[0];

	public SpecialAttackParameterInfomation GetSpecialParamInfoByNo(int no)
	{
		return m_SpecialParamInfos.FirstOrDefault(info => info != null && info.No == no);
	}

	public OffenseSkillParameterInfomation GetOffenseParamInfoByNo(int no)
	{
		return m_OffenseParamInfos.FirstOrDefault(info => info != null && info.OffenseSkillNo == no);
	}

	public DefenseSkillParameterInfomation GetDefenseParamInfoByNo(int no)
	{
		return m_DefenseParamInfos.FirstOrDefault(info => info != null && info.No == no);
	}

	/// <summary>
	/// The guardian table is empty, so this returns null for every number.
	/// </summary>
	public GuardianSkillParameterInformation GetGuardianParamInfoByNo(int no)
	{
		return m_GuardianParamInfos.FirstOrDefault(info => info != null && info.No == no);
	}
}
