/*
 * A town header that scales its container to the screen width. It shows a rank popup or a capacity
 * popup while the matching button is pressed, filling the popup's numbers each time it opens.
 * UpdateTapViewInfo refreshes only the popups that are currently open.
 */
using UnityEngine;

public partial class GUI_TownB_Header : MonoBehaviour
{
	#region editable properties
	
	[SerializeField]
	UIRoot _ui_root;

	[SerializeField]
	GUI_UIRootScale _ui_root_scale;

	[SerializeField]
	Transform _container;

	[SerializeField]
	GameObject _popup_rank;

	[SerializeField]
	GameObject _popup_capacity;

	public UILabel playerNameLabel;
	public UILabel populationLengthLabel;
	public UILabel goldLengthLabel;
	public UILabel jewelLengthLabel;
	public UILabel kingdomRankLabel;
	public UISprite kingdomRankProgressSprite;
	[SerializeField]
	UILabel _populaton_number;

	[SerializeField]
	UILabel _rank_number;

	[SerializeField]
	UILabel _citylevelup_timevalue;

	#endregion


	#region mono behaviour
	
	void Start()
	{
		FitScreenWidth();
	}
	
	#endregion
	
	
	void FitScreenWidth ()
	{
		// Subtracts a 30-unit margin. For example, a width of 1080 with adjustment 1 and a
		// manualWidth of 1050 gives a scale of 1.0.
		float currentScreenWidth = ((Screen.width * _ui_root.pixelSizeAdjustment) - 30f);
		float newScale = currentScreenWidth / _ui_root_scale.manualWidth;
		_container.localScale = new Vector3(newScale, newScale, 1f);
	}

	public void UpdateTapViewInfo()
	{
		if( _popup_rank.activeSelf )
		{
			UpdateFame();
		}

		if( _popup_capacity.activeSelf )
		{
			UpdatePopulation();
		}
	}

	/// <summary>
	/// Fills the population over the castle maximum, the label used by the rank popup. The "#,###0"
	/// format turns 12345 into "12,345" and 0 into "0".
	/// </summary>
	void UpdateFame()
	{
		var castle = ShareFactoryDB.Instance.GetCastleData();

		_populaton_number.text = string.Format("{0:#,###0}", SharePlayerDB.instance.GetPlayerData().population) + "/" + string.Format("{0:#,###0}", castle.maxPopulation);
		_populaton_number.AssumeNaturalSize();
	}

	/// <summary>
	/// Fills the castle rank over the maximum rank and the remaining time, the labels used by the
	/// capacity popup.
	/// </summary>
	void UpdatePopulation()
	{
		var player = SharePlayerDB.instance.GetPlayerData();
		var castle = ShareFactoryDB.Instance.GetCastleData();

		_rank_number.text = string.Format("{0:#,###0}", castle.Rank) + "/" + string.Format("{0:#,###0}", ShareFactoryDB.Instance.GetMaxCastleRank());

		_rank_number.AssumeNaturalSize();
		_citylevelup_timevalue.text = ShareUtils.ToTimeString(SharePlayerDB.instance.GetMaxPoputaionRemainingTime());
	}

	/// <summary>
	/// Each press refreshes the values before showing the popup; the matching release hides it.
	/// </summary>
	public void	OnPressRank()
	{
		UpdateFame();
		_popup_rank.SetActive(true);
	}
	
	public void	OnReleaseRank()
	{
		_popup_rank.SetActive(false);
	}

	public void	OnPressPopulation()
	{
		UpdatePopulation();
		_popup_capacity.SetActive(true);
	}
	
	public void	OnReleasePopulation()
	{
		_popup_capacity.SetActive(false);
	}
}
