/*
 * Drives the town's creation animations: weapon creation, troop combining and gacha results. The
 * weapon and troop methods turn the shared panel on when their animation starts and off when it
 * ends, then call the caller's onEnd. Gacha results are initialised at once and started after a
 * half-second coroutine delay, with ContinueGachaResult advancing them. The inspector test flags,
 * checked in OnValidate, start runs with random or fixed sample data.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using Share;

public class GUI_TownB_CreateAnimation : MonoBehaviour
{
		[ SerializeField ] bool								playWeaponTest;
		[ SerializeField ] bool								playTroopsTest;
		[ SerializeField ] bool								playGachaTest;
		[ SerializeField ] UIPanel							panel;
		[ SerializeField ] UIRoot							uiRoot;
		[ SerializeField ] GUI_TownB_WeaponCombineAnimation	weaponAnimation;
		[ SerializeField ] GUI_TownB_TroopsCombineAnimation	troopsAnimation;
		[ SerializeField ] GUI_TownB_TroopsCombineResult	troopsResult;
		[ SerializeField ] GUI_TownB_GachaResult			gachaResult;
		[ SerializeField ] GUI_TownB_Fade					fade;

		//--------------------------------------------
		// メソッド.
		//--------------------------------------------
		public GUI_TownB_GachaResult GetGachaResult()
		{
				return gachaResult;
		}

		public bool isGachaOpening
		{
				get { return gachaResult.isOpening; }
		}

		public void PlayWeaponCreate(Share.ItemMaterialParameterInformation[] materials, Share.WeaponParameterInformation weapon, Share.SUCCESS_GRADE grade, System.Action onEnd = null)
		{
				// The end callback wraps onEnd so the panel is hidden before the caller's handler
				// runs; a null onEnd just hides the panel.
				var endAct	= onEnd;
				weaponAnimation.Play(materials, weapon, grade, () => {
						// 開始時に処理.
						panel.gameObject.SetActive(true);
				}, () => {
						// 終了時に処理.
						panel.gameObject.SetActive(false);
						if (endAct != null) {
								endAct();
						}
				});
		}

		public void PlayTroopsCombine(TroopsData[] materials, TroopsData baseTroops, SUCCESS_GRADE grade, int mode, GUI_TownB_TroopsCombineResult.TroopsLevelUpData[] levelUpDatas, int variation, System.Action onEnd = null)
		{
				var endAct	= onEnd;
				troopsAnimation.Play(materials, baseTroops, grade, mode, levelUpDatas, variation, () => {
						// 開始時に処理.
						panel.gameObject.SetActive(true);
				}, () => {
						// 終了時に処理.
						panel.gameObject.SetActive(false);
						if (endAct != null) {
								endAct();
						}
				});
		}

		public void PlayTroopsCombineTest(System.Action onEnd = null)
		{
				var endAct	= onEnd;
				var datas		= new GUI_TownB_TroopsCombineResult.TroopsLevelUpData[] {
						new GUI_TownB_TroopsCombineResult.TroopsLevelUpData("1", "1", "10", "100", 500, 0, 1000),
						new GUI_TownB_TroopsCombineResult.TroopsLevelUpData("2", "1", "30", "110", 3000, 0, 3000),
						new GUI_TownB_TroopsCombineResult.TroopsLevelUpData("3", "1", "70", "120", 6000, 0, 6000),
						new GUI_TownB_TroopsCombineResult.TroopsLevelUpData("4", "1", "120", "130", 10000, 0, 10000),
						new GUI_TownB_TroopsCombineResult.TroopsLevelUpData("5", "1", "2000", "140", 20000, 15000, 20000),
				};
				// Base troops come from a second random batch, not from the materials array;
				// variation is drawn from 0 to 5 because the integer Range excludes its upper
				// bound.
				PlayTroopsCombine(GetRandomTroops(), GetRandomTroops().First(), ShareUtils.GetEnumAny<SUCCESS_GRADE>(), 0, datas, UnityEngine.Random.Range(0, 6), () => {
						playTroopsTest = false;
						if (endAct != null) {
								endAct();
						}
				});
		}

		public void PlayGachaResult(GACHA_TYPE type, TurnGachaData[] gachaDatas, ReceivedItemInformation[] items)
		{
				// Init runs now, but Play is deferred 0.5 seconds through Wait, so the panel is
				// already visible before the result starts playing.
				panel.gameObject.SetActive(true);
				gachaResult.Init(type, gachaDatas, items);
				StartCoroutine(Wait(gachaResult.Play, 0.5f));
		}

		public void ContinueGachaResult()
		{
				gachaResult.Continue();
		}

    /// <summary>
    /// Yields one WaitForSeconds, so action runs once after delay seconds of scaled time.
    /// </summary>
    IEnumerator Wait(System.Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    /// <summary>
    /// Unity calls OnValidate in the editor when inspector values change, so ticking a test flag
    /// starts that animation; the weapon and troop flags are cleared in their end callbacks.
    /// </summary>
    void OnValidate()
    {
        if (playWeaponTest) {
            PlayWeaponCreate(GetRandomMaterials(), GetRandomWeapon(), ShareUtils.GetEnumAny<SUCCESS_GRADE>(), () => {
                playWeaponTest	= false;
            });
        }
        if (playTroopsTest) {
            var list	= new GUI_TownB_TroopsCombineResult.TroopsLevelUpData[] {
                new GUI_TownB_TroopsCombineResult.TroopsLevelUpData("1", "1", "10", "100", 500, 0, 1000),
                new GUI_TownB_TroopsCombineResult.TroopsLevelUpData("2", "1", "30", "110", 3000, 0, 3000),
                new GUI_TownB_TroopsCombineResult.TroopsLevelUpData("3", "1", "70", "120", 6000, 0, 6000),
                new GUI_TownB_TroopsCombineResult.TroopsLevelUpData("4", "1", "120", "130", 10000, 0, 10000),
                new GUI_TownB_TroopsCombineResult.TroopsLevelUpData("5", "1", "2000", "140", 20000, 15000, 20000),
            };
            // Unlike PlayTroopsCombineTest, this run fixes grade SUPER and mode 1.
            PlayTroopsCombine(GetRandomTroops(), GetRandomTroops().First(), SUCCESS_GRADE.SUPER, 1, list, UnityEngine.Random.Range(0, 6), () => {
                playTroopsTest		= false;
            });
        }
        if (playGachaTest) {
            PlayGachaResult(GACHA_TYPE.RARE, GetRandomGachaData(), new ReceivedItemInformation[0]);
        }
    }

		Share.ItemMaterialParameterInformation[] GetRandomMaterials()
		{
				// Integer Random.Range excludes the upper bound: 1 to 6 materials, each with an id
				// from 101 to 350.
				int num		= UnityEngine.Random.Range(1, 7);
				var datas	= new ItemMaterialParameterInformation[num];
				for (int i=0; i<num; i++) {
						datas[i]	= new ItemMaterialParameterInformation(UnityEngine.Random.Range(101, 351), "wep" + i, "about" + i, RARITY.N, string.Empty);
				}
				return datas;
		}

		Share.WeaponParameterInformation GetRandomWeapon()
		{
				// Ids run from 11 to 20; the enum fields are picked by ShareUtils.GetEnumAny.
				var id		= 11 + UnityEngine.Random.Range(0, 10);
				var type	= ShareUtils.GetEnumAny<WEAPON_TYPE>();
				var rarity	= ShareUtils.GetEnumAny<RARITY>();
				var advantage	= ShareUtils.GetEnumAny<WEAPON_ADVANTAGE_TYPE>();
				var result	= ShareUtils.GetEnumAny<SUCCESS_GRADE>();
				return new WeaponParameterInformation(id, "Name", "About", type, rarity, advantage, result, 100, 0, 0, null);
		}

		TroopsData[] GetRandomTroops()
		{
				// Asks for 1 to 5 dummy troops.
				int num		= UnityEngine.Random.Range(1, 6);
				return ShareDummyData.GenDummyTroopsData(ShareDummyData.GenDummyTroopsInfos(), num);
		}

		TurnGachaData[] GetRandomGachaData()
		{
				// Builds 11 entries from GetAnyRareTroopsInfo(RARITY.N, RARITY.UR, true), each
				// flagged new when Range(0, 2) returns 1, about half the time.
				return Enumerable.Range(0, 11).Select((i) => {
						var troop	= ShareTroopsDB.inst.GetAnyRareTroopsInfo(RARITY.N, RARITY.UR, true);
						bool isNew = UnityEngine.Random.Range(0, 2) == 1;
						return new TurnGachaData(troop.ParamInfo.No, troop.ParamInfo.Rarity, isNew, 0);
				}).ToArray();
		}
}
