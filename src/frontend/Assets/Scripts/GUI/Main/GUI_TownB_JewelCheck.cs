/*
 * Fetches the purchased and free jewel counts from the server, clamps each count and their total
 * to a configured range, and shows them with thousands separators. Setting either property stores
 * the raw value, updates its label and recomputes the total, so the total label always follows the
 * latest assignment.
 */
using UnityEngine;
using System;

using Share;

public partial class GUI_TownB_JewelCheck : GUI_TownB_Contents
{
	[SerializeField]
	private int mRoundDownNum = 0;
	private int mOriginalPurchased;
	private int mOriginalFree;
	[SerializeField]
	private int mMaxJewelNum = 999999;
	[SerializeField]
	private UILabel numPurchasedRN;
	[SerializeField]
	private UILabel numFreeRN;
	[SerializeField]
	private UILabel numTotalRN;

	// setter, getter
	public int purchased
	{
		get
		{
			return roundNum( mOriginalPurchased );
		}
		set
		{
			mOriginalPurchased = value;
			int temp = roundNum( value );
			numPurchasedRN.text = toThousandsSeparator( temp );
			updateTotal();
		}
	}
	public int free
	{
		get
		{
			return roundNum( mOriginalFree );
		}
		set
		{
			mOriginalFree = value;
			int temp = roundNum( value );
			numFreeRN.text = toThousandsSeparator( temp );
			updateTotal();
		}
	}

	// 表示
	public void showDisplay()
	{
		SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;

		ShareShop shareShop = ShareShop.Instance;
		shareShop.GetJewelDetailAsync( ( purchased_temp, free_temp, fcode, ecode ) =>
		{
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;

			// A charge-code error or a server error shows the alert and leaves the content
			// unopened.
			if( fcode != SERVER_CHARGE_CODE.OK || ecode != SERVER_CODE.OK )
			{
				GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
				alert.showServerCommonError( (int)fcode, ecode );
				return;
			}

			//---値を設定

			this.purchased	= purchased_temp;
			this.free		= free_temp;

			//---表示

			controller.Open( GUIEnum.MainContents.JewelCheck );
		} );
	}

	// 合計計算
	void updateTotal()
	{
		// Adds the two already clamped counts, then clamps the sum again; with the default maximum
		// of 999999, 999999 + 5 is shown as 999,999.
		int total = purchased + free;
		total = roundNum( total );
		numTotalRN.text = toThousandsSeparator( total );
	}

	// 切り捨て
	int roundNum( int num )
	{
		// Clamps rather than rounds: values below mRoundDownNum are raised to it and values above
		// mMaxJewelNum are lowered to it, so with the defaults 0 and 999999, -3 becomes 0.
		if( num < mRoundDownNum )
		{
			num = mRoundDownNum;
		}
		if( num > mMaxJewelNum )
		{
			num = mMaxJewelNum;
		}
		return num;
	}

	// 桁区切り（3桁ごとにコンマ付き）
	string toThousandsSeparator( int num )
	{
		// The format keeps at least one digit, so 0 prints as "0" and 1234567 as "1,234,567".
		return String.Format( "{0:#,##0}", num );
	}

	public override void setupLayout( GUI_TownB_ContentsLayout layout, UIPanel parent )
	{
		var thisWidget = this.GetComponent<UIWidget>();

		thisWidget.leftAnchor.target = parent.transform;
		thisWidget.rightAnchor.target = parent.transform;

		thisWidget.topAnchor.target = parent.transform;
	}


}
