/*
 * Read-only, Unity-serialized records of a unit's special attack, offense skill and defense skill,
 * each holding a number, name, description and skill level. Only the special attack also has a
 * type and a table of recast combo counts per level. From that table it derives its maximum skill
 * level and looks up the count for a given level.
 */
using UnityEngine;
using System;

namespace Share
{
	/// <summary>
	/// 必殺技パラメータ
	/// </summary>
	[Serializable]
	public class SpecialAttackParameterInfomation
	{
		/// <summary>
		/// 必殺技No
		/// </summary>
		[SerializeField]
		private	int			m_no;
		
		/// <summary>
		/// 名前
		/// </summary>
		[SerializeField]
		private	string		m_name;
		
		/// <summary>
		/// 説明
		/// </summary>
		[SerializeField]
		private	string		m_info;
		
		/// <summary>
		/// スキルレベル (0 は必殺技なし)
		/// </summary>
		[SerializeField]
		private	int			m_skillLevel;
		
		/// <summary>
		/// 必殺技の種類 (同じ種類なら強化に使える、0 は種類なし)
		/// </summary>
		[SerializeField]
		private	int			m_specialType;
		
		/// <summary>
		/// スキルレベルごとのリキャストコンボ数 (添字 0 がレベル１)
		/// </summary>
		[SerializeField]
		private	int[]		m_recastComboCount = new int[0];
		
		public int	No	{
			get	{	return m_no;				}
		}
		public string	name	{
			get	{	return m_name;				}
		}
		public string	info	{
			get	{	return m_info;				}
		}
		public int	skillLevel	{
			get	{	return m_skillLevel;		}
		}
		public int	SpecialType	{
			get	{	return m_specialType;		}
		}
		/// <summary>
		/// Returns the serialized array itself, so callers can change its entries.
		/// </summary>
		public int[]	RecastComboCount	{
			get	{	return m_recastComboCount;	}
		}
		
		/// <summary>
		/// 最大スキルレベル
		/// </summary>
		public int	SkillLevelMax	{
			// The table has one entry per level, so its length is the maximum level; an empty
			// table gives 0.
			get	{	return m_recastComboCount.Length;	}
		}
		
		/// <summary>
		/// 指定したスキルレベルでのリキャストコンボ数
		/// </summary>
		public int GetRecastComboCountByLevel( int level )
		{
			// Needed because clamping into 1..0 would give an index outside an empty array.
			if ( m_recastComboCount.Length == 0 )
			{
				return 0;
			}
			// Out-of-range levels take the nearest end: with 3 entries, level 0 reads index 0,
			// level 2 reads index 1 and level 9 reads index 2.
			int idx = Mathf.Clamp( level, 1, m_recastComboCount.Length ) - 1;
			return m_recastComboCount[idx];
		}
	}
	
	/// <summary>
	/// 攻撃スキルパラメータ
	/// </summary>
	[Serializable]
	public class OffenseSkillParameterInfomation
	{
		[SerializeField]
		private	int			m_no;
		[SerializeField]
		private	string		m_name;
		[SerializeField]
		private	string		m_info;
		[SerializeField]
		private	int			m_skillLevel;
		
		public int	OffenseSkillNo	{
			get	{	return m_no;				}
		}
		public string	name	{
			get	{	return m_name;				}
		}
		public string	info	{
			get	{	return m_info;				}
		}
		public int	skillLevel	{
			get	{	return m_skillLevel;		}
		}
	}
	
	/// <summary>
	/// 守備スキルパラメータ
	/// </summary>
	[Serializable]
	public class DefenseSkillParameterInfomation
	{
		[SerializeField]
		private	int			m_no;
		[SerializeField]
		private	string		m_name;
		[SerializeField]
		private	string		m_info;
		[SerializeField]
		private	int			m_skillLevel;
		
		public int	No	{
			get	{	return m_no;				}
		}
		public string	name	{
			get	{	return m_name;				}
		}
		public string	info	{
			get	{	return m_info;				}
		}
		public int	skillLevel	{
			get	{	return m_skillLevel;		}
		}
	}
}
