/*
 * Finishes a cleared battle. ShowBattleResult turns the end-of-battle response and the picked-up
 * drops into a ShareBattleResult for the result screen, and OnCompleteResult moves to FriendPoint
 * once that screen closes. ShowFriendPoint then either returns to town or opens a friend window
 * for the helper, and each button handler hides its window and returns to town.
 */
using System.Collections.Generic;
using Share;

/// <summary>
/// スワイプバトル用クラス
/// クエストクリア後のリザルト画面と、助っ人のフレンド登録を扱う
/// </summary>
public partial class SwipeBattle
{
	/// <summary>
	/// 終了通信の応答と拾ったドロップから戦闘結果を作り、リザルト画面に出す
	/// </summary>
	private void ShowBattleResult(BattleEndResult endResult)
	{
		ShareBattleResult result = new ShareBattleResult();
		result.totalKingdomExp = endResult.exp;
		result.kingdomRank = endResult.rank;
		result.zeny = endResult.gold;

		// ユニットスロットごとの経験値とレベル (助っ人や応答にない部隊は空)
		result.troopResults = new ShareBattleResult.TroopsResult[GUI_Battle.unitSlots.Length];
		for (int i = 0; i < result.troopResults.Length; i++)
		{
			// Slot i maps to PlayerData[i]. A slot with no troop, or a troop missing from the
			// response, gets a placeholder holding its current level, or 0 when empty; e.g. 5
			// slots with 3 troops leave slots 3 and 4 at level 0.
			TroopsData troops = i < PlayerData.Count ? PlayerData[i].mTroopData : null;
			ShareBattleResult.TroopsResult troopsResult = null;
			if (troops == null || !endResult.troops.TryGetValue(troops.Uid, out troopsResult))
			{
				troopsResult = new ShareBattleResult.TroopsResult { troopsLevelUpResult = troops != null ? troops.Level : 0 };
			}
			result.troopResults[i] = troopsResult;
		}

		// 拾ったドロップ (素材、武器、新しい武将)
		List<DropItemData> drops = GameDataHolder.Instance.BattleDropItems ?? new List<DropItemData>();
		List<ShareBattleResult.GetEvolutionMaterials> materials = new List<ShareBattleResult.GetEvolutionMaterials>();
		List<ShareBattleResult.GetWeapons> weapons = new List<ShareBattleResult.GetWeapons>();
		List<ShareBattleResult.GetTroops> newTroops = new List<ShareBattleResult.GetTroops>();
		foreach (DropItemData drop in drops)
		{
			// A drop with both material flags counts as an evolution material. Weapon materials
			// share the same list, with one entry per drop.
			if (drop.hasEvolutionMaterial || drop.hasWeaponMaterial)
			{
				materials.Add(new ShareBattleResult.GetEvolutionMaterials { counts = 1, data = drop.hasEvolutionMaterial
					? ShareItemDB.Instance.GetEvolutionMaterialInfoByNo(drop.dropEvolutionMaterialNo) : ShareItemDB.Instance.GetWeaponMaterialInfoByNo(drop.dropWeaponMaterialNo) });
			}
			else if (drop.hasWeapon)
			{
				weapons.Add(new ShareBattleResult.GetWeapons { data = ShareItemDB.Instance.GetWeaponParamInfoByNo(drop.dropWeaponNo), grade = SUCCESS_GRADE.NORMAL, num = 1 });
			}
			else if (drop.hasTroops)
			{
				// A troop counts as new when none of its number is held yet.
				newTroops.Add(new ShareBattleResult.GetTroops { data = new TroopsData(drop.dropTroopsNo), isNew = ShareTroopsDB.inst.GetStoreNumOfTroops(drop.dropTroopsNo) == 0 });
			}
		}
		result.getEvolutionMaterials = materials.ToArray();
		result.getWeapons = weapons.ToArray();
		result.getTroops = newTroops.ToArray();

		// 対人戦は対戦ポイントの増減も出す (名前は相手、部隊はリーダー)
		PvpEndResult pvpResult = endResult as PvpEndResult;
		if (pvpResult != null)
		{
			// Points before the battle are the total minus the gain, e.g. a total of 1200 with 30
			// gained shows 1170 plus 30.
			result.versusPointInfo = new ShareBattleResult.GetVersusPoint { name = PvPEnemyUserName, troopsData = PlayerData[0].mTroopData,
				baseVersusPoint = pvpResult.rankingPtTotal - pvpResult.rankingPt, getVersusBattlePoint = pvpResult.rankingPt };
		}

		// The first line names the opponent in PvP and the stage otherwise.
		GUI_Battle.ShowResult(result, new string[] { (pvpResult != null ? PvPEnemyUserName + "の防衛ラインを突破しました！" : stageInfo.StageName + "をクリアしました！"), "手に入れたものを確かめましょう。" });
	}

	/// <summary>
	/// リザルト画面を閉じた (GUI_BattleB_Properties.onNextState)
	/// </summary>
	public void OnCompleteResult()
	{
		GameSet(GameStat.FriendPoint);
	}

	/// <summary>
	/// 助っ人のフレンドポイントを加え、まだフレンドでない助っ人ならフレンド登録を勧める
	/// </summary>
	private void ShowFriendPoint()
	{
		// PvP has no helper, so it goes straight back to town, like a quest without one.
		HelperTroopsData helper = IsPvP() ? null : GameDataHolder.Instance.SelectedFriend;
		if (helper == null)
		{
			StartCoroutine(ReturnToCity(WAIT_SECOND_SHORT));
			return;
		}
		// The earned friend points are stored before either window opens, and both windows show
		// the held total.
		GameDataHolder.Instance.BindFriendPoint = BattleRetBattle.friendPt;
		if (ShareFriendDB.Instance.IsFriend(helper.HelperUid))
		{
			GUI_Battle.ShowRegisteredFriendWindow(helper, GameDataHolder.Instance.PossessionFriendPoint);
		}
		else
		{
			GUI_Battle.ShowRegisterFriendWindow(helper, GameDataHolder.Instance.PossessionFriendPoint);
		}
	}

	/// <summary>
	/// フレンドの助っ人の確認 (GUI_BattleB_Properties.AlertNExclusion_OK_Button)
	/// </summary>
	public void OnClickRegisteredFriendOKButton()
	{
		GUI_Battle.HideRegisteredFriendWindow();
		StartCoroutine(ReturnToCity(WAIT_SECOND_SHORT));
	}

	/// <summary>
	/// 助っ人にフレンド申請する (GUI_BattleB_Properties.FriendNConvertible_AcceptButton)
	/// </summary>
	public void OnClickRegisterFriendAcceptButton()
	{
		GUI_Battle.HideRegisterFriendWindow();
		// The return to town follows the request whatever result codes it reports.
		ShareFriendDB.Instance.ApplyFriendAsync(GameDataHolder.Instance.SelectedFriend.HelperUid, (friendCode, code) => StartCoroutine(ReturnToCity(WAIT_SECOND_SHORT)));
	}

	/// <summary>
	/// 助っ人をフレンド登録しない (GUI_BattleB_Properties.FriendNConvertible_RefuseButton)
	/// </summary>
	public void OnClickRegisterFriendCancelButton()
	{
		GUI_Battle.HideRegisterFriendWindow();
		StartCoroutine(ReturnToCity(WAIT_SECOND_SHORT));
	}
}
