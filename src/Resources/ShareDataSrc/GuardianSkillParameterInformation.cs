using System;
using UnityEngine;

namespace Share
{
	/// <summary>
	/// ガーディアンスキルパラメータ情報.
	/// </summary>
	[Serializable]
	public class GuardianSkillParameterInformation
	{

		/// <summary>
		/// スキルNo.
		/// </summary>
		[SerializeField]
		private int no;

		/// <summary>
		/// スキルタイプ.
		/// </summary>
		[SerializeField]
		private GUARDIAN_SKILL_TYPE skill_type;

		/// <summary>
		/// スキル名.
		/// </summary>
		[SerializeField]
		private string name;

		/// <summary>
		/// スキル説明（{0}{1}に効果値が入る）.
		/// </summary>
		[SerializeField]
		private string text;

		/// <summary>
		/// レベル１あたりの効果値１.
		/// </summary>
		[SerializeField]
		private int value1;

		/// <summary>
		/// レベル１あたりの効果値２.
		/// </summary>
		[SerializeField]
		private int value2;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="no">スキルNo</param>
		/// <param name="skill_type">スキルタイプ</param>
		/// <param name="name">スキル名</param>
		/// <param name="text">スキル説明</param>
		/// <param name="value1">レベル１あたりの効果値１</param>
		/// <param name="value2">レベル１あたりの効果値２</param>
		public GuardianSkillParameterInformation( int no, GUARDIAN_SKILL_TYPE skill_type, string name, string text, int value1, int value2 ){
			this.no = no;
			this.skill_type = skill_type;
			this.name = name;
			this.text = text;
			this.value1 = value1;
			this.value2 = value2;
		}

		/// <summary>
		/// スキルNo.
		/// </summary>
		public int No {
			get { return this.no; }
		}

		/// <summary>
		/// スキルタイプ.
		/// </summary>
		public GUARDIAN_SKILL_TYPE SkillType {
			get { return this.skill_type; }
		}

		/// <summary>
		/// スキル名.
		/// </summary>
		public string skill_name {
			get { return this.name; }
		}

		/// <summary>
		/// ガーディアンのレベルでの効果値を入れたスキル説明.
		/// </summary>
		/// <param name="level">ガーディアンのレベル</param>
		public string FormattedText( int level ){
			return string.Format( this.text, this.value1 * level, this.value2 * level );
		}

	}

}
