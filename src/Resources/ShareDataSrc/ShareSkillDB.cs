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

	#region getter setter
	private SpecialAttackParameterInfomation[] m_SpecialParamInfos = new SpecialAttackParameterInfomation[0];
	public SpecialAttackParameterInfomation[] SpecialParamInfos
	{
		private get{ return m_SpecialParamInfos; }
		set{ m_SpecialParamInfos = value ?? new SpecialAttackParameterInfomation[0]; }
	}

	private OffenseSkillParameterInfomation[] m_OffenseParamInfos = new OffenseSkillParameterInfomation[0];
	public OffenseSkillParameterInfomation[] OffenseParamInfos
	{
		private get{ return m_OffenseParamInfos; }
		set{ m_OffenseParamInfos = value ?? new OffenseSkillParameterInfomation[0]; }
	}

	private DefenseSkillParameterInfomation[] m_DefenseParamInfos = new DefenseSkillParameterInfomation[0];
	public DefenseSkillParameterInfomation[] DefenseParamInfos
	{
		private get{ return m_DefenseParamInfos; }
		set{ m_DefenseParamInfos = value ?? new DefenseSkillParameterInfomation[0]; }
	}

	private GuardianSkillParameterInformation[] m_GuardianParamInfos = new GuardianSkillParameterInformation[0];
	public GuardianSkillParameterInformation[] GuardianParamInfos
	{
		private get{ return m_GuardianParamInfos; }
		set{ m_GuardianParamInfos = value ?? new GuardianSkillParameterInformation[0]; }
	}
	#endregion

	public SpecialAttackParameterInfomation GetSpecialParamInfoByNo(int no)
	{
		return SpecialParamInfos.FirstOrDefault(info => info != null && info.No == no);
	}

	public OffenseSkillParameterInfomation GetOffenseParamInfoByNo(int no)
	{
		return OffenseParamInfos.FirstOrDefault(info => info != null && info.OffenseSkillNo == no);
	}

	public DefenseSkillParameterInfomation GetDefenseParamInfoByNo(int no)
	{
		return DefenseParamInfos.FirstOrDefault(info => info != null && info.No == no);
	}

	public GuardianSkillParameterInformation GetGuardianParamInfoByNo(int no)
	{
		return GuardianParamInfos.FirstOrDefault(info => info != null && info.No == no);
	}
}
