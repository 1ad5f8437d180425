/*
 * Routes production requests for weapons, guardians and weapon materials either to server
 * coroutines on RexOnlineProc or to an offline path that edits player, item and factory data
 * directly and calls the callback at once with OK codes. The online path is taken only when
 * RexOnlineProc.IsEnabled() is true, and for weapons and materials only outside the tutorial. The
 * offline weapon path deducts materials and gold without checking them, so CheckWeaponProduction
 * is the place those limits are tested. Production durations are built from lookup tables in the
 * CrystalData asset, by stat thresholds, skill type and rarity, and the min/max estimators combine
 * them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Share;
using evrovel;

// Share生産
public class ShareProduction
{
	/// <summary>
	/// Stays null until Instance is first read; after RemoveInstance the next read builds a fresh
	/// object.
	/// </summary>
	private static ShareProduction instance;
	public static ShareProduction Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new ShareProduction();
			}
			return instance;
		}
	}

	/// <summary>
	/// Drops the shared object so the next Instance access runs the private constructor again.
	/// </summary>
	public static void RemoveInstance()
	{
		instance = null;
	}

	private ShareProduction()
	{
		Awake();
	}

	private void Awake()
	{
		// do nothing.
	}

	//---武器---

	public void ProduceWeaponAsync(int recipeNo, Action<WeaponParameterInformation, SUCCESS_GRADE, SERVER_BARRACKS_CODE, SERVER_CODE> action)
	{
		// During the tutorial this always takes the offline branch, even when online is enabled.
		if (SingletonMonoBehaviour<RexStayProc>.Instance.IsTutorial == false
			&&RexOnlineProc.IsEnabled())
		{
			// オンライン
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.Product_ProduceWeapon(recipeNo, action));
		}
		else
		{
			// WeaponRecipe weaponMaterial の消費 加工（生産）に必要なものは weaponMaterialStore の消費と等価
			// Gold消費
			// MakeWeapon
			var db = SharePlayerDB.instance;
			var idb = ShareItemDB.Instance;
			var data = db.GetPlayerData();
			var weaponRecipePara = idb.GetWeaponRecipeInfoByNo(recipeNo);
			// Materials and gold are taken before the tutorial branch, so both branches pay the
			// recipe cost; no stock or gold check is done here.
			idb.useWeaponMaterialOfRecipe(recipeNo);
			data.SetGold(data.gold - weaponRecipePara.getPoint);
			var weaponNo = 0;
			var material = 0;
			Share.WeaponParameterInformation weaponPara;
			var success = new Share.SUCCESS_GRADE();
			var tutData = ShareTutorial.NowInstance.GetNewGameTutorialData();
			// While the new-game tutorial is unfinished, the weapon comes from TutorialData and
			// its grade is that weapon's own successGrade; the material out value is not used
			// afterwards.
			if (tutData.IsFinished == false) {
				weaponNo = TutorialData.GetTutorialWeaponNo(out material);
				weaponPara = ShareItemDB.Instance.GetWeaponParamInfoByNo(weaponNo);
				success = weaponPara.successGrade;
				action(weaponPara, success, Share.SERVER_BARRACKS_CODE.OK, Share.SERVER_CODE.OK);
			}
			else {
				// After the tutorial, the weapon number is the recipe number itself and the grade
				// is whatever ShareUtils.GetEnumAny returns.
				weaponNo = recipeNo;
				weaponPara = ShareItemDB.Instance.GetWeaponParamInfoByNo(weaponNo);
				success = ShareUtils.GetEnumAny<SUCCESS_GRADE>( );
				action(weaponPara, success, Share.SERVER_BARRACKS_CODE.OK, Share.SERVER_CODE.OK);
			}
		}
	}

	/// <summary>
	/// Checks run in order (recipe and level, materials, gold) and the first failure is returned;
	/// shortOfGold stays 0 unless the gold step is reached. Example: cost 500 and gold 320 give
	/// shortOfGold 180 and LACK_GOLD, while gold 600 gives -100 and OK.
	/// </summary>
	public SERVER_BARRACKS_CODE CheckWeaponProduction(int recipeNo, out int shortOfGold)
	{
		shortOfGold = 0;

		var barracksData = ShareFactoryDB.Instance.GetBarracksData();
		var idb = ShareItemDB.Instance;

		var recipe = idb.GetWeaponRecipeInfoByNo(recipeNo);

		//バラックスのLVで製造可能なレシピを持っているか
		if (recipe == null || barracksData.Level < recipe.Max)
		{
			// Fails when the recipe number is unknown or the barracks Level is below the recipe's
			// Max value.
			return SERVER_BARRACKS_CODE.GEN_WEAPON_NO_RECIPE;
		}

		//マテリアル足りてるか
		var materialNos = recipe.usedMaterialNos;
		// Counts how many of each material the recipe uses, skipping numbers of 0 or below.
		// Example: {3,3,0,7} becomes {3:2, 7:1}.
		var i = materialNos
			.Where(a => a > 0)
			.Distinct()
			.ToDictionary(a => a, a => materialNos.Where(b => b == a).Count());

		// Short if any stored holdCount is below the count required for that material number.
		bool isLack = i.Any(a => idb.GetWeaponMaterialStoreByNo(a.Key).holdCount < a.Value);
		if (isLack)
		{
			return SERVER_BARRACKS_CODE.GEN_WEAPON_LACK_MATERIAL;
		}

		//お金足りてるか
		shortOfGold = recipe.getPoint - SharePlayerDB.instance.GetPlayerData().gold;
		if(shortOfGold > 0)
		{
			return SERVER_BARRACKS_CODE.GEN_WEAPON_LACK_GOLD;
		}

		return SERVER_BARRACKS_CODE.OK;
	}

	public SERVER_BARRACKS_CODE CheckWeaponProduction(int recipeNo )
	{
		int temp;
		// Same checks with the gold shortfall discarded.
		return CheckWeaponProduction(recipeNo, out temp);
	}

	//---守護者---
	public void StartGuardianProductionAsync(int crystalNo, Action<SERVER_PLANT_CODE, SERVER_CODE> action)
	{
		// Looked up before the branch but only read by the offline path.
		var cristalPara = ShareItemDB.Instance.GetCrystalInfoByUid(crystalNo);
		// オンライン
		if (RexOnlineProc.IsEnabled() )
		{
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.PlantProduction_Defence(crystalNo, action));
		}
		// オフライン
		else
		{
			// Completion is now plus the crystal's normalSuccessProductTimeEx span, and true is
			// passed to StartProduction; the weapon-material path uses almostSuccessProductTimeEx
			// and false instead.
			var completeDateTime = ShareTime.Now + cristalPara.normalSuccessProductTimeEx.spanTime;
			var productTime = cristalPara.normalSuccessProductTimeEx.spanTime;
			var plantData = ShareFactoryDB.Instance.GetPlantData();
			plantData.StartProduction(
				cristalPara.guardian,
				cristalPara.productCategory,
				true,
				productTime,
				completeDateTime
				);
			// Listeners are notified after the plant state is set and before the callback runs.
			ShareFactoryDB.Instance.NotifyStartPlantResearch();
			action(Share.SERVER_PLANT_CODE.OK, Share.SERVER_CODE.OK);
		}
	}

	public void GetProductedGuardianAsync(Action<GuardianData, SERVER_PLANT_CODE, SERVER_CODE> action)
	{
		// オンライン
		if (RexOnlineProc.IsEnabled())
		{
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.Product_GetProductedGuardian(action));
		}
		// オフライン
		else
		{
			var plantData = ShareFactoryDB.Instance.GetPlantData();
			// Builds the guardian from the plant's ProductionItemNo using base HP/ATK/RUN, an
			// empty four-slot skill array, a NewRand adjustment and slot 0; plant data is not
			// cleared here.
			var guardianInfo = ShareDefenseDB.ins.GetGuardianInfoByNo(plantData.ProductionItemNo);
			var param = new GuardianParameterInformation(guardianInfo.element, guardianInfo.baseHP, guardianInfo.baseATK, guardianInfo.baseRUN, guardianInfo.personarity, false, new int[4], GuardianAdjustmentInformation.NewRand(), GUARDIAN_TYPE.GP);
			var slotNo = 0;
			var data = new GuardianData(slotNo, guardianInfo.guardianNo, param);

			action(data, SERVER_PLANT_CODE.OK, SERVER_CODE.OK);
		}
	}

	/// <summary>
	/// For each stat, keeps the smallest MinValue across the param entries, and keeps the smallest
	/// SkillNum, then sums their table times. Empty arrays leave that value at 0.
	/// </summary>
	public TimeSpan GetMinGuardianProductTimeByCrystalNo(int crystalNo, int crystalCount)
	{
		var me = ShareProduction.Instance;
		var min = TimeSpan.Zero;

		var hp1 = 0;
		var attack1 = 0;
		var rate1 = 0f;
		var skillCount1 = 0;

		var guardianParam = CrystalData.GetGuadianParamByCrystalNo(crystalNo, crystalCount);
		if (guardianParam == null)
		{
			// 最小
			min = me.SumGuradianProductTime(hp1, attack1, rate1, null);
			return min;
		}

		for (var i = 0; i < guardianParam.VitarityParams.Length; i++)
		{
			var param = guardianParam.VitarityParams[i];
			// The i == 0 test seeds from the first entry so the starting 0 never wins the
			// comparison.
			if (i == 0 || hp1 > param.MinValue) hp1 = param.MinValue;
		}

		for (var i = 0; i < guardianParam.AttackParams.Length; i++)
		{
			var param = guardianParam.AttackParams[i];
			if (i == 0 || attack1 > param.MinValue) attack1 = param.MinValue;
		}

		for (var i = 0; i < guardianParam.MoveSpeedParams.Length; i++)
		{
			var param = guardianParam.MoveSpeedParams[i];
			if (i == 0 || rate1 > param.MinValue) rate1 = param.MinValue;
		}

		for (var i = 0; i < guardianParam.SkillParams.Length; i++)
		{
			var param = guardianParam.SkillParams[i];
			if (i == 0 || skillCount1 > param.SkillNum) skillCount1 = param.SkillNum;
		}

		min = me.SumGuradianProductTime(hp1, attack1, rate1, null);
		min += me.GetGuradianProductTimeBySkillCount(skillCount1, false);

		return min;
	}

	public TimeSpan GetMaxGuardianProductTimeByCrystalNo(int guardianNo, int crystalCount)
	{
		var me = ShareProduction.Instance;
		var max = TimeSpan.Zero;

		var hp2 = 0;
		var attack2 = 0;
		var rate2 = 0f;
		var skillCount2 = 0;

		// The guardianNo argument is passed here as the crystal number, and in the fallback below
		// it is used as the guardian number in ShareDefenseDB.
		var guardianParam = CrystalData.GetGuadianParamByCrystalNo(guardianNo, crystalCount);
		if (guardianParam == null)
		{
			// 最大
			var db = ShareDefenseDB.ins;
			var info = db.GetGuardianInfoByNo(guardianNo);
			hp2 = info.baseHP;
			attack2 = info.baseATK;
			rate2 = info.baseRUN;
			// Four skills, one for each skill slot, drawn from the slowest skill types.
			skillCount2 = 4;
			max = me.SumGuradianProductTime(hp2, attack2, rate2, null);
			max += me.GetGuradianProductTimeBySkillCount(skillCount2, true);
			return max;
		}

		for (var i = 0; i < guardianParam.VitarityParams.Length; i++)
		{
			var param = guardianParam.VitarityParams[i];
			// Mirrors the min version but keeps the largest MaxValue and SkillNum instead.
			if (i == 0 || hp2 < param.MaxValue) hp2 = param.MaxValue;
		}

		for (var i = 0; i < guardianParam.AttackParams.Length; i++)
		{
			var param = guardianParam.AttackParams[i];
			if (i == 0 || attack2 < param.MaxValue) attack2 = param.MaxValue;
		}

		for (var i = 0; i < guardianParam.MoveSpeedParams.Length; i++)
		{
			var param = guardianParam.MoveSpeedParams[i];
			if (i == 0 || rate2 < param.MaxValue) rate2 = param.MaxValue;
		}

		for (var i = 0; i < guardianParam.SkillParams.Length; i++)
		{
			var param = guardianParam.SkillParams[i];
			if (i == 0 || skillCount2 < param.SkillNum) skillCount2 = param.SkillNum;
		}

		max = me.SumGuradianProductTime(hp2, attack2, rate2, null);
		max += me.GetGuradianProductTimeBySkillCount(skillCount2, true);

		return max;
	}

	/// <summary>
	/// Sorts every skill type by its table time, slowest first, reverses the list for the minimum,
	/// and sums the first skillCount types. Example: times A 30, B 10, C 20 min with skillCount 2
	/// give A+C = 50 for max and B+C = 30 for min.
	/// </summary>
	public TimeSpan GetGuradianProductTimeBySkillCount(int skillCount, bool isMax)
	{
		if (skillCount <= 0)
		{
			return TimeSpan.Zero;
		}

		var me = ShareProduction.Instance;

		var skillTypes = ShareUtils.GetEnumValues<GUARDIAN_SKILL_TYPE>().ToList();
		// The comparer never returns 0, so types with equal times may come out in either order.
		skillTypes.Sort((x, y) =>
		{
			if (me.GetGuradianProductTimeBySkillType(x) > me.GetGuradianProductTimeBySkillType(y))
			{
				return -1;
			}
			return 1;
		});

		if (isMax == false)
		{
			skillTypes.Reverse();
		}

		var targets = new List<GUARDIAN_SKILL_TYPE>();

		// 重複は無く・上限数入っているため 足すだけでいい
		for (var i = 0; i < skillCount && i < skillTypes.Count; i++)
		{
			targets.Add(skillTypes[i]);
		}
		return me.SumGuradianProductTimeBySkillTypes(targets);
	}

	public TimeSpan SumGuradianProductTime(GuardianData data)
	{
		var d = data;
		if (d == null) return TimeSpan.Zero;
		// Passes BaseHp, BaseAtk and BaseDef as the hp, attack and rate inputs, plus the skill
		// numbers from slots 0 to 3.
		return SumGuradianProductTime(d.ParamInfo.BaseHp, d.ParamInfo.BaseAtk, d.ParamInfo.BaseDef, Enumerable.Range(0, 4).Select(i => d.ParamInfo.GetSkillNo(i)).ToArray());
	}

	public TimeSpan SumGuradianProductTime(int hp, int pa, float rate, int[] skillNos)
	{
		// The total is the HP, attack and move-speed table times plus the time for each skill.
		var sum = TimeSpan.Zero;
		sum += GetGuradianProductTimeByHp(hp);
		sum += GetGuradianProductTimeByAttack(pa);
		sum += GetGuradianProductTimeByMoveSpeed(rate);
		sum += SumGuradianProductTimeBySkillNos(skillNos);
		return sum;
	}

	/// <summary>
	/// Walks the entries in array order and stops at the first Key above hp, keeping the Value of
	/// the last Key passed, so keys are expected in ascending order. Example:
	/// (0,10),(100,20),(300,40) give 20 minutes for hp 150 and 0 if hp is below the first key.
	/// </summary>
	public TimeSpan GetGuradianProductTimeByHp(int hp)
	{
		var minute = 0;
		var crystalData = CrystalData.LoadAsset();
		var crystalDatas = (crystalData != null)? crystalData.VitarityProductTimeParams : null;
		if (crystalDatas != null)
		{
			for (int i = 0; i < crystalDatas.Length; i++)
			{
				var kvp = crystalDatas[i];
				if (hp < kvp.Key) break;
				minute = kvp.Value;
			}
		}
		return TimeSpan.FromMinutes(minute);
	}

	/// <summary>
	/// Same step lookup as for HP, using the attack table.
	/// </summary>
	public TimeSpan GetGuradianProductTimeByAttack(int pa)
	{
		var minute = 0;
		var crystalData = CrystalData.LoadAsset();
		var crystalDatas = (crystalData != null) ? crystalData.AttackProductTimeParams : null;
		if (crystalDatas != null)
		{
			for (int i = 0; i < crystalDatas.Length; i++)
			{
				var kvp = crystalDatas[i];
				if (pa < kvp.Key) break;
				minute = kvp.Value;
			}
		}
		return TimeSpan.FromMinutes(minute);
	}

	/// <summary>
	/// Same step lookup using a float comparison against the move-speed table.
	/// </summary>
	public TimeSpan GetGuradianProductTimeByMoveSpeed(float rate)
	{
		var minute = 0;
		var crystalData = CrystalData.LoadAsset();
		var crystalDatas = (crystalData != null) ? crystalData.MoveSpeedProductTimeParams : null;
		if (crystalDatas != null)
		{
			for (int i = 0; i < crystalDatas.Length; i++)
			{
				var kvp = crystalDatas[i];
				if (rate < kvp.Key) break;
				minute = kvp.Value;
			}
		}
		return TimeSpan.FromMinutes(minute);
	}

	public TimeSpan SumGuradianProductTimeBySkillNos(int[] skillNos)
	{
		if (skillNos == null)
		{
			return TimeSpan.Zero;
		}

		var db = ShareSkillDB.Instance;
		var list = new List<GUARDIAN_SKILL_TYPE>();
		// Skill numbers of 0 or below are empty slots; repeated skill types are counted once for
		// each occurrence.
		foreach (var param in skillNos.Where(no => no > 0).Select(a => db.GetGuardianParamInfoByNo(a)).ToArray())
		{
			list.Add(param.SkillType);
		}

		return SumGuradianProductTimeBySkillTypes(list);
	}

	public TimeSpan SumGuradianProductTimeBySkillTypes(List<GUARDIAN_SKILL_TYPE> types)
	{
		// Entries whose time is zero or negative add nothing.
		if (types == null) return TimeSpan.Zero;

		var sum = TimeSpan.Zero;
		foreach (var type in types)
		{
			var t = GetGuradianProductTimeBySkillType(type);
			if (t > TimeSpan.Zero)
			{
				sum += t;
			}
		}
		return sum;
	}

	public TimeSpan GetGuradianProductTimeBySkillType(GUARDIAN_SKILL_TYPE skillType)
	{
		var type = skillType;
		var crystalData = CrystalData.LoadAsset();
		// Takes the first entry with a matching type; a type with no entry costs zero time.
		var item = (crystalData != null) ? crystalData.SkillTypeProductTimeParams.FirstOrDefault(a => a.Key == type) : null;
		var time = (item != null) ? TimeSpan.FromMinutes(item.Value) : TimeSpan.Zero;
		return time;
	}

	//---ウェポンマテリアル---

	public void StartWeaponMaterialsProductionAsync(int crystalNo, Action<SERVER_PLANT_CODE, SERVER_CODE> action)
	{
		// オンライン
		if (!SingletonMonoBehaviour<RexStayProc>.Instance.IsTutorial && RexOnlineProc.IsEnabled())
		{
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.PlantProduction(crystalNo, action));
		}
		// オフライン
		else
		{
			var plantData = ShareFactoryDB.Instance.GetPlantData();
			var cristalPara = ShareItemDB.Instance.GetCrystalInfoByUid(crystalNo);
			// The duration is also the remaining time that PlantEndUsingJewelAsync later turns
			// into a jewel cost.
			var productTime = cristalPara.almostSuccessProductTimeEx.spanTime;
			var completeDateTime = ShareTime.Now + productTime;
			plantData.StartProduction(
				cristalPara.guardian,
				cristalPara.productCategory,
				false,
				productTime,
				completeDateTime
				);
			ShareFactoryDB.Instance.NotifyStartPlantResearch();
			action(Share.SERVER_PLANT_CODE.OK, Share.SERVER_CODE.OK);
		}
	}

	public void PlantEndUsingJewelAsync(Action<Share.SERVER_PLANT_CODE, Share.SERVER_CODE> action)
	{
		// オンライン
		if (!SingletonMonoBehaviour<RexStayProc>.Instance.IsTutorial && RexOnlineProc.IsEnabled())
		{
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.PlantProductionSkip(action));
		}
		// オフライン
		else
		{
			var player = SharePlayerDB.instance.GetPlayerData();
			var plantData = ShareFactoryDB.Instance.GetPlantData();
			// The jewel cost comes from the time still remaining, so it must be read before
			// CompleteProduction ends the production.
			var requireJewel = ShareShop.Instance.GetProductCompleteRequireJewel(plantData.ProductionRemainingTime);
			player.SetJewel(player.jewel - requireJewel);
			plantData.CompleteProduction();
			ShareFactoryDB.Instance.NotifyCompletePlantResearch();
			action(Share.SERVER_PLANT_CODE.OK, Share.SERVER_CODE.OK);
		}
	}

	public void GetProductedWeaponMaterialsAsync(Action<Pair<int, int>[], SERVER_PLANT_CODE, SERVER_CODE> action)
	{
		// オンライン
		if (!SingletonMonoBehaviour<RexStayProc>.Instance.IsTutorial && RexOnlineProc.IsEnabled())
		{
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.Product_GetProductedWeaponMaterials(action));
		}
		// オフライン
		else
		{
			var plantData = ShareFactoryDB.Instance.GetPlantData();
			var crystalNo = plantData.ProductionItemNo;
			// ProductionCount is used here as the search mode id for the material-count table.
			var searchModeId = plantData.ProductionCount;
			var counts = new Dictionary<int, int>();



			var param = CrystalData.SafeGetWeaponMaterialCountParam(searchModeId);
			if (param != null)
			{
				var count = param.Count;
				var reverse = false;
				// Collapses the returned numbers into counts. Example: {5,5,9} becomes {5:2, 9:1}.
				var noList = ShareItemDB.Instance.GetWeaponMaterialNosInRateParamList(crystalNo, searchModeId, count, reverse).ToArray();
				foreach (var no in noList)
				{
					if (counts.ContainsKey(no) == false)
					{
						counts.Add(no, 1);
					}
					else
					{
						counts[no]++;
					}
				}
			}

			// When nothing was produced, picks 2 to 9 material infos, since the integer
			// Random.Range excludes its upper bound, each with a count from 1 to 99.
			if (counts.Count == 0)
			{
				// 素材ヒットしないクリスタルが出来たら
				// こっち流す
				var test = ShareUtils.GetAnyRandom(ShareItemDB.Instance.GetWeaponMaterialParamInfos(), UnityEngine.Random.Range(2, 10), false);
				foreach (var info in test)
				{
					counts.Add(info.id, UnityEngine.Random.Range(1, 100));
				}
			
			}


			

			// 素材Noと数を
			var result = counts.Select(a => Pair.New(a.Key, a.Value)).ToArray();

			action(result, SERVER_PLANT_CODE.OK, SERVER_CODE.OK);
		}
	}

	/// <summary>
	/// With a count param, sums the material list fetched with reverse set to true, while the max
	/// version passes false. Without one, charges the N-rarity time max(1, seachModeId) times; for
	/// example, 3 gives three N times.
	/// </summary>
	public TimeSpan GetMinWeaponMaterialProductTimeByCrystalNo(int crystalNo, int seachModeId)
	{
		var idb = ShareItemDB.Instance;

		var sum = TimeSpan.Zero;
		var count = 0;

		var param = CrystalData.SafeGetWeaponMaterialCountParam(seachModeId);
		if (param != null)
		{
			count = param.Count;
			var noList = idb.GetWeaponMaterialNosInRateParamList(crystalNo, seachModeId, count, true);
			sum = SumWeaponMaterialProductTime(noList);
		}
		else
		{
			count = Mathf.Max(1, seachModeId);
			for (var i = 0; i < count; i++)
			{
				sum += GetProductTimeByRarity(RARITY.N);
			}
		}

		return sum;
	}

	public TimeSpan GetMaxWeaponMaterialProductTimeByCrystalNo(int crystalNo, int seachModeId)
	{
		var idb = ShareItemDB.Instance;

		var sum = TimeSpan.Zero;
		var count = 0;

		var param = CrystalData.SafeGetWeaponMaterialCountParam(seachModeId);
		if (param != null)
		{
			count = param.Count;
			var noList = idb.GetWeaponMaterialNosInRateParamList(crystalNo, seachModeId, count, false);
			sum = SumWeaponMaterialProductTime(noList);
		}
		else
		{
			count = Mathf.Max(1, seachModeId);
			for (var i = 0; i < count; i++)
			{
				// The fallback for the maximum charges UR-rarity time instead of N.
				sum += GetProductTimeByRarity(RARITY.UR);
			}
		}

		return sum;
	}

	public TimeSpan SumWeaponMaterialProductTime(int[] noList)
	{
		if (noList == null)
		{
			return TimeSpan.Zero;
		}

		var idb = ShareItemDB.Instance;
		// Material numbers of 0 or below are dropped before the info lookup.
		return SumWeaponMaterialProductTime(noList.Where(no => no > 0).Select(no => idb.GetWeaponMaterialInfoByNo(no)).ToArray());
	}

	public TimeSpan SumWeaponMaterialProductTime(ItemMaterialParameterInformation[] datas)
	{
		if (datas == null)
		{
			return TimeSpan.Zero;
		}

		var sum = TimeSpan.Zero;
		// Infos with an id of 0 or below, and rarities with no positive time, add nothing.
		foreach (var itemMaterialInfo in datas.Where(info => info.id > 0))
		{
			var t = GetProductTimeByRarity(itemMaterialInfo.rarity);
			if (t > TimeSpan.Zero)
			{
				sum += t;
			}
		}
		return sum;
	}

	public TimeSpan GetProductTimeByRarity(RARITY rarity)
	{
		var target = rarity;
		var crystalData = CrystalData.LoadAsset();
		// Takes the first entry for the rarity; a rarity missing from the table costs zero time.
		var item = (crystalData != null) ? crystalData.RarityProductTimeParams.FirstOrDefault(a => a.Key == target) : null;
		var time = (item != null) ? TimeSpan.FromMinutes(item.Value) : TimeSpan.Zero;
		return time;
	}
}
