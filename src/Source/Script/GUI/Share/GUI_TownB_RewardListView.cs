/*
 * Keeps a fixed row of six reward cells. Awake clears the grid and clones the mRewardItem template
 * six times into it, and set fills those cells from a reward array. Both properties store their
 * value and immediately push it into their label.
 */
using System;
using UnityEngine;

//! @brief ランキングとかで使うリワード。6つ分
public partial class GUI_TownB_RewardListView : MonoBehaviour
{
	#region メンバ
	#region プロパティ
	//! 現在スコア表示の有効性
	public bool currentScoreLabelActive
	{
		get { return m_CurrnetScoreLabelActive; }
		set
		{
			m_CurrnetScoreLabelActive = value;
			// Label visibility follows the stored flag on every assignment.
			mCurrentSocringStatusLabel.gameObject.SetActive( m_CurrnetScoreLabelActive );
		}
	}

	public int targetScoreLabelText
	{
		get { return m_TargetScoreLabel; }
		set
		{
			m_TargetScoreLabel = value;
			// For example, 25000 is shown as "25,000～".
			mTargetSocringLabel.text = m_TargetScoreLabel.ToString( "#,###0" ) + "～";
		}
	}
	#endregion

	#region フィールド
	// インスペクタ設定
	[SerializeField]
	private UIGrid				mRewardLineGrid;
	[SerializeField]
	private GUI_TownB_RewardItem	mRewardItem;
	[SerializeField]
	private UILabel				mCurrentSocringStatusLabel;
	[SerializeField]
	private UILabel				mTargetSocringLabel;
	private bool				m_CurrnetScoreLabelActive;
	private int					m_TargetScoreLabel;

	// Manage
	[NonSerialized]
	private	GUI_TownB_RewardItem[]	mItems	= null;
	#endregion

	#region メソッド
	//! 報酬アイテムの情報を表示する
	public void set( Share.PvpRewardItem[] inItemArray )
	{
		const int _length = 6;

		for( int i = 0 ; i < _length ; ++i )
		{
			// Short arrays and null entries blank the remaining cells, so no cell keeps data from
			// a previous fill.
			if( i < inItemArray.Length && null != inItemArray[ i ] )
			{
				mItems[ i ].setRewardItem( inItemArray[ i ] );
			}
			else
			{
				mItems[ i ].setEmpty();
			}
		}
	}
	#endregion

	#region Unity
	void Awake()
	{
		// set indexes mItems, so the cells must be created here before any set call.
		setupItemView();
	}
	#endregion

	#region メソッド(Private)

	//! アイテムを生成
	void setupItemView()
	{
		//----- 子要素削除 -----
		evrovel.unity.Utils.DestroyAllChildren( mRewardLineGrid );

		//----- ListView -----

		const int LENGTH = 6;
		this.mItems	= new GUI_TownB_RewardItem[ LENGTH ];

		
		for( int i = 0 ; i < LENGTH ; ++i ) 
		{
			// Each cell is a child of the grid cloned from the template and named with its index,
			// e.g. "0_" followed by the template name.
			GUI_TownB_RewardItem cell		= NGUITools.AddChild( mRewardLineGrid.gameObject, mRewardItem.gameObject ).GetComponent<GUI_TownB_RewardItem>();
			cell.name						= i + "_" + mRewardItem.name;
			this.mItems[ i ]				= cell;
		}

		// Lays out the new children in grid order.
		mRewardLineGrid.Reposition();
	}
	#endregion
	#endregion
}
