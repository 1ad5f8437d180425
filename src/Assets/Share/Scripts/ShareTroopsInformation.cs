/*
 * Serializable description of one guardian kind. Identity, element and variation come through the
 * constructor, and base HP, attack, run speed and personality come through SetBaseParameter. A
 * name and an attached GuardianData can be set afterwards, and ShareDefenseDB looks entries up by
 * guardianNo.
 */
using System;
using UnityEngine;

namespace Share
{
	[Serializable]
	public class GuardianInformation
	{
		[SerializeField] int no;
		[SerializeField] string remarksFolder;
		[SerializeField] GUARDIAN_TYPE type;
		[SerializeField] ELEMENT_TYPE elementType;
		[SerializeField] int variationNo;
		[SerializeField] int baseHp;
		[SerializeField] int baseAtk;
		[SerializeField] float baseRun;
		[SerializeField] PERSONALITY personality;
		[SerializeField] GuardianData data;
		/// <summary>
		/// Rarity defaults to UR both here and in the constructor's optional argument.
		/// </summary>
		[SerializeField] RARITY rarity = RARITY.UR;
		[SerializeField] string name;

		#region[Constructor]
		public GuardianInformation(int _no, string _remarksFolder, GUARDIAN_TYPE _type, ELEMENT_TYPE _element, int _variationNo, RARITY rareList = RARITY.UR) {
			no = _no;
			remarksFolder = _remarksFolder;
			type = _type;
			elementType = _element;
			variationNo = _variationNo;
			rarity = rareList;
		}
		#endregion[Constructor]

		// コンディション
		// ガーディアンの識別No
		public int guardianNo { get { return no; } }

		public string contentsFolder { get { return remarksFolder; } }

		// 防御ガーディアンか？攻撃ガーディアンか？
		public GUARDIAN_TYPE guardianType {
			get {
				return type;
			}
		}
		// 	ガーディアンの属性
		public ELEMENT_TYPE element {
			get {
				return elementType;
			}
		}
		// 種類数
		public int variationNumber {
			get {
				return variationNo;
			}
		}
		public RARITY RareList
		{
			get {
				return rarity;
			}
		}

		// ステータス
		// 基礎値HP
		public int baseHP {
			get {
				return baseHp;
			}
		}
		// 基礎値ATK
		public int baseATK {
			get {
				return baseAtk;
			}
		}
		// 基礎値Run
		public float baseRUN {
			get {
				return baseRun;
			}
		}
		// 性格
		public PERSONALITY personarity {
			get {
				return personality;
			}
		}

		// 名前
		public string Name { get { return name; } set { name = value; } }

		// データ
		public GuardianData guardiaoData { get { return data; } set { data = value; } }

		/// <summary>
		/// _baseRun arrives as an int and is stored in a float field; personality becomes
		/// AGGRESSIVE when omitted.
		/// </summary>
		public void SetBaseParameter(int _baseHp, int _baseAtk, int _baseRun, PERSONALITY _personality = PERSONALITY.AGGRESSIVE) {
			baseHp = _baseHp;
			baseAtk = _baseAtk;
			baseRun = _baseRun;
			personality = _personality;
		}
	}
}
