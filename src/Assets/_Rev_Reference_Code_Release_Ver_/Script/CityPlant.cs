/*
 * Runs a research facility as a state machine over ProductMode. It keeps three things in step: the
 * mode, the active child of a lazily created work-effect group whose child index equals the mode
 * value, and the active index of a lazily created crystal. FactoryChildSetup takes the starting
 * mode from ShareFactoryDB plant data. While research runs, FactoryChildUpdate polls the end time
 * and reports completion online or offline. CompleteResearch, CloseResearchFindings and preview
 * taps through NextWroking advance the mode, and every change passes through the
 * CurrentProductMode setter.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Share;

/// <summary>
/// 街の施設 研究所
/// </summary>
public class CityPlant : CityFactoryBase
{
	/// <summary>
	/// 施設状態
	/// </summary>
	public enum ProductMode
	{
		/// <summary> 施設未解禁 </summary>
		None = -1,
		/// <summary> 通常状態 </summary>
		Nomal,
		/// <summary> 武器素材研究中 </summary>
		WeaponMaterial_Start,
		/// <summary> 武器素材研究終了 </summary>
		WeaponMaterial_End,
		/// <summary> 護衛獣研究中 </summary>
		Guardian_Start,
		/// <summary> 護衛獣研究終了 </summary>
		Guardian_End,
	}

	/// <summary>
	/// 施設モード
	/// </summary>
	private ProductMode mProductMode = ProductMode.None;
	/// <summary>
	/// Assigning the current value is ignored; any other value goes through ChangeProductMode,
	/// which also moves the work group and the crystal.
	/// </summary>
	public ProductMode CurrentProductMode
	{
		get { return mProductMode; }
		set
		{
			if (CurrentProductMode != value)
				ChangeProductMode(value);			
		}
	}

	/// <summary> プリアクティブ前のProductMode </summary>
	private ProductMode mProductBeforeMode = ProductMode.None;

	private CityCharGroup mPlantWarkingGroup;
	/// <summary>
	/// Created on first access; if CreateObject returns null, null is returned and creation is
	/// tried again on the next access.
	/// </summary>
	private CityCharGroup PlantWarkingGroup
	{
		get
		{
			if (mPlantWarkingGroup == null)
			{
				mPlantWarkingGroup = CreatePlantWarkingObjects();
			}

			return mPlantWarkingGroup;
		}
		
		set { mPlantWarkingGroup = value; }
	}

	private CityCrystal mCrystal;
	private CityCrystal Crystal
	{
		get
		{
			if (mCrystal == null)
			{
				mCrystal = CityCrystal.CreateInstance(gameObject);
			}

			return mCrystal;
		}

		set { mCrystal = value; }
	}
    /// <summary>
    /// Proxy for the crystal's active index: ChangeProductMode sets -1 for Nomal and None, 0 once
    /// research has started and assets are loaded, and 1 when research has ended.
    /// </summary>
    public int CrystalIndex { get { return Crystal.ActiveIndex; } private set { Crystal.ActiveIndex = value; } }

	/// <summary>
	/// ファクトリー処理
	/// </summary>
	public override void FactoryChildUpdate()
	{
		switch (CurrentProductMode)
		{
			case ProductMode.WeaponMaterial_Start:
			case ProductMode.Guardian_Start:
				CheckCompleteResearch();
				break;
		}
	}

	/// <summary>
	/// 工場のロード
	/// </summary>
	/// <returns>The init.</returns>
	public override IEnumerator FactoryInit(string[] prefabPaths = null)
	{
		FactoryType = Share.FACTORY_TYPE.PLANT;
		// The caller's prefabPaths argument is replaced by the five work effect paths.
		yield return StartCoroutine(base.FactoryInit(GetPlantWarkingPrefabPaths()));
	}

	public override void ChildInit()
	{
		base.ChildInit();

		// 研究完了エフェクト
		SpawnProductCompleteEffectObject();

		// 研究中オブジェクト生成と読み込み
		InitPlatnWoring();

		// クリスタル生成と状態切り替え
		int crystalIndex = 0;
		// CheckStartMode falls back to Nomal, never None, so the crystal starts at the plant
		// data's ProductionItemNo.
		if (CheckStartMode() != ProductMode.None)
			crystalIndex = ResearchCrystalIndex;
		InitCrystal(crystalIndex);
	}

	private void InitPlatnWoring()
	{
		PlantWarkingGroup.GroupInit(GetPlantWarkingPrefabPaths());

		if (PlantWarkingGroup.ChildCount > 0)
		{
			var validObjects = from a in PlantWarkingGroup.activeChildren where a != null select a;
			foreach (var obj in validObjects.ToArray())
				AddButtonList(obj);
		}
	}

	/// <summary>
	/// 施設オブジェクトの生成
	/// </summary>
	/// <returns>The plant warking objects.</returns>
	private CityCharGroup CreatePlantWarkingObjects()
	{
		//研究所の加工中グループ生成
		GameObject obj = CityCharBase.CreateObject("PlantWrorking", this.gameObject);
		if (obj != null)
		{
			var group = obj.AddComponent<CityCharGroup>();
			return group;
		}
		return null;
	}

	public string[] GetPlantWarkingPrefabPaths()
	{
		// One path per non-negative mode, numbered mode+1 in two digits: Nomal (0) gives _01 and
		// Guardian_End (4) gives _05, so the group's child index equals the mode value.
		var paths = from a in ShareUtils.GetEnumValues<ProductMode>() where (int)a >= 0 select "Maps/Effects/E_TM_Fctr_Work_" + string.Format("{0:D2}",((int)a + 1));
		return paths.ToArray();
	}

	private void SpawnProductCompleteEffectObject()
	{
		var obj = CityCharBase.CreateObject("LevelUp", this.transform);
		if (obj != null)
		{
			mProductCompleteEffectObj = obj.AddComponent<CityFactoryLevelUpEffect>(); //エフェクトの追加
			mProductCompleteEffectObj.SetEffectPath(GetLevelUpEffectPath(2));
			mProductCompleteEffectObj.RequestEnd = true; // 研究完了エフェクトルール
		}
	}

	public override string[] GetLevelUpPrefabNames()
	{
		var names = new List<string>();
		names.AddRange(base.GetLevelUpPrefabNames());
		// Adds the same path that SpawnProductCompleteEffectObject uses, so the completion effect
		// is listed with the base names.
		names.Add(GetLevelUpEffectPath(2));
		return names.ToArray();
	}
	protected CityFactoryLevelUpEffect mProductCompleteEffectObj;

	/// <summary>
	/// クリスタルモデ決定
	/// </summary>
	/// <param name="index">モード状態</param>
	private void InitCrystal(int index)
	{
		// A non-negative index initialises that crystal model; a negative one calls NextCristal
		// instead, which NextCrystal relies on.
		if (index >= 0)
		{
			Crystal.CrystalInit(index);
		}
		else
		{
			Crystal.NextCristal();
		}
	}

	public override void FactoryChildSetup()
	{
		// Clearing the field first makes the setter see a change, so ChangeProductMode runs even
		// when the server mode equals the previous one.
		mProductMode = ProductMode.None;
		CurrentProductMode = CheckStartMode();
	}

	/// <summary>
	/// 研究モード確認
	/// </summary>
	/// <returns>The start mode.</returns>
	private ProductMode CheckStartMode()
	{
		// サーバーから開始状態
		var factoryDB = ShareFactoryDB.Instance;
		var plantData = factoryDB.GetPlantData();
		var mode = ProductMode.Nomal;

		// 研究中
		if (plantData.IsProducing)
			mode = (plantData.IsSpecialProduction == false) ? ProductMode.WeaponMaterial_Start : ProductMode.Guardian_Start;

		// 研究終了
		if (plantData.IsProductionCompleted)
			mode = (plantData.IsSpecialProduction == false) ? ProductMode.WeaponMaterial_End : ProductMode.Guardian_End;

		// Completion is tested after producing, so a record flagged both ways yields an End mode;
		// IsSpecialProduction picks Guardian over WeaponMaterial.
		return mode;
	}

	/// <summary>
	/// ProductModeの切り替えの反映
	/// </summary>
	/// <param name="mode">Mode.</param>
	private void ChangeProductMode(ProductMode mode)
	{
		// The previous mode is kept for NextWroking, which uses it to alternate between the two
		// research kinds.
		mProductBeforeMode = CurrentProductMode;
		mProductMode = mode;
		// The child index mirrors the mode value, e.g. Guardian_Start (3) shows the fourth effect;
		// None sets -1.
		PlantWarkingGroup.ActiveIndex = (int)CurrentProductMode;

		if (CurrentProductMode == ProductMode.Guardian_Start || CurrentProductMode == ProductMode.WeaponMaterial_Start)
		{
			// The crystal is lit only after asset bundles finish loading; the coroutine runs on
			// the RexStayProc singleton, not on this object.
			SingletonMonoBehaviour<RexStayProc>.Instance.StartCoroutine(CrystalActiveCoroutine());
		}
		else
		{
			if (CurrentProductMode == ProductMode.Guardian_End || CurrentProductMode == ProductMode.WeaponMaterial_End)
			{
				CrystalIndex = 1;
				if (mProductCompleteEffectObj != null)
					mProductCompleteEffectObj.StartEffect();
			}
			else
			{
				CrystalIndex = -1;
			}
		}
	}

	/// <summary>
	/// 研究開始クリスタル生成
	/// </summary>
	/// <returns>The crystal active coroutine.</returns>
	private IEnumerator CrystalActiveCoroutine()
	{
		while (SingletonMonoBehaviour<RexAssetBundle>.Instance.IsLoading())
			yield return null;

		CrystalIndex = 0;
	}

	/// <summary>
	/// クリックアクション
	/// </summary>
	/// <param name="isPress">押下状態.trueで押している.</param>
	public override void OnPress(bool isPress)
	{
		base.OnPress(isPress);

		Crystal.OnFactiryPress(isPress);
	}

	/// <summary>
	/// クリックアクション 
	/// </summary>
	/// <returns></returns>
	public override bool ShortTouchedClick()
	{
		// Only in preview does a short tap step the states; otherwise false is returned and the
		// tap is not handled here.
		if (isPreview == true)
		{
			NextWroking();

			return true;
		}

		return false;
	}
	
	/// <summary>
	/// 研究開始
	/// </summary>
	public void StartResearch()
	{
		var factoryDB = ShareFactoryDB.Instance;
		Share.PlantData plantData = factoryDB.GetPlantData();

		// Forcing Nomal first sets CrystalIndex to -1 through ChangeProductMode, so the Nomal case
		// below always runs.
		if (CurrentProductMode != ProductMode.Nomal)
			CurrentProductMode = ProductMode.Nomal;

		switch (CurrentProductMode)
		{
			// 通常状態
			case ProductMode.Nomal:
			{
				//クリスタルを切り替え
				InitCrystal(ResearchCrystalIndex);

				if (plantData.IsSpecialProduction == false)
					CurrentProductMode = ProductMode.WeaponMaterial_Start;
				else
					CurrentProductMode = ProductMode.Guardian_Start;

				break;
			}
		}
	}
	
	private int ResearchCrystalIndex
	{
		get
		{
			var factoryDB = ShareFactoryDB.Instance;
			Share.PlantData plantData = factoryDB.GetPlantData();
			return plantData.ProductionItemNo;
		}
	}

	/// <summary>
	/// 研究終了を確認
	/// </summary>
	public void CompleteResearch()
    {
		switch (CurrentProductMode)
		{
			// 研究中
			case ProductMode.WeaponMaterial_Start:
			case ProductMode.Guardian_Start:
			{
                // The mode is read back from the group's index after Next, so mode and shown
                // effect stay in step; the setter then writes the same index again.
                PlantWarkingGroup.Next(true);
                CurrentProductMode = (ProductMode)PlantWarkingGroup.ActiveIndex;
                SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE_UI(57);
                break;
			}
		}
    }

    /// <summary>
    /// 研究結果を確認した
    /// </summary>
    public void CloseResearchFindings()
    {
		switch (CurrentProductMode)
		{
			// 研究終了
			case ProductMode.WeaponMaterial_End:
			case ProductMode.Guardian_End:
			{
				// Index 0 is Nomal, so the plant returns to idle and ChangeProductMode sets the
				// crystal index to -1.
				PlantWarkingGroup.ActiveIndex = 0;
                CurrentProductMode = (ProductMode)PlantWarkingGroup.ActiveIndex;
				break;
			}
		}
	}

	/// <summary>
	/// 研究の終了判定
	/// </summary>
	private void CheckCompleteResearch()
	{
		if (CheckResearchEndTime() == false)
			return;

		// Online, completion is recorded only if the town level-up check replies OK and
		// plantCrystal equals 2; offline it is recorded at once.
		if (RexOnlineProc.IsEnabled() == true)
		{
			// オンライン
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.CheckTownLevelUp((x) => { PlantResearchCompleteCallback(x); }));
		}
		else
		{
			// オフライン
			var factoryDB = ShareFactoryDB.Instance;
			factoryDB.NotifyCompletePlantResearch();
		}
	}

	private void PlantResearchCompleteCallback(SERVER_CODE code)
	{
		if (code == SERVER_CODE.OK && RS.Generic.Basic.plantCrystal == 2)
		{
			var factoryDB = ShareFactoryDB.Instance;
			factoryDB.NotifyCompletePlantResearch();
		}
	}

	/// <summary>
	/// 研究終了時間過ぎているか
	/// </summary>
	/// <returns><c>true</c>超えている, <c>false</c> そうでない</returns>
	bool CheckResearchEndTime()
	{
		var factoryDB = ShareFactoryDB.Instance;
		Share.PlantData plantData = factoryDB.GetPlantData();

		switch (CurrentProductMode)
		{
			case ProductMode.WeaponMaterial_Start:
			case ProductMode.Guardian_Start:
			{
				// データがなければ棄却する
				var hasResearch = (plantData.IsProducing == true || plantData.IsProductionCompleted == true);
				if (hasResearch)
				{
					var tutorial = ShareTutorial.NowInstance;
					// No research completes until the new-game tutorial has finished.
					if (tutorial.GetNewGameTutorialData().IsFinished == false)
						return false;

					System.DateTime now = ShareTime.Now;
					System.DateTime endTime = plantData.ProductionStartTime;
					// ProductionStartTime is treated as the end moment: with an end of 12:00:10
					// and now 12:00:00, 10 seconds remain and false is returned; at or past
					// 12:00:10 the result is true.
					TimeSpan remaining = endTime - now;

					if (remaining > TimeSpan.Zero)
						return false;

					return true;
				}
				break;
			}
		}

		return false;
	}

	/// <summary>
	/// 次の状態に切り替える
	/// </summary>
	private void NextWroking()
	{
		switch (CurrentProductMode)
		{
			// 通常状態
			case ProductMode.Nomal:
			{
				// From Nomal the research kind alternates: after Guardian_End it goes to index 1
				// (WeaponMaterial_Start), otherwise to index 3 (Guardian_Start).
				if (mProductBeforeMode == ProductMode.Guardian_End)
					PlantWarkingGroup.ActiveIndex = 1;
				else
					PlantWarkingGroup.ActiveIndex = 3;
				break;
			}
			// 武器素材研究中 & 護衛獣研究中
			case ProductMode.WeaponMaterial_Start:
			case ProductMode.Guardian_Start:
			{
				PlantWarkingGroup.Next(true);
				break;
			}
			// 武器素材研究終了
			case ProductMode.WeaponMaterial_End:
			// 護衛獣研究終了
			case ProductMode.Guardian_End:
			{
				PlantWarkingGroup.ActiveIndex = 0;
				break;
			}
		}

		mProductBeforeMode = CurrentProductMode;
		// The setter compares against the still-old mode, so ChangeProductMode runs with the group
		// index already moved above.
		CurrentProductMode = (ProductMode)PlantWarkingGroup.ActiveIndex;

		// For End modes the base class's level-up effect is also started, but only when the
		// completion effect object exists.
		if (CurrentProductMode == ProductMode.Guardian_End || CurrentProductMode == ProductMode.WeaponMaterial_End)
		{
			// 生産完了の反映エフェクト
			if (mProductCompleteEffectObj != null)
            {
				mProductCompleteEffectObj.StartEffect();
                _levelUpEffectObject.StartEffect();
            }
		}
		Debug.Log("Product Mode:" + CurrentProductMode + " / Crystal Index:" + CrystalIndex + " / Crystal Model Index:" + Crystal.Index);
	}

    /// <summary>
    /// クリスタルを切り替える
    /// </summary>
    public void NextCrystal()
    {
        // Does nothing in Nomal or None; otherwise the model is swapped through NextCristal and
        // the saved active index is written back.
        if (CrystalIndex == -1)
            return;

        int crystalIndex = CrystalIndex;
        if (crystalIndex == -1)
            return;

        InitCrystal(-1);
        CrystalIndex = crystalIndex;
        Debug.Log("Change Crystal Model Index:" + Crystal.Index);
    }
}
