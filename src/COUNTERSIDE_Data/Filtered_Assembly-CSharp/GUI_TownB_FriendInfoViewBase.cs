/*
 * Fills a friend or helper row from FriendData or HelperTroopsData. It sets the name, the time
 * since last login or creation, the level and the character view. The character view is created
 * from a prefab the first time CharacterView is read. Elapsed times are capped at 99 days and
 * suffixed with "前". The guild and class labels are cleared on every fill.
 */
using Share;
using System;
using UnityEngine;

public partial class GUI_TownB_FriendInfoViewBase : MonoBehaviour
{
	[SerializeField]
	private GameObject xCharacterViewPrefab;

	[SerializeField]
	private GameObject xTargetParent;

	[SerializeField]
	private UILabel yNameLabel;

	[SerializeField]
	private UILabel yInfoLabel;

	[SerializeField]
	private UILabel yTroopLeavelLabel;

	[SerializeField]
	private UILabel yGuildLabel;

	[SerializeField]
	private UILabel yKlassLabel;

	private FriendData xFriendData;

	private HelperTroopsData xHelperData;

	private GUI_TownB_UnitSimpleView mCharacterView;

	/// <summary>
	/// The upper limit for a displayed elapsed time. Anything longer is shown as 99 days.
	/// </summary>
	private TimeSpan tmMaxLastLoggedTime = new TimeSpan(99, 0, 0, 0);

	private string[] timeFormat = new string[]
	{
		"{0}日",
		"{1}時間",
		"{2}分",
		"{3}秒"
	};

	public string NameLabel
	{
		set
		{
			this.yNameLabel.text = value;
		}
	}

	public string InformationLabel
	{
		set
		{
			this.yInfoLabel.text = value;
		}
	}

	public int LevelLabel
	{
		set
		{
			this.yTroopLeavelLabel.text = value.ToString();
		}
	}

	public string GuildLabel
	{
		set
		{
			UILabel uilabel = this.yGuildLabel;
			string text;
			if (string.IsNullOrEmpty(value))
			{
				// An empty or null guild shows a fixed placeholder text. The two Set methods
				// always pass an empty string, so the placeholder appears there.
				text = "なし";
			}
			else
			{
				text = value;
			}
			uilabel.text = text;
		}
	}

	public string KlassLabel
	{
		set
		{
			this.yKlassLabel.text = value;
		}
	}

	public FriendData FriendData
	{
		get
		{
			return this.xFriendData;
		}
	}

	public HelperTroopsData HelperData
	{
		get
		{
			return this.xHelperData;
		}
	}

	public int SpriteDepth
	{
		set
		{
			// This adds to each sprite's depth rather than replacing it, so repeated sets
			// accumulate. A sprite at 3 becomes 13 after setting 10, and 23 after setting 10
			// again.
			this.SetSpriteDepth(value);
		}
	}

	private void SetupUnitSimpleview()
	{
		// The view is created under xTargetParent at three quarters of its size, with its depth
		// raised by 5.
		GameObject gameObject = NGUITools.AddChild(this.xTargetParent, this.xCharacterViewPrefab);
		gameObject.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
		this.mCharacterView = gameObject.GetComponent<GUI_TownB_UnitSimpleView>();
		this.mCharacterView.addDepth(5);
		this.mCharacterView.addButtonComponent();
		this.mCharacterView.ࡨ = GUIEnum.UnitSimpleViewType.helper;
		// The added UIDragScrollView passes drags on the character view on to the enclosing scroll
		// view.
		this.mCharacterView.gameObject.AddComponent<UIDragScrollView>();
	}

	public GUI_TownB_UnitSimpleView CharacterView
	{
		get
		{
			// The view is created lazily, so any first access, including from a Set method, builds
			// it.
			if (this.mCharacterView == null)
			{
				this.SetupUnitSimpleview();
			}
			return this.mCharacterView;
		}
	}

	public void SetFriendData(FriendData friendData)
	{
		this.xFriendData = friendData;
		this.NameLabel = friendData.Name;
		TimeSpan timeSpan = ShareTime.Now - friendData.LastLoginTime;
		// Worked example: a last login 120 days ago is shown as 99 days.
		if (timeSpan > this.tmMaxLastLoggedTime)
		{
			timeSpan = this.tmMaxLastLoggedTime;
		}
		this.InformationLabel = ShareUtils.ToTimeString(timeSpan, this.timeFormat) + "前";
		this.LevelLabel = friendData.UnitLevel;
		this.GuildLabel = string.Empty;
		this.KlassLabel = string.Empty;
		this.CharacterView.setDataFromTroopsInfo(friendData.TroopsData);
		// lvg is set to 0 for a confirmed friend and 1 otherwise.
		this.CharacterView.lvg = friendData.IsConfirm ? 0 : 1;
	}

	public void SetHelperData(HelperTroopsData helperData)
	{
		// The view type is reassigned on every helper fill.
		this.CharacterView.ࡨ = GUIEnum.UnitSimpleViewType.helper;
		this.xHelperData = helperData;
		this.NameLabel = helperData.HelperName;
		TimeSpan timeSpan = ShareTime.Now - helperData.CreationTime;
		if (timeSpan > this.tmMaxLastLoggedTime)
		{
			timeSpan = this.tmMaxLastLoggedTime;
		}
		this.InformationLabel = ShareUtils.ToTimeString(timeSpan, this.timeFormat) + "前";
		this.LevelLabel = helperData.AssistLv;
		this.GuildLabel = string.Empty;
		this.KlassLabel = string.Empty;
		this.CharacterView.setDataFromTroopsInfo(helperData.HelperTrpData);
	}

	private void SetSpriteDepth(int depth)
	{
		// Both depth methods work only under a child named "FriendInfoViewBasePrefab". If that
		// child is missing, they do nothing.
		Transform transform = base.transform.Find("FriendInfoViewBasePrefab");
		if (transform == null)
		{
			return;
		}
		UISprite[] componentsInChildren = transform.GetComponentsInChildren<UISprite>();
		foreach (UISprite uisprite in componentsInChildren)
		{
			uisprite.depth += depth;
		}
	}

	private void SetLabelDepth(int depth)
	{
		Transform transform = base.transform.Find("FriendInfoViewBasePrefab");
		if (transform == null)
		{
			return;
		}
		UILabel[] componentsInChildren = transform.GetComponentsInChildren<UILabel>();
		foreach (UILabel uilabel in componentsInChildren)
		{
			// Unlike SetSpriteDepth, this assigns the same absolute depth to every label.
			uilabel.depth = depth;
		}
	}
}
