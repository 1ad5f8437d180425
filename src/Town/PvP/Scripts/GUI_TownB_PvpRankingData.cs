/*
 * One row of the PvP ranking list. set shows the emphasis state, rank, leader troop icons with a
 * friend mark, battle power, player name and level. Two nested serializable parts own their own
 * widgets. Ranking turns the rank into a label and one of four background sprites. Troops fills
 * the slot, attack-type and element icons through the shared sprite-name lookup.
 */
using System;
using UnityEngine;
using Share;
using evrovel.unity;

public partial class GUI_TownB_PvpRankingData : MonoBehaviour {
	#region UnityInspector
	[SerializeField]
	/// <summary> ランキング表示. </summary>
	Ranking _ranking;
	[SerializeField]
	/// <summary> 部隊表示. </summary>
	Troops _troops;
	[SerializeField]
	/// <summary> 戦力. </summary>
	UILabel _power;
	[SerializeField]
	/// <summary> プレイヤー名. </summary>
	UILabel _playerName;
	[SerializeField]
	/// <summary> レベル. </summary>
	UILabel _level;
	[SerializeField]
	/// <summary> 強調時のボタン. </summary>
	UIButton _plusButton;
	#endregion

	UISprite __mySprite;

	/// <summary> スプライトコンポーネント. </summary>
	public UISprite _mySprite {
		get {
			// Cached after the first successful lookup; until one succeeds, every access retries
			// it.
			if (this.__mySprite == null) {
				this.__mySprite = this.GetComponent<UISprite>();
			}
			return this.__mySprite;
		}
	}

	bool __toggleState;
	/// <summary> 強調フラグ. </summary>
	public bool toggleState {
		get {
			return this.__toggleState;
		}
		set {
			this.__toggleState = value;
			// Emphasis switches between two window sprites and shows the plus button only while it
			// is on.
			this._mySprite.spriteName = "SliceWindow_" + (this.__toggleState ? "30" : "13");
			this._plusButton.gameObject.SetActive(this.__toggleState);
		}
	}

	#region public In Methods
	/// <summary> データセット. </summary>
	public void set(PvpRankingData data) {
		this.toggleState = data.viewFlag;
		this._ranking.ranking = data.rankingNo;
		// Friend status is looked up in the friend DB by the row's ID each time set runs.
		this._troops.set(data.leaderTroops, ShareFriendDB.Instance.IsFriend(data.Id));
		this._power.text = data.battlePoint.ToString();
		this._playerName.text = data.userName;
		this._level.text = data.userRank.ToString();
	}
	#endregion


	#region MonoBehaviour methods
	void Start() {

	}

	void Update() {

	}
	#endregion

	[Serializable]
	partial class Ranking {
		[SerializeField]
		UILabel _rankingLabel;
		[SerializeField]
		UISprite _bg;
		int __ranking;

		/// <summary> ランキング. </summary>
		public int ranking {
			get {
				return __ranking;
			}
			set {
				this.__ranking = value;
				this._rankingLabel.text = this.__ranking.ToString() + "位";
				string bgSprite = "Ranking_";
				// Ranks 1 to 3 get their own backgrounds; any other value, including 0 or a
				// negative one, uses 04.
				switch (this.__ranking) {
				case 1:
					this._bg.spriteName = bgSprite + "01";
					break;

				case 2:
					this._bg.spriteName = bgSprite + "02";
					break;
				case 3:
					this._bg.spriteName = bgSprite + "03";
					break;
				default:
					this._bg.spriteName = bgSprite + "04";
					break;
				}
			}
		}
	}

	[Serializable]
	partial class Troops {
		[SerializeField]
		UISprite _icon;
		[SerializeField]
		UISprite _attack;
		[SerializeField]
		UISprite _element;
		[SerializeField]
		UISprite _friend;
		bool __isFriend;
		public bool isFriend {
			get {
				return this.__isFriend;
			}
			set {
				this.__isFriend = value;
				this._friend.gameObject.SetActive(this.__isFriend);
			}
		}


		/// <summary> データセット. </summary>
		public void set(Share.TroopsInformation data, bool isFriend) {
			// With no leader troop, only the slot icon is cleared to "none"; the attack, element
			// and friend icons keep whatever they showed before.
			if (data == null) {
				this._icon.spriteName = "none";
				return;
			}

			var sprName = GUI_SpriteName.instance;
			this._icon	   .spriteName = sprName.GetTroopsSlotImage (data.ParamInfo.No);
			this._attack   .spriteName = sprName.GetAttackType		(data.ParamInfo.AttackIcon);
			this._element  .spriteName = sprName.GetElementType		(data.ParamInfo.Element);
			// The friend mark is updated only on this path, when data exists.
			this.isFriend = isFriend;
		}
	}
}
