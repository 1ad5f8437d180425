// The host example: it does what the Unity engine does for the game and no more. It builds each scene's root objects
// from a table (engine scenes are not part of the scripts), runs the frame loop at a fixed step, shows the screen as
// text and hands taps and typed text to the UI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public class GameHost
{
	/// <summary>The root objects of each scene the game loads: each root's name, then the scripts it holds.</summary>
	public static readonly Dictionary<string, string[][]> Scenes = new Dictionary<string, string[][]>
	{
		["Title"] = new[] { new[] { "StayProc", "RexStayProc", "RexDataHolder" }, new[] { "GameTitle", "GameTitle" }, new[] { "Alert", "GUI_AlertBasic" } },
		["Default"] = new[] { new[] { "StayProc", "RexStayProc", "RexDataHolder" }, new[] { "GameTitle", "GameTitle" }, new[] { "Alert", "GUI_AlertBasic" } },
		["DataDownload"] = new[] { new[] { "DataDownload", "DataDownload" }, new[] { "Alert", "GUI_AlertBasic" }, new[] { "GUI_Novel", "GUI_Novel_Properties" } },
		["Prologue"] = new[] { new[] { "Prologue", "RexStory_Prologue" }, new[] { "GUI_Novel", "GUI_Novel_Properties" } },
		["City_RS"] = new[] { new[] { "World" }, new[] { "GUI_Town", "UIRoot", "UIPanel", "GUI_TownB_Properties" }, new[] { "ServerCommunicate", "GUI_ServerCommunicate" },
			new[] { "FactoryProperties", "GUI_TownB_FactoryProperties" }, new[] { "NpcManager", "CityNpcManager" }, new[] { "Alert", "GUI_AlertBasic" }, new[] { "CityMain", "CityMain" },
			new[] { "GachaAnimation", "GachaAnimation" } },
		["BattleBase"] = new[] { new[] { "SwipeBattle", "SwipeBattle" }, new[] { "King", "SwipeKing" }, new[] { "Forbidden", "Forbidden" }, new[] { "Wave", "WaveManager" },
			new[] { "Line1", "WaveManager" }, new[] { "Line2", "WaveManager" }, new[] { "Line3", "WaveManager" }, new[] { "Ground", "BoxCollider" } },   // a versus battle's line each
	};

	/// <summary>What each prefab the game loads holds: its tag, then its scripts, which are all its root holds. Other prefabs load blank.</summary>
	public static readonly Dictionary<string, string[]> Prefabs = new Dictionary<string, string[]>
	{
		["Sound/SoundPlayerPrefabTitle"] = new[] { "SoundPlayer", "SoundPlayer" },
		["Sound/SoundPlayerPrefab"] = new[] { "SoundPlayer", "SoundPlayer" },
		["Tutorial/GUI_Tutorial_Prefab"] = new[] { "Untagged", "GUI_Tutorial_Properties" },
		["Models/3D/1001_Dragon"] = new[] { "Untagged", "SwipeBossDragon" },   // the boss the battle data names
		["GamePrefab/Rampart_Obj"] = new[] { "Untagged", "SwipeRampart" },   // a versus line's wall
	}.Concat(TownNpcData.CreatePrefabNames().Select(npc => new KeyValuePair<string, string[]>("Models/2D/" + npc, new[] { "Untagged", "SprAnimControlTown", "NpcControl" })))
	.Concat(UnitModels.Select(m => new KeyValuePair<string, string[]>(m, new[] { "Untagged", "SprAnimControl" })))
	.ToDictionary(p => p.Key, p => p.Value);

	/// <summary>The town's 3D models a touch reaches: each prefab's layer and place (the facilities' grades 1 to 3, side by side,
	/// the NPCs, the fairy and the peddler, placed where the game puts them); each holds a collider standing on the ground.</summary>
	public static readonly Dictionary<string, (string layer, Vector3 place)> Models =
		new[] { "Cstl", "Brck", "Fctr", "Dfns" }.SelectMany((kind, i) => Enumerable.Range(1, 3).Select(grade =>
			("Maps/TM/BG_TM_" + kind + "_001_0" + grade, (layer: "CityObject", place: new Vector3(4f * i - 6f, 0f, 10f)))))
		.Concat(TownNpcData.CreatePrefabNames().Select(npc => ("Models/2D/" + npc, (layer: "CityObject", place: Vector3.zero))))
		.Concat(new[] { "E_TM_Fairy", "E_TM_Peddler" }.SelectMany(e => Enumerable.Range(1, 3).Select(n =>   // the fairy's (over the people) and the peddler's (beside them) looks, by their NpcStat
			("Maps/Effects/" + e + n.ToString("D2"), (layer: "CityObject", place: e == "E_TM_Fairy" ? new Vector3(0f, 1.5f, 0f) : new Vector3(8f, 0f, 0f))))))
		.ToDictionary(m => m.Item1, m => m.Item2);

	/// <summary>The buttons a scene or prefab wires in its inspector (paths from a root): the button, the method a click
	/// sends, and the object that gets it (else the button's parent).</summary>
	public static readonly Dictionary<string, string[][]> Buttons = new Dictionary<string, string[][]>
	{
		["Tutorial/GUI_Tutorial_Prefab"] = new[] { new[] { "_confirmDownloadWindow/_btAccept", "OnClickAccept" }, new[] { "_touchCollider", "OnClickScreen" } }
			.Concat(StartTutorialWindows.SelectMany(w => new[] { new[] { w + "/_btAccept", "OnClickAccept" }, new[] { w + "/_btCancel", "OnClickCancel" } }).SkipLast(1))
			.Concat(NameWindows.Select(w => new[] { w + "/_btAccept", "OnClickAccept" })).ToArray(),
		["City_RS"] = TownButtons("menu", "BattleButton", "OtherButton").Select(b => new[] { b, "OnClickOpenMenuButton", "GUI_Town" })
			.Concat(TownButtons("menu", "Gacha", "Shop", "Friend")
			.Concat(TownButtons("header", "BuyPopulation", "BuyGold", "BuyJewel", "BuySoul"))
			.Concat(TownButtons("factorySubMenu/GUI_TownB_KingcastleMenu", "KingdomInfo", "Items", "Sale"))
			.Concat(TownButtons("factorySubMenu/GUI_TownB_BarracksMenu", "Troops", "TroopsOrganize", "TroopsMix", "WeaponCreate", "BarracksLevelUp"))
			.Concat(TownButtons("factorySubMenu/GUI_TownB_PlantMenu", "PlantLevelUp", "Dismantle"))
			.Concat(TownButtons("factorySubMenu/GUI_TownB_DefenceMenu", "DefenseOrganize", "Guardians", "DefenseLevelUp"))
			.Concat(TownButtons("battleMenu/ButtonLayout", "Quest", "Versus"))
			.Concat(TownButtons("otherMenu/grid", OtherMenu))
			.Select(b => new[] { b, "OnClickOpenContentButton", "GUI_Town" }))
			.Concat(new[] { "_searchParent/searchButton:OnClickSearchButton", "copyButton:OnClickCopyButton", "_allDelete:OnClickAllDeleteButton" }.Select(b => b.Split(':'))
				.Select(b => new[] { "GUI_Town/mainContentController/_friend/" + b[0], b[1], "GUI_Town/mainContentController/_friend" }))
			.Concat(new[] { "mButton:OnClickCancelButton", "rButton:OnClickAcceptButton" }.Select(b => b.Split(':'))
				.Select(b => new[] { "GUI_Town/alertWindowEx/alert_FriendChara/" + b[0], b[1], "GUI_Town/alertWindowEx/alert_FriendChara" })).Concat(GachaButtons).Concat(QuestButtons).Append(new[] { Contents + "_versus/searchButton", "OnClickSearchButton", Contents + "_versus" }).ToArray(),
		["BattleBase"] = Enumerable.Range(0, 6).Select(i => new[] { Hud + "slot" + i + "/skill" + i, "OnClickSkillButton", Hud + "slot" + i })
			.Append(new[] { Hud + "alertWindow/okButton", "OnClickOKButton", Hud + "alertWindow" })
			.Append(new[] { Hud + PauseButton, "OnClickPauseButton", Hud.TrimEnd('/') })
			.Concat(new[] { "pauseWindow/resumeButton:OnPauseWindowResumeButton", "pauseWindow/escapeButton:OnPauseWindowEscapeButton",
				"escapeWindow/yesButton:OnEscapeWindowEscapeButton", "escapeWindow/noButton:OnEscapeWindowCloseButton", "continueWindow/continueButton:OnClickContinueButton",
				"continueWindow/giveupButton:OnClickGiveupButton" }.Select(b => b.Split(':')).Select(b => new[] { Hud + b[0], b[1], "SwipeBattle" }))
			.Concat(new[] { "m_Register_Accept:OnClickRegisterAcceptButton", "m_Register_Cancel:OnClickRegisterCancelButton", "m_Non_Register:OnClickOKButton" }
				.Select(b => b.Split(':')).Select(b => new[] { Hud + "registerFriendWindow/" + b[0], b[1], Hud + "registerFriendWindow" }))
			.Concat(new[] { "searchButtons/m_buttonTacticsAll:OnClickTacticsAllButton", "searchButtons/m_buttonTacticsScout:OnClickTacticsScoutButton",        // versus: the tactics
				"searchButtons/m_buttonTacticsPowerUp:OnClickTacticsPowerUpButton", "searchButtons/m_buttonTacticsSPCharge:OnClickTacticsSPChargeButton",      // and their confirm
				"tacticsConfirmWindow/m_buttonYes:OnClickAcceptButton", "tacticsConfirmWindow/m_buttonNo:OnClickCancelButton", "tacticsConfirmWindow/m_buttonOk:OnClickCancelButton" }
				.Select(b => b.Split(':')).Select(b => new[] { Hud + b[0], b[1], Hud + b[0].Split('/')[0] }))
			.Concat(new[] { "searchButtons/m_goNextSearchButton:OnClickNextSearchButton", "searchButtons/m_goBattleCancelButton:OnClickBattleCancelButton",   // versus: next
				"nextSearchWindow/searchAccept:OnClickAcceptButton", "escapePvPWindow/escapeAccept:OnClickAcceptButton" }.Select(b => b.Split(':'))      // search, escape
				.Select(b => new[] { Hud + b[0], b[1], Hud + b[0].Split('/')[0] }))
			.Concat(new[] { "previewButtons/previewWallButton:OnClickPreviewWallButton", "previewButtons/previewPowerUpButton:OnClickPreviewPowerUpButton",       // the defense
				"previewButtons/previewSPChargeButton:OnClickPreviewSPChargeButton", "previewButtons/previewEndButton:OnClickPreviewEndButton",                  // preview's
				"previewPauseWindow/previewEndAccept:OnClickPreviewEndAcceptButton", "previewPauseWindow/previewEndCancel:OnClickPreviewEndCancelButton" }     // buttons
				.Select(b => b.Split(':')).Select(b => new[] { Hud + b[0], b[1], "SwipeBattle" }))
			.Concat(new[] { "First", "Second", "Last" }.Select(l => new[] { Hud + "scoutMapInstance/scout" + l + "Line", "OnClickScout" + l + "Line", "SwipeBattle" }))   // the scout's lines
			.Append(new[] { Hud + "scoutCompleteButton", "OnClickScoutCompleteButton", Hud.TrimEnd('/') }).ToArray(),                                          // and its end
	};

	static IEnumerable<string> TownButtons(string under, params string[] names) => names.Select(n => "GUI_Town/" + under + "/" + n);

	// the other menu's entries, as GUI_TownB_OtherSubMenu.menuNames names them
	static string[] OtherMenu => new[] { "01_Message", "02_JewelCheck", "03_Agreement", "04_News", "05_Inquiry", "06_Credit", "07_Campaign", "08_Help",
		"09_Copyright", "10_Option", "11_DataMove", "12_Recommend" };

	/// <summary>Objects a scene holds that no serialized field names, or whose scripts it names (paths from a root): the path, then its
	/// scripts, which are all it holds.</summary>
	public static readonly Dictionary<string, string[][]> Children = new Dictionary<string, string[][]>
	{
		["City_RS"] = new[] { "factorySubMenu", "otherMenu", "battleMenu" }.Select(m => new[] { "GUI_Town/" + m + "/boxEventTrigger/sprite", "UISprite" })
			.Concat(new[] { "LeftAlignLabel", "RightAlignLabel" }.Select(l => new[] { "GUI_Town/battleMenu/tabInfo/tabButtonPrefab/" + l, "UILabel" }))
			.Concat(new[] { new[] { "GUI_Town/battleMenu/tabInfo/tabButtonPrefab/selected", "UISprite" } })
			.Concat(new[] { "m_RegistButton", "m_CancelButton" }.Select(b => new[] { "GUI_Town/otherMenu/dataMoveConfirm/m_ConfirmWindow/" + b + "/label", "UILabel" }))
			.Concat(new[] { new[] { "GUI_Town/otherMenu/btDataMove/label", "UILabel" } })
			.Concat(new[] { "_info", "headline" }.SelectMany(i => new[] { "label0", "label1" }.Select(l => new[] { "GUI_Town/" + i + "/" + l, "UILabel" })))
			.Concat(new[] { new[] { "GUI_Town/mainContentController/_side/sortInfo/_button/label", "UILabel" } })
			.Concat(new[] { new[] { "GUI_Town/mainContentController/_inbox/m_Scroll/_widget", "UISprite", "GUI_TownB_MsgItem" } })   // the inbox's row
			.Concat(new[] { "_acception", "_view", "_search" }.Select(b => new[] { "GUI_Town/mainContentController/_friend/" + b, "UIButton" }))
						.Concat(TownButtons("otherMenu/grid", OtherMenu).Select(b => new[] { b, "GUI_TownB_OtherMenuInfo" }))
			.Concat(new[] { "BarracksMenu/BarracksLevelUp", "PlantMenu/PlantLevelUp", "DefenceMenu/DefenseLevelUp" }   // the facility menus' level-up and research buttons
				.Select(b => new[] { "GUI_Town/factorySubMenu/GUI_TownB_" + b, "UIButton", "GUI_BasicButtonAnimation" }))
			.Concat(new[] { new[] { "GUI_Town/factorySubMenu/GUI_TownB_PlantMenu/Dismantle", "UIButton" }, new[] { "GUI_Town/battleMenu/ButtonLayout/Versus", "UIButton", "GUI_BasicButtonAnimation" } })
			.Concat(new[] { "material:GUI_TownB_ItemInfoViewS", "count:UILabel" }.Select(c => c.Split(':'))   // a row of the plant's result: the material, its count
				.Select(c => new[] { PlantResult + "templates/_widget/" + c[0], c[1] })).Concat(TroopsChildren).Concat(ShopChildren).Concat(QuestChildren).Concat(AreaChildren).Concat(DefenseChildren).ToArray(),
		["BattleBase"] = new[] { new[] { "Wave/soldiers", "SwipeSpawnPoint" }, new[] { "Wave/archers", "SwipeSpawnPoint" }, new[] { "Wave/boss", "SwipeSpawnPoint" },
			new[] { Hud + "result/itemViewSPrefab/view", "GUI_TownB_ItemInfoViewS" } }   // the result's item view, each a row of its own
			.Concat(new[] { new[] { Hud + "sendOrderWindow", "SendOrderWindow" } })   // the window a sent order (a tactic used) shows
			.Concat(Enumerable.Range(1, 8).Select(i => new[] { "King/kingSpriteAnime/BoneSet/Pos0" + i + "/Hips/E_Lose_Pig01", "Transform" })).ToArray(),
		["Tutorial/GUI_Tutorial_Prefab"] = StartTutorialWindows.Concat(NameWindows).Select(w => new[] { w + "/message", "UILabel" }).ToArray(),
	}.Concat(UnitModels.Select(m => new KeyValuePair<string, string[][]>(m, new[] { "BoneSet/Pos01/Hips/HipsBillboard", "BoneSet/Pos02", "BoneSet/Pos03" }.Select(c => new[] { c, "Transform" }).ToArray())))
	.ToDictionary(p => p.Key, p => p.Value);

	/// <summary>Serialized values a scene or prefab sets (path from a root, empty for a prefab's root; script, field or
	/// CLASSFIELD.FIELD, value):
	/// an array of components names the children that hold them, another array its elements, an asset its Resources path.</summary>
	public static readonly Dictionary<string, string[][]> Values = new Dictionary<string, string[][]>
	{
		["City_RS"] = new[] {
			new[] { "GUI_Town/_info", "GUI_TownB_Info", "labels", "label0,label1" }, new[] { "GUI_Town/headline", "GUI_TownB_Info", "labels", "label0,label1" },
			new[] { "GUI_Town/mainContentController/_side/playerDataInfo", "GUI_TownB_SidePlayerDataInfo", "_val.vsMedals", "medal0,medal1,medal2" },
			new[] { "GUI_Town/otherMenu/grid/01_Message", "GUI_TownB_OtherMenuInfo", "m_type", "message" },
			new[] { "GUI_Town/otherMenu/grid/02_JewelCheck", "GUI_TownB_OtherMenuInfo", "m_type", "jewel" },
			new[] { "GUI_Town/otherMenu/grid/07_Campaign", "GUI_TownB_OtherMenuInfo", "m_type", "campain" },
			new[] { "GUI_Town/otherMenu/grid/10_Option", "GUI_TownB_OtherMenuInfo", "m_type", "oprion" },
			new[] { "GUI_Town/alertWindowEx/alert_ConfirmBuy/lackJewelMsgLabel", "UILabel", "text", "聖霊石が足りません。" },
			new[] { "CityMain", "CityMain", "AddPopulationPerSecond", "0" } }   // the town grows by the castle's soldier production a second
			.Concat(new[] { "alertWindowEx/backgroundCollider", "mainContentController/_factoryLevelUp", "peddlerWindow/m_window/m_dummy" }.SelectMany(w => new[] {
				new[] { "GUI_Town/" + w, "GameObject", "layer", "GUI" },   // an open window's background, on the UI's layer, takes
				new[] { "GUI_Town/" + w, "BoxCollider", "size", "{\"x\":100,\"y\":100,\"z\":1}" } }))   // the touches of the town it covers
			.Concat(TutorialTargets.Select(t => t.Split(':')).SelectMany(t => new[] {
				new[] { "CityMain", "CityMain", "_TutorialContentsProperty." + t[0], "/" + t[1] }, new[] { t[1], "BoxCollider", "center", "{}" } }))
			.Concat(new[] { "03_Agreement:利用規約:TermsOfUse.html:agreement", "04_News:お知らせ:information.html:", "05_Inquiry:お問い合わせ:help.html:inquiry",   // the other menu's pages:
				"06_Credit:クレジット:credit.html:", "08_Help:ヘルプ:help.html:", "09_Copyright:権利表記:copyright.html:" }                                      // a category opens the browser
				.Select(m => m.Split(':')).SelectMany(m => new[] { "m_labelName:" + m[1], "m_url:" + m[2], "m_category:" + m[3], "m_isExternalUri:" + (m[3] != "" ? "True" : "") }
					.Select(v => v.Split(':')).Where(v => v[1] != "").Select(v => new[] { "GUI_Town/otherMenu/grid/" + m[0], "GUI_TownB_OtherMenuInfo", v[0], v[1] })))
			.Concat(new[] { new[] { PlantResult.TrimEnd('/'), "kgRingScrollView", "_widget", "templates/_widget" } })
			.Concat(new[] { "BarracksMenu:Barracks:BARRACKS", "PlantMenu:Plant:PLANT", "PlantMenu:PlantDismantle:PLANT", "DefenceMenu:Defence:DEFENSE" }   // what each progress button times
				.Select(b => b.Split(':')).SelectMany(b => new[] {
					new[] { "GUI_Town/factorySubMenu/GUI_TownB_" + b[0] + "/GUI_TownB_ProgressButton_" + b[1], "GUI_TownB_ProgressButton", "type", b[2] },
					new[] { "GUI_Town/factorySubMenu/GUI_TownB_" + b[0] + "/GUI_TownB_ProgressButton_" + b[1], "GUI_TownB_ProgressButton", "progressType", b[1] == "PlantDismantle" ? "research" : "levelUp" },
					new[] { "GUI_Town/factorySubMenu/GUI_TownB_" + b[0] + "/GUI_TownB_ProgressButton_" + b[1], "GUI_TownB_ProgressButton", "progressTime", "progressTime" } }))   // each its own time
			.Concat(new[] { "_acception", "_view", "_search" }.Select(b => new[] { "GUI_Town/mainContentController/_friend", "GUI_TownB_Friend", "_buttons." + b + "._button", b }))
			.Concat(new[] { "_friend/_inputFriendID", "_privilege/m_InvitationInputCode/inviteInput" }.Select(i => new[] { Contents + i, "UIInput", "validation", "Integer" }))   // ID fields take digits
			.Concat(TroopsValues).Concat(ShopValues).Concat(QuestValues).Concat(AreaValues).Concat(DefenseValues).Concat(HistoryValues).ToArray(),
		["BattleBase"] = BattleValues,
		["Prologue"] = NovelValues, ["DataDownload"] = NovelValues,
		["GamePrefab/Rampart_Obj"] = new[] { new[] { "", "SwipeRampart", "MaxVitality", "300" }, new[] { "", "SwipeRampart", "MoveSpeedMax", "0" }, new[] { "", "SwipeRampart", "PlayerNumber", "1" } },   // a wall stands, the defender's
		["Models/3D/1001_Dragon"] = new[] { new[] { "", "SwipeBossDragon", "attackHitObject", "attackHit" }, new[] { "attackHit", "SphereCollider", "radius", "4" },
			new[] { "attackHit", "SphereCollider", "isTrigger", "True" }, new[] { "attackHit", "SphereCollider", "enabled", "False" },   // the boss's hit: a trigger of its attack radius, off until an attack's hit
			new[] { "", "BoxCollider", "size", "{\"x\":4,\"y\":4,\"z\":4}" } },   // its body, across its unit radius (2), which a shell's blast reaches
		["Tutorial/GUI_Tutorial_Prefab"] = StartTutorialWindows.Concat(NameWindows).Zip(StartTutorialTexts.Concat(NameTexts), (w, t) => new[] { w + "/message", "UILabel", "text", t }).ToArray(),
	}.Concat(TownNpcData.CreatePrefabNames().Select(npc => new KeyValuePair<string, string[][]>("Models/2D/" + npc, new[] {   // a blank one-frame sprite
		new[] { "", "SprAnimControlTown", "motionNameTable", "Action01" }, new[] { "", "SprAnimControlTown", "motionTotalTime", "1" },
		new[] { "", "SprAnimControlTown", "spriteInfo", "Models/2D/NpcSpriteInfo" } })))
	.Concat(UnitModels.Select(m => new KeyValuePair<string, string[][]>(m, Sprite("", "Standby01,Run01,Attack01,Vanish01,Strip01", "Models/2D/UnitSpriteInfo")
		.Append(new[] { "", "SprAnimControl", "RandomDelay", "True" })   // its motions start after a random delay, drawn again by PlayAnimAgain to replay an attack
		.Append(new[] { "", "SprAnimControl", "motionDataList", "BoneSet/Pos01" }).Append(new[] { "", "SphereCollider", "isTrigger", "True" }).ToArray())))   // a unit's sphere is a trigger (SwipeTeam.InitStat)
	.ToDictionary(p => p.Key, p => p.Value);

	// the town tutorial's targets (CityMain.TutorialContents), each on its collider: the gacha menu, the single draw, the draw's confirm
	static string[] TutorialTargets => new[] { "_GachaMenu:GUI_Town/menu/Gacha", "_SingleGachaButton:" + Gacha + "singleButton",
		"_ConfirmGacha_OkButton:GUI_Town/alertWindowEx/alert_ConfirmGacha/okButton" };

	// the story's player: its background, a tap on which turns the page
	static string[][] NovelValues => new[] { new[] { "GUI_Novel", "GUI_Novel_Properties", "_backgroundButton", "background" } };

	// its page's text and the mark that the page is read, in its message window
	static string[][] NovelNesting => new[] { new[] { "GUI_Novel/_textLabel", "GUI_Novel/_messageWindow" }, new[] { "GUI_Novel/_textStartBox", "GUI_Novel/_messageWindow" } };

	/// <summary>Fields a scene leaves empty (root, script, field), though their type would have the stand-in fill them.</summary>
	public static readonly Dictionary<string, string[][]> Empty = new Dictionary<string, string[][]>
	{
		["Title"] = new[] { new[] { "StayProc", "RexStayProc", "m_loadProgress" } },
		["BattleBase"] = new[] { "Knight", "Archer", "Cavalry", "Tank", "HeavyTank", "Bomber", "Wizard", "Gunner" }.Select(u => new[] { "SwipeBattle", "SwipeBattle", "Debug" + u + "Pref" })
			.Append(new[] { "King", "SwipeKing", "TargetScript" }).ToArray(),   // the debug models; the king's target, found in the battle
		["Models/3D/1001_Dragon"] = new[] { new[] { "", "SwipeBossDragon", "TargetScript" }, new[] { "", "SwipeBossDragon", "attackHitObject" } },   // the boss's target; its hit, set in Values
		["GamePrefab/Rampart_Obj"] = new[] { new[] { "", "SwipeRampart", "TargetScript" } },
	};

	/// <summary>Where each scene nests objects under others (paths from a root): child, then its parent.</summary>
	public static readonly Dictionary<string, string[][]> Nesting = new Dictionary<string, string[][]>
	{
		["DataDownload"] = AlertNesting.Concat(NovelNesting).ToArray(), ["Prologue"] = NovelNesting,
		["BattleBase"] = new[] { "itemViewSsRoot:index0", "itemViewSsForMaterialRoot:index1", "newTroop0:index2", "newTroop1:index2", "itemViewSsForCrystalRoot:index3" }
			.Select(n => n.Split(':')).Select(n => new[] { Hud + "result/" + n[0], Hud + "result/" + n[1] })   // the result's sections: materials, weapons, troops, crystals
			.Append(new[] { Hud + "PauseButton", Hud + PauseButton.Substring(0, PauseButton.LastIndexOf('/')) }).ToArray(),
		["City_RS"] = AlertNesting.Concat(new[] { new[] { "GUI_Town/mainContentController/_info", "GUI_Town" }, new[] { "GUI_Town/mainContentController/_fade", "GUI_Town" },
			new[] { "GUI_Town/factorySubMenu/BarracksLevelUp", "GUI_Town/factorySubMenu/GUI_TownB_BarracksMenu" }, new[] { "GUI_Town/battleMenu/Versus", "GUI_Town/battleMenu/ButtonLayout" },
			new[] { "GUI_Town/factorySubMenu/PlantLevelUp", "GUI_Town/factorySubMenu/GUI_TownB_PlantMenu" },
			new[] { "GUI_Town/factorySubMenu/Dismantle", "GUI_Town/factorySubMenu/GUI_TownB_PlantMenu" },
			new[] { "GUI_Town/factorySubMenu/DefenseLevelUp", "GUI_Town/factorySubMenu/GUI_TownB_DefenceMenu" },
			new[] { "GUI_Town/fullHtmlWindow/mCloseButton", "GUI_Town/fullHtmlWindow/mWindow" },
			new[] { Contents + "_factoryLevelUp/yPlantInfo", Contents + "_factoryLevelUp/yPlant" } })   // the plant's and defense's row, hidden as the window closes
			.Concat(new[] { new[] { "ServerCommunicate/_loadingBar", "ServerCommunicate/_loading" } })
			.Concat(new[] { "_itemIconSprite", "_itemIconCount" }.Select(c => new[] { "GUI_Town/alertWindowEx/alert_loginBonusitem/" + c, "GUI_Town/alertWindowEx/alert_loginBonusitem/_resourceView" }))
			.Concat(new[] { new[] { "_itemListScrollViewGrid", "_itemListScrollView" }, new[] { "_itemListScrollView", "_itemListViewRevice" } }   // the list's rows in its view
				.Select(n => n.Select(c => "GUI_Town/alertWindowEx/alert_loginBonusitem/" + c).ToArray()))
			.Concat(new[] { "_tbBonus", "_tbNum" }.Select(c => new[] { "GUI_Town/alertWindowEx/alert_Bonus/" + c, "GUI_Town/alertWindowEx/alert_Bonus/_bonusTBTrans" }))   // its icon and count
			.Concat(new[] { "m_closeButton", "m_deleteButton", "m_receiveButton", "m_htmlView" }
				.Select(c => new[] { "GUI_Town/mainContentController/_inbox/m_MsgBody/" + c, "GUI_Town/mainContentController/_inbox/m_MsgBody/m_window" }))
			.Concat(new[] { "m_RegistButton:m_ConfirmWindow", "m_CancelButton:m_ConfirmWindow", "m_DataMoveCheckButton:m_DataMoveCheckArea" }   // the data move's confirm and check
				.Select(n => n.Split(':')).Select(n => new[] { "GUI_Town/otherMenu/dataMoveConfirm/" + n[0], "GUI_Town/otherMenu/dataMoveConfirm/" + n[1] }))
			.Concat(new[] { new[] { PlantResult + "templates/_widget/material/_numLabel", PlantResult + "templates/_widget/material/numHolder" } })   // its count hides its holder
			.Concat(new[] { new[] { "GUI_Town/alertWindowEx/alert_ConfirmBasic/_tbYes", "GUI_Town/alertWindowEx/alert_ConfirmBasic/_btCancel" },   // the confirm's yes is the
				new[] { "GUI_Town/alertWindowEx/alert_ConfirmBasic/_tbNo", "GUI_Town/alertWindowEx/alert_ConfirmBasic/_btOk" } })                       // button its code calls _btCancel
			.Concat(new[] { "BarracksMenu:ProgressButton_Barracks", "PlantMenu:ProgressButton_Plant", "DefenceMenu:ProgressButton_Defence",
				"PlantMenu:ProgressButton_PlantDismantle", "PlantMenu:ResearchCompletion_Plant" }.Select(n => n.Split(':'))
				.Select(n => new[] { "GUI_Town/factorySubMenu/GUI_TownB_" + n[1], "GUI_Town/factorySubMenu/GUI_TownB_" + n[0] }))
			.Concat(new[] { "BarracksMenu:m_MaxLevel", "PlantMenu:m_MaxLevel2", "DefenceMenu:m_MaxLevel3" }.Select(n => n.Split(':'))
				.Select(n => new[] { "GUI_Town/factorySubMenu/" + n[1], "GUI_Town/factorySubMenu/GUI_TownB_" + n[0] }))
			.Concat(new[] { "m_dummy", "m_recieveLabel", "m_materialSprite", "m_materialLabel", "m_jewelLabel", "m_timeRemainLabel", "m_closeButton", "m_buyButton" }
				.Select(c => new[] { "GUI_Town/peddlerWindow/" + c, "GUI_Town/peddlerWindow/m_window" })).Concat(TroopsNesting).Concat(ShopNesting).Concat(new[] { new[] { WorldMap + "helperSelect/sortieConfirm", "GUI_Town/worldMapClass" } })
			.Concat(Nested(WorldMap + "helperSelect/sortInfoPrefab/", "_panel", "elementGrid", "mask", "closeButton", "_button"))
			.Concat(Areas.Select(a => new[] { a + "yScrollview", a + "yItemRoot" })).ToArray(),
		["Title"] = AlertNesting.Concat(new[] {
			new[] { "GameTitle/m_confirmAgree/_btOk", "GameTitle/m_confirmAgree/_root" }, new[] { "GameTitle/m_confirmAgree/_btCancel", "GameTitle/m_confirmAgree/_root" },
			new[] { "GameTitle/m_confirmAgree/_btClose", "GameTitle/m_confirmAgree/_root" }, new[] { "GameTitle/m_confirmAgree/_emptyArea", "GameTitle/m_confirmAgree/_root" },
			new[] { "GameTitle/m_title/_btCancel", "GameTitle/m_title/_window" }, new[] { "GameTitle/m_title/_btRepair", "GameTitle/m_title/_window" },
			new[] { "GameTitle/m_dataRepairGroupObj", "GameTitle/m_title" }, new[] { "GameTitle/m_title/_btDataRepair", "GameTitle/m_title/m_dataRepairGroupObj" },   // the repair group
		}).ToArray(),
	};

	static string[][] AlertNesting => new[] {
		new[] { "Alert/m_buttonClose", "Alert/TopPanel" }, new[] { "Alert/m_buttonEvent", "Alert/TopPanel" },
		new[] { "Alert/labelTitle", "Alert/TopPanel" }, new[] { "Alert/labelMessage", "Alert/TopPanel" }, new[] { "Alert/m_EventReceiver", "Alert/TopPanel" },
	};

	/// <summary>Serialized fields a scene binds to an object of their own it holds under that name ("PARENT/FIELD"), then the name.</summary>
	public static readonly Dictionary<string, string> Same = new Dictionary<string, string>
	{
		["GUI_Town/worldMap"] = "worldMapClass", ["fullHtmlWindow/mWindow"] = "mWindow", ["GUI_Town/prefabSettingProperties.headline"] = "headline",   // the ticker, beside the contents' info
		["factorySubMenu/GUI_TownB_LevelUpButton_Barracks"] = "BarracksLevelUp", ["factorySubMenu/GUI_TownB_LevelUpButton_Plant"] = "PlantLevelUp",
		["factorySubMenu/GUI_TownB_LevelUpButton_Defence"] = "DefenseLevelUp", ["factorySubMenu/GUI_TownB_ResearchButton_Plant"] = "Dismantle",
		["_inbox/m_Scroll"] = "m_Scroll", ["_friend/_ringScrollView"] = "_ringScrollView", ["m_MsgBody/m_htmlView"] = "m_htmlView",
		["_side/tabInfo"] = "tabInfo", ["_troopsList/scrollView"] = "scrollView", ["_troopsList/smallUnitView"] = "smallUnitView",
		["party0/unitSimpleViewPrefab"] = "unitSimpleViewPrefab", ["party1/unitSimpleViewPrefab"] = "unitSimpleViewPrefab", ["party1/skillInfosWindow"] = "skillInfosWindow",
		["_itemList/ringScrollView"] = "ringScrollView", ["_itemList/sellNumPanel.root"] = "sellNumWindow", ["_itemList/sellNumPanel.btOk"] = "btSellNumOk",
		["_itemList/sellNumPanel.btClose"] = "btSellNumClose", ["_itemList/sellNumPanel.infoPanelRoot"] = "sellNumInfoRoot",
		["_versusHistoryDetail/_defenseInfo._you"] = "defenseYou", ["_versusHistoryDetail/_defenseInfo._resultLabel"] = "defenseResult",   // the defender's side, beside the attacker's
		["_versusHistoryDetail/_defenseInfo._nameLabel"] = "defenseName", ["_versusHistoryDetail/_defenseInfo._rankLabel"] = "defenseRank",
		["_versusHistoryDetail/_defenseInfo._rankingLabel"] = "defenseRanking",
		["_itemList/sellConfirmPanel.root"] = "sellConfirmWindow", ["_equipmentWeapon/itemView"] = "itemView", ["troopsAnimation/guiTroopsCombineFade"] = "guiTroopsCombineFade",
		["weaponAnimation/_fade"] = "_fade", ["gachaOpen/_fade"] = "_fade", ["_widget/iax"] = "iax", ["itemView/iax"] = "iax", ["_itemSimpleViewPrefab/iax"] = "iax",
		["_shopList/_recycleScrollView"] = "_recycleScrollView", ["_selectYear/_monthsListView"] = "yearList", ["_selectMonth/_monthsListView"] = "monthList",
		["yearList/_widget"] = "year", ["monthList/_widget"] = "month", ["m_DraftInputCode/input"] = "codeInput", ["m_DraftInputCode/trigger"] = "codeInput",
		["_gacha/_eventTab._button"] = "eventTab", ["_gacha/_rareTab._button"] = "rareTab", ["_gacha/_friendTab._button"] = "friendTab",
		["gachaResult/mCloseButton"] = "acceptButton", ["m_InvitationInputCode/input"] = "inviteInput", ["m_InvitationInputCode/trigger"] = "inviteInput", ["m_InvitationInputCode/buttonSend"] = "inviteSend",
		["alert_loginBonusitem/_itemScrollViewMain"] = "_itemScrollViewMain",
		["GUI_Battle/alertWindow"] = "alertWindow", ["GUI_Battle/_prefabSetting.pauseButton"] = "PauseButton", ["result/tapToNextButton"] = "tapToNext",
		["ibe/yScrollview"] = "yScrollview", ["ibf/yScrollview"] = "yScrollview", ["ibe/ySelectedIcon"] = "livingArea", ["ibf/ySelectedIcon"] = "homeTownArea",
		["yScrollview/_widget"] = "area",
		["_versus/人気度ボタン"] = "historyButton",   // the versus hub's history button, its own (its first field of that script type)
		["_versusHistory/_ringScrollView"] = "historyList", ["_versusHistory/_defense._button"] = "defenseTab", ["_versusHistory/_attack._button"] = "attackTab",   // its tabs'
		["_versusHistory/_defense.jji"] = "defenseCount", ["_versusHistory/_attack.jji"] = "attackCount",                                                           // buttons,
		["_versusHistory/_defense.jjj"] = "defenseSelected", ["_versusHistory/_attack.jjj"] = "attackSelected",                                                     // counts, marks
		["_ranking/_data._ringView"] = "rankingList",   // the ranking's list
		["_guerdon/mListView"] = "rewardList",   // the rewards' list
		["_guardianList/_scrollView"] = "guardianScroll",   // the guardians' list
		["_guardianStatus/_lock"] = "_lock",   // the guardian status's own lock button
		["battleMenu/pvpBtnAni"] = "Versus",   // the battle menu's Versus button, greyed until the versus introduction ends
		["GUI_Tutorial_Prefab/_userNameInputWindow"] = "_userNameInputWindow", ["GUI_Tutorial_Prefab/_userNameErrorWindow"] = "_userNameErrorWindow",   // the name's windows, its own
	}.Concat(Enumerable.Range(0, 6).SelectMany(i => new[] { ("slot" + i + "/m_skillToggleButton", "unit" + i), ("slot" + i + "/m_useSkillButton", "skill" + i) })   // the battle's unit slots
		.Select(p => new KeyValuePair<string, string>(p.Item1, p.Item2))).ToDictionary(p => p.Key, p => p.Value);

	/// <summary>Objects each scene or prefab saves hidden (paths from a root), shown by the game when their time comes.</summary>
	public static readonly Dictionary<string, string[]> Hidden = new Dictionary<string, string[]>
	{
		["Title"] = new[] { "GameTitle/m_signature", "GameTitle/m_confirmAgree", "GameTitle/m_confirmAgree/_root", "GameTitle/m_confirmAgree/_agreeAlert",
			"GameTitle/m_caution", "GameTitle/m_title", "GameTitle/m_title/_window", "GameTitle/m_selectPlay", "GameTitle/m_agreement",
			"GameTitle/m_confirmLoginBridge", "GameTitle/m_newVesion", "GameTitle/m_navi", "Alert/TopPanel",
			"GameTitle/m_loading/m_EventReceiver", "GameTitle/m_loading/m_basicParts", "GameTitle/m_loading/m_progressParts", "GameTitle/m_loading/m_tips" },
		["DataDownload"] = new[] { "Alert/TopPanel", "GUI_Novel/_skipButton" }, ["Prologue"] = new[] { "GUI_Novel/_skipButton" },
		["BattleBase"] = BattleHidden,
		["City_RS"] = new[] { "Alert/TopPanel" }.Concat(Under("GUI_Town", "mainContentController", "factorySubMenu", "otherMenu", "battleMenu", "effectSprite", "worldMapClass", "alertWindow",
			"alertWindowEx", "peddlerWindow/m_window", "fullHtmlWindow/mWindow", "bonusInfo/_window", "factoryLevelUpWindow", "balloonIconObjectPool/_prefab", "balloonTextObjectPool/_prefab"))
			.Concat(Under("GUI_Town/factorySubMenu/GUI_TownB_BarracksMenu", "GUI_TownB_ProgressButton_Barracks"))
			.Concat(Under("GUI_Town/factorySubMenu/GUI_TownB_PlantMenu", "GUI_TownB_ProgressButton_Plant", "GUI_TownB_ProgressButton_PlantDismantle", "GUI_TownB_ResearchCompletion_Plant"))
			.Concat(Under("GUI_Town/factorySubMenu/GUI_TownB_DefenceMenu", "GUI_TownB_ProgressButton_Defence"))
			.Concat(Under("GUI_Town/mainContentController/_inbox/m_MsgBody", "m_window", "m_backgorundWindow")).Concat(Under("GUI_Town/mainContentController/_side/sortInfo", "_panel"))
			.Concat(Under("GUI_Town/otherMenu/dataMoveConfirm", "m_ConfirmWindow", "m_CloseButton", "m_DataMoveCheckArea"))
			.Concat(new[] { PlantResult + "templates", History + "historyList/templates", Contents + "_ranking/rankingList/templates",
				Contents + "_guardianList/guardianScroll/templates", Contents + "_guerdon/rewardList/templates", Contents + "_editDefense/templates" })
			.Concat(Under("GUI_Town/alertWindowEx", typeof(GUI_TownB_AlertWindowEx.Contents).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.Select(f => f.Name).ToArray())).Concat(TroopsHidden).Concat(ShopHidden).Concat(Under("GUI_Town/worldMapClass", "helperSelect", "sortieConfirm", "helperSelect/helperInfoPrefab",
				"helperSelect/sortInfoPrefab", "helperSelect/sortInfoPrefab/_panel"))
			.Concat(Areas.SelectMany(a => new[] { a + "yItemRoot", a + "ySelectedArrow" })).ToArray(),
		["Tutorial/GUI_Tutorial_Prefab"] = new[] { "_userNameInputWindow", "_userNameErrorWindow", "_confirmDownloadWindow", "_settingPushAlertWindow",
			"_settingBirthplaceWindow", "_settingCurrentplaceWindow", "_confirmStartTutorialWindow", "_reConfirmStartTutorialWindow", "_howStartTutorialWindow",
			"_battleEndDecisionWindow", "_elementDiagramWindow", "_damageInfoWindow", "_rarityInfoWindow", "_spSkillInfoWindow", "_troopsTypeInfoWindow",
			"_chargeInfoWindow", "_comboInfoWindow", "_comboInfoBWindow", "_dontSpawnAreaWindow", "_tapOrSwipeSpawnWindow" },
	};

	static IEnumerable<string> Under(string parent, params string[] children) => children.Select(c => parent + "/" + c);

	// the versus introduction's windows: start it, really skip it, how to start it later (its OK only); each with its text
	static string[] StartTutorialWindows => new[] { "_confirmStartTutorialWindow", "_reConfirmStartTutorialWindow", "_howStartTutorialWindow" };
	static string[] StartTutorialTexts => new[] { "VSバトルの準備を始めますか？\n防衛施設で防衛ラインを編成します。", "準備をせずに進めますか？\nVSバトルは準備が終わるまで遊べません。",
		"準備は次に街に来た時に始められます。" };

	// the town tutorial's windows that ask the kingdom's name (its field, `_input`) and refuse one, each with its text and OK
	static string[] NameWindows => new[] { "_userNameInputWindow", "_userNameErrorWindow" };
	static string[] NameTexts => new[] { "王国の名前を決めてください。", "その名前は使えません。\nもう一度入力しなおしてください。" };

	// City_RS's troop and item screens (main contents, their side panel, the create animations and the evolved troop's entrance):
	// objects no field names, values, nesting (the templates a script clones kept in a hidden holder) and objects saved hidden
	const string Contents = "GUI_Town/mainContentController/", Side = Contents + "_side/", Anim = Contents + "createAnimation/",
		Combine = Anim + "panel/troopsAnimation/", Weapon = Anim + "panel/weaponAnimation/";

	static IEnumerable<string[]> Scripted(string parent, string script, params string[] children) => children.Select(c => new[] { parent + c, script });

	static IEnumerable<string[]> Nested(string parent, string holder, params string[] children) => children.Select(c => new[] { parent + c, parent + holder });

	static string[] Numbered(string name, int count) => Enumerable.Range(0, count).Select(i => name + i).ToArray();

	static IEnumerable<string[]> TroopsChildren => Scripted(Side + "sortInfo/", "UILabel", "_panel/_button/label", "button/label")
		.Concat(Scripted(Side + "tabInfo/templates/tabButtonPrefab/", "UILabel", "LeftAlignLabel", "RightAlignLabel"))
		.Concat(Scripted(Side + "tabInfo/templates/tabButtonPrefab/", "UISprite", "selected"))
		.Concat(Scripted(Contents + "_troopsList/mainPanelConfirmationOfSale/smallUnitView/", "UITexture", "rare", "type", "element"))
		.Concat(Scripted(Contents + "_editParty/", "UIWidget", "party0", "party1"))
		.Concat(Scripted(Contents + "_editParty/templates/_indicatorBotton/", "UISprite", "sprite"))
		.Concat(Scripted(Contents + "_weaponCombine/", "UIButton", "EquipmentButton", "ProductionButton"))
		.Concat(Scripted(Contents + "_itemList/templates/prefabInfoPanel/", "GUI_TownB_ItemInfoViewS", "info"))
		.Concat(Scripted(Combine + "tranTroopsCombine/", "UISprite", Numbered("effect", 5)))
		.Concat(Scripted("GUI_Town/", "GachaOpen", "gachaOpen"));

	static IEnumerable<string[]> TroopsValues => new[] {
		new[] { Contents + "_troopsList/scrollView", "kgRingScrollView", "_longTapTime", "0.3" },
		new[] { Contents + "_troopsStatus", "GUI_TownB_TroopsStatus", "_elements", "element0,element1" },
		new[] { Contents + "_troopsStatus", "GUI_TownB_TroopsStatus", "_weaponInfo._conditionTags", "_conditionsRoot/conditionTag0,_conditionsRoot/conditionTag1" },
		new[] { Contents + "_troopsStatus", "GUI_TownB_TroopsStatus", "_weaponInfo._conditions", "_conditionsRoot/condition0,_conditionsRoot/condition1" },
		new[] { Contents + "_troopsStatus/_lock", "GUI_TownB_Lock", "ࡂ.str", "保護を解除しました" },   // the guide when unlocked
		new[] { Contents + "_editParty", "GUI_TownB_EditParty", "partyProperties", "party0,party1" },
		new[] { Combine.TrimEnd('/'), "GUI_TownB_TroopsCombineAnimation", "arrTroopsCombineSlot", string.Join(",", Numbered("tranTroopsCombine/slot", 5)) },
		new[] { Combine.TrimEnd('/'), "GUI_TownB_TroopsCombineAnimation", "arrTroopsCombineNewTroopsEffect", string.Join(",", Numbered("tranTroopsCombine/effect", 5)) },
		new[] { Combine + "uiTroopsCombineResult", "GUI_TownB_TroopsCombineResult", "_levelUpTransforms", "_levelUpWindowRoot/levelUp0" },
		new[] { Combine + "uiTroopsCombineResult", "GUI_TownB_TroopsCombineResult", "_skillLevelUpTransforms", "_skillLevelUpWindowRoot/skillLevelUp0" },
		new[] { Weapon.TrimEnd('/'), "GUI_TownB_WeaponCombineAnimation", "_matItemViews", string.Join(",", Numbered("_animationParent/mat", 6)) },
	}.Concat(new[] { Contents + "_itemList/ringScrollView/templates/_widget", Contents + "_equipmentWeapon/templates/itemView", Weapon + "templates/_itemSimpleViewPrefab" }
		.Select(view => new[] { view, "GUI_TownB_ItemSimpleView", "ࠒ", "ࡺ/condition0,ࡺ/condition1" }));   // a weapon's two equipment conditions

	static IEnumerable<string[]> TroopsNesting => Nested(Side + "sortInfo/", "_panel", "elementGrid", "mask", "closeButton", "_button")
		.Concat(Nested(Side + "tabInfo/", "templates", "tabButtonPrefab"))
		.Concat(Nested(Contents + "_troopsStatus/", "dbgRoot", "leftButton", "rightButton", "input", "noLabel"))
		.Concat(Nested(Contents + "_troopsList/", "mainPanelConfirmationOfSale", "viewBackground", "view", "viewTache", "text", "cancel", "forward", "close", "smallUnitView"))
		.Concat(Nested(Contents + "_editParty/", "templates", "pageIndicator/_indicatorBotton", "party0/unitSimpleViewPrefab", "party1/unitSimpleViewPrefab"))
		.Concat(Nested(Contents + "_itemList/", "panel", "emptyArea", "btClose", "btGuardian", "btMaterial"))
		.Concat(Nested(Contents + "_itemList/", "sellNumWindow", "numSlider", "btDecreaseNum", "btIncreaseNum", "btSellNumClose", "btCancel", "btSellNumOk",
			"sellNumLabel", "numLabel", "sellGoldLabel", "sellNumInfoRoot"))
		.Concat(Nested(Contents + "_itemList/", "sellConfirmWindow", "btBack", "btOk", "btSell", "windowSprite_", "msgLabel", "infoPanelRoot"))
		.Concat(Nested(Contents + "_itemList/", "templates", "prefabInfoPanel"))
		.Concat(Nested(Contents + "_itemList/ringScrollView/", "templates", "_widget"))
		.Concat(Nested(Contents + "_equipmentWeapon/", "templates", "itemView"))
		.Concat(Nested(Anim, "panel", "weaponAnimation", "troopsAnimation"))
		.Concat(Nested(Weapon, "templates", "_itemSimpleViewPrefab"))
		.Concat(Nested(Weapon, "_animationParent", "_itemSimpleViewParent", "_evtTrigger"))   // hidden with the animation as it ends
		.Concat(Nested(Combine + "uiTroopsCombineResult/", "_nextObject", "_nextTrigger"))
		.Concat(new[] { new[] { Combine + "guiTroopsCombineFade", Anim }, new[] { Weapon + "_fade", Anim } })   // the fades, outside the panel
		.Concat(Nested("GUI_Town/gachaOpen/", "_root", "_illust", "_raritySprite", "_nameLabel"));

	static IEnumerable<string> TroopsHidden => new[] { Side + "sortInfo/_panel", Side + "tabInfo/templates", Side + "sellInfo", Side + "combineInfo", Contents + "_troopsStatus/_silhouetteCloser",
		Contents + "_troopsList/mainPanelConfirmationOfSale", Contents + "_editParty/templates", Contents + "_editParty/party0/skillInfosWindow",
		Contents + "_editParty/party1/skillInfosWindow", Contents + "_itemList/templates", Contents + "_itemList/sellNumWindow", Contents + "_itemList/sellConfirmWindow",
		Contents + "_itemList/ringScrollView/templates", Contents + "_equipmentWeapon/templates", Anim + "panel", Weapon + "templates", Combine + "uiTroopsCombineResult",
		Weapon + "_animationParent", "GUI_Town/gachaOpen/_root" };

	// The shop and its birth month registration: the lists' rows (a shop item; a date's label and its check), the year list from 2000
	// to this year and the months, each touched on its own area and in one column of tiles the size the inspector gives, the law buttons in their panel, the list in its
	// region; the code inputs' fields (which their deselect triggers watch) and the labels of their send buttons and of the other menu's
	// data move button; the completion window's two areas and the friend's view it copies; the gacha's pool window, and the pull: eleven
	// containers, the single's and eleven's sounds in one holder, a wrapper animation with its clips and the crystal pulled (a box
	// collider) in the part shown while it runs
	const string ShopList = Contents + "_shopList/", Birthday = ShopList + "_registBirthday/";

	static IEnumerable<string[]> ShopChildren => new[] { new[] { ShopList + "_scrollRegion/_recycleScrollView/_widget", "UISprite", "GUI_TownB_ShopItemData" } }
		.Concat(new[] { "_selectYear/yearList/year", "_selectMonth/monthList/month" }.SelectMany(d => new[] { new[] { Birthday + "_selectBirthday/" + d, "UILabel" }, new[] { Birthday + "_selectBirthday/" + d + "/check", "UISprite" } }))
		.Concat(new[] { new[] { "GachaAnimation/enableSwitch/pull", "BoxCollider" } })
		.Concat(new[] { Contents + "_privilege/m_DraftInputCode/buttonSend/label", Contents + "_privilege/m_InvitationInputCode/inviteSend/label", "GUI_Town/otherMenu/btDataMove/label" }.Select(l => new[] { l, "UILabel" }));

	static IEnumerable<string[]> ShopValues => new[] { "_selectYear:2000:-1:30", "_selectMonth:1:12:12" }.Select(d => d.Split(':')).SelectMany(d => new[] {
			new[] { Birthday + "_selectBirthday/" + d[0], "GUI_TownB_SelectDate", "minVal", d[1] }, new[] { Birthday + "_selectBirthday/" + d[0], "GUI_TownB_SelectDate", "maxVal", d[2] },
			new[] { Birthday + "_selectBirthday/" + d[0], "GUI_TownB_SelectDate", "_monthsListView._touchRect", "" },
			new[] { Birthday + "_selectBirthday/" + d[0], "GUI_TownB_SelectDate", "_monthsListView._maxPerLineOnX", d[3] },
			new[] { Birthday + "_selectBirthday/" + d[0], "GUI_TownB_SelectDate", "_monthsListView._tileSize", "{\"x\":100,\"y\":100}" } })
		.Concat(new[] { "_containers_10:" + string.Join(",", Enumerable.Range(0, 11).Select(i => "ten/" + i)), "_sound_materials:sounds/one,sounds/ten", "_wrappers:wrapper", "_col:enableSwitch/pull" }
			.Select(v => v.Split(':')).Select(v => new[] { "GachaAnimation", "GachaAnimation", v[0], v[1] }))
		.Concat(new[] { new[] { "GachaAnimation/wrapper", "Animation", "m_Animations", "Standby01,PullUp01,PullUp02" } });

	static IEnumerable<string[]> ShopNesting => new[] { "_back_BT", "_ok_BT" }.Select(b => new[] { Birthday + b, Birthday + "_connectTitle" })
		.Concat(new[] { "_btShikinKessai", "_btTokuteiSyoTorihiki" }.Select(b => new[] { ShopList + b, ShopList + "_root" }))
		.Concat(new[] { new[] { ShopList + "_recycleScrollView", ShopList + "_scrollRegion" } })
		.Concat(new[] { "m_CloseButton:m_PrivilegeArea", "m_CloseButton2:m_InvitationArea", "m_CheckVillageButton:m_InvitationArea", "m_InvitationFriendInfoParent:m_InvitationArea",
			"m_FriendInfoForInvitation:templates" }.Select(n => n.Split(':')).Select(n => new[] { Completion + n[0], Completion + n[1] }))
		.Concat(new[] { "_back", "_title", "_view" }.Select(c => new[] { Gacha + "_provideWindow/" + c, Gacha + "_provideWindow/_jawaku" }))
		.Concat(new[] { "mGachaTroopsRoot", "acceptButton", "mGachaNameLabel" }.Select(c => new[] { Anim + "gachaResult/" + c, Anim + "gachaResult/mGachaResultRoot" }))
		.Concat(new[] { new[] { Anim + "gachaResult/mCacheTroop", Anim + "gachaResult/mGachaResultRoot/mGachaTroopsRoot" } });

	const string Completion = Contents + "_privilege/m_CompletionWindow/", Gacha = Contents + "_gacha/";

	// The gacha's buttons the inspector wires: its tabs, single and eleven draws, the jewel shop and the pool's contents; the result's accept
	static IEnumerable<string[]> GachaButtons => new[] { "eventTab:OnClickEventGachaButton", "rareTab:OnClickRareGachaButton", "friendTab:OnClickFriendGachaButton",
		"singleButton:OnClickSingleButton", "continuousButton:OnClickContinuousButton", "buyJewelButton:OnClickBuyJewelButton", "provideButton:OnClickProvideButton" }
		.Select(b => b.Split(':')).Select(b => new[] { Gacha + b[0], b[1], Gacha.TrimEnd('/') })
		.Concat(new[] { new[] { Anim + "gachaResult/mGachaResultRoot/acceptButton", "OnClickAcceptButton", Anim + "gachaResult" } });

	static IEnumerable<string> ShopHidden => Under(Birthday.TrimEnd('/'), "_connectTitle", "_selectBirthday", "_birthdayConfirm", "_buyLimitInfo")
		.Concat(new[] { Birthday.TrimEnd('/'), ShopList + "_confParAgree", Completion.TrimEnd('/') }).Concat(Under(Completion.TrimEnd('/'), "m_PrivilegeArea", "m_InvitationArea", "templates"))
		.Concat(Under(Gacha + "_provideWindow", "_jawaku", "_bg_black")).Concat(Under("GachaAnimation", "enableSwitch", "sounds")).Concat(new[] { Anim + "gachaResult/mGachaResultRoot" });
	// the list of what a plant's production made (the get-item window's), its row template kept in a hidden holder
	const string PlantResult = "GUI_Town/alertWindowEx/alert_loginBonusitem/_itemScrollViewMain/";

	// The kingdom info's two area pickers (living area, home town), each with its own list in the drop-down it shows and hides (the
	// list one column of rows, its tile size as the inspector gives it, five rows in view), a row an area's name and its check
	static IEnumerable<string> Areas => new[] { "ibe/", "ibf/" }.Select(a => Contents + "_kingdomInfo/" + a);

	static IEnumerable<string[]> AreaChildren => Areas.Select(a => new[] { a + "yItemRoot/yScrollview/area", "UIWidget", "GUI_TownB_AreaItem" })
		.Concat(new[] { "m_pushNotifyOnBt", "m_pushNotifyOffBt" }.Select(b => new[] { Contents + "_option/" + b + "/Active", "UISprite" }));   // the options' chosen mark

	static IEnumerable<string[]> AreaValues => Areas.Select(a => a + "yItemRoot/yScrollview").SelectMany(l => new[] {
		new[] { l, "kgRingScrollView", "_movement", "Vertical" }, new[] { l, "kgRingScrollView", "_maxPerLineOnY", "1" },
		new[] { l, "kgRingScrollView", "_tileSize", "{\"x\":400,\"y\":60}" }, new[] { l, "UIPanel", "baseClipRegion", "{\"x\":0,\"y\":0,\"z\":400,\"w\":300}" } });

	// The world map: its quest and stage buttons and map points, the helper select's rows (copies of a hidden template) and the sortie confirm
	const string WorldMap = "GUI_Town/worldMapClass/";

	static IEnumerable<string[]> QuestButtons => new[] { "quest0", "quest1" }.Select(b => new[] { WorldMap + b, "OnClickQuestButton", "GUI_Town/worldMapClass" })
		.Concat(new[] { "stage0", "stage1" }.Select(b => new[] { WorldMap + b, "OnClickStageButton", "GUI_Town/worldMapClass" }))
		.Concat(new[] { new[] { WorldMap + "helperSelect/helperInfoPrefab/selectButton", "OnClickSelectButton" }, new[] { WorldMap + "sortieConfirm/sortieButton", "OnClickSortieButton" },
			new[] { WorldMap + "sortieConfirm/nextPartyButton", "OnClickNextButton" }, new[] { WorldMap + "sortieConfirm/prevPartyButton", "OnClickPrevButton" },
			new[] { WorldMap + "closeButton", "OnClickCloseBox" }, new[] { WorldMap + "helperSelect/cancelButton", "OnClickCancelButton" },
			new[] { WorldMap + "sortieConfirm/cancelButton", "OnClickCancelButton" } });

	static IEnumerable<string[]> QuestChildren => new[] { new[] { WorldMap + "helperSelect/sortInfoPrefab", "GUI_TownB_SortInfo" }, new[] { WorldMap + "helperSelect/sortInfoPrefab/_button/label", "UILabel" },
		new[] { WorldMap + "point0", "UISprite" }, new[] { WorldMap + "point1", "UISprite" }, new[] { WorldMap + "questScrollView/bar", "UIScrollBar" }, new[] { WorldMap + "stageScrollView/bar", "UIScrollBar" } };

	static IEnumerable<string[]> QuestValues => new[] { new[] { "questButtons", "quest0,quest1" }, new[] { "stageButtons", "stage0,stage1" }, new[] { "normalMapPoints", "point0,point1" },
		new[] { "routeLines", "route0" } }.Select(v => new[] { "GUI_Town/worldMapClass", "GUI_TownB_WorldMap", v[0], v[1] })
		.Concat(new[] { new[] { WorldMap + "sortieConfirm", "GUI_TownB_SortieConfirm", "partyMarkToggles", "mark0,mark1,mark2,mark3,mark4" },
			new[] { WorldMap + "sortieConfirm/stageButton/uiButton", "UIButton", "_enabled", "false" },
			new[] { WorldMap + "questScrollView", "UIScrollView", "verticalScrollBar", "bar" }, new[] { WorldMap + "stageScrollView", "UIScrollView", "verticalScrollBar", "bar" } });

	// The versus history: its list's row (a hidden template) and its tabs' labels
	const string History = Contents + "_versusHistory/";

	static IEnumerable<string[]> HistoryValues => new[] { new[] { History + "historyList", "kgRingScrollView", "_widget", "templates/_widget" },
		new[] { History.TrimEnd('/'), "GUI_TownB_Versus_History", "_tab._defense._labelPrefix", "防衛" }, new[] { History.TrimEnd('/'), "GUI_TownB_Versus_History", "_tab._attack._labelPrefix", "攻撃" },
		new[] { Contents + "_versusHistoryDetail", "GUI_TownB_VersusHistoryDetail", "_defenseInfo._defenseViews", "line0,line1,line2" },   // the detail's three lines
		new[] { Contents + "_ranking/_selection/_filter", "GUI_TownB_PvpSelectionFilter", "_filterUI", "[{},{},{}]" },   // the ranking's three filters and its rows
		new[] { Contents + "_ranking/rankingList", "kgRingScrollView", "_widget", "templates/_widget" },
		new[] { Contents + "_guerdon/rewardList", "kgRingScrollView", "_widget", "templates/_widget" },
		new[] { Contents + "_guardianList/guardianScroll", "kgRingScrollView", "_widget", "templates/_widget" },
		new[] { Contents + "_guardianList/guardianScroll", "kgRingScrollView", "_longTapTime", "0.3" },
		new[] { Contents + "_guardianStatus/_lock", "GUI_TownB_Lock", "ࡂ.str", "保護を解除しました" } };   // the guide when unlocked

	static IEnumerable<string[]> DefenseChildren => new[] { "line0", "line1" }.Select(l => new[] { Contents + "_editDefense/" + l, "GUI_TownB_EditDefenseProperties", "UIWidget" })
		.Append(new[] { History + "historyList/templates/_widget", "UIWidget", "GUI_TownB_PvpHistorySimpleView" })
		.Append(new[] { Contents + "_ranking/rankingList/templates/_widget", "UISprite", "GUI_TownB_PvpRankingData" })
		.Append(new[] { Contents + "_guerdon/rewardList/templates/_widget", "UIWidget", "GUI_TownB_RewardListView" })
		.Append(new[] { Contents + "_guardianList/guardianScroll/templates/_widget", "UISprite", "GUI_TownB_GuardianSimpleView" })
		.Append(new[] { Contents + "_editDefense/templates/guardianSimpleViewPrefab", "UISprite", "GUI_TownB_GuardianSimpleView" })   // a guardian's line's slot
		.Concat(Numbered(Contents + "_editDefense/mini", 3).SelectMany(m => Numbered(m + "/_defenseGroup/unit", 5)).SelectMany(u => new[] {   // each line's five troops, their number's
			new[] { u, "UISprite" }, new[] { u + "/bg", "UISprite" }, new[] { u + "/bg/label", "UILabel" } }));                                  // background and label

	// The defense lines' editor: the side's cost of each line and its underline, the editor's three mini-maps and its two views of a line
	static IEnumerable<string[]> DefenseValues => new[] {
		new[] { Side + "wallCostInfo", "GUI_TownB_WallCostInfo", "isi", "cost0,cost1,cost2" }, new[] { Side + "wallCostInfo", "GUI_TownB_WallCostInfo", "isj", "line0,line1,line2" },
		new[] { Contents + "_editDefense", "GUI_TownB_EditDefense", "_miniViews", "mini0,mini1,mini2" }, new[] { Contents + "_editDefense", "GUI_TownB_EditDefense", "_props", "line0,line1" } }
		.Concat(new[] { "line0", "line1" }.SelectMany(l => new[] { new[] { Contents + "_editDefense/" + l, "GUI_TownB_EditDefenseProperties", "_setup.simpleViewsMergin", "{}" },
			new[] { Contents + "_editDefense/" + l, "GUI_TownB_EditDefenseProperties", "_setup.guardianSimpleViewPrefab", "/" + Contents + "_editDefense/templates/guardianSimpleViewPrefab" } }));

	/// <summary>The event lists a scene's scripts fill in their inspector: the object, its script, the list, then the object and method it calls.</summary>
	public static readonly Dictionary<string, string[][]> Events = new Dictionary<string, string[][]>
	{
		["City_RS"] = new[] { new[] { "VsBattleStartButton", "OnClickVersusBattleStartConfirmButton" }, new[] { "PreviewButton", "OnClickPreviewButton" } }   // the versus hub's search
			.Select(e => new[] { "GUI_Town", "GUI_TownB_Properties", e[0], "CityMain", e[1] }).ToArray(),                                              // and the defense preview
		["BattleBase"] = new[] { new[] { "eventSkillCutIn", "OnCompleteSkillCutIn" }, new[] { "eventBattleResult", "OnCompleteWinLoseAnim" }, new[] { "eventPauseButton", "OnPauseButton" },
			new[] { "OnClickCompareUnitButton", "OnClickSkillButton" }, new[] { "eventBattleStartAnimation", "OnCompleteBattleStart" }, new[] { "onNextState", "OnCompleteResult" },
			new[] { "AlertNExclusion_OK_Button", "OnClickRegisteredFriendOKButton" }, new[] { "FriendNConvertible_AcceptButton", "OnClickRegisterFriendAcceptButton" },
			new[] { "FriendNConvertible_RefuseButton", "OnClickRegisterFriendCancelButton" },
			new[] { "eventTactisIconTotal", "OnClickTacticsAllButton" }, new[] { "eventTactisIconX", "OnClickTacticsScoutButton" },
			new[] { "eventTactisIconY", "OnClickTacticsPowerUpButton" }, new[] { "eventTactisIconZ", "OnClickTacticsSPChargeButton" },
			new[] { "OnClickNextSearchButton", "OnClickNextSearchButton" }, new[] { "eventTactisIconC", "OnClickAcceptNextSearchButton" },
			new[] { "OnClickMenuBackButton", "OnClickBattleCancelButton" }, new[] { "eventEscapePvP", "OnClickAcceptEscapePvP" },
			new[] { "eventScoutComplete", "OnClickScoutCompleteButton" }, new[] { "eventQuestScoutComplete", "OnClickPreviewScoutCompleteButton" } }
			.Select(e => new[] { "SwipeBattle/GUI_Battle", "GUI_BattleB_Properties", e[0], "SwipeBattle", e[1] })
			.Concat(Enumerable.Range(0, 6).Select(i => new[] { Hud + "slot" + i + "/unit" + i, "UIToggle", "onChange", Hud + "slot" + i, "OnValueChange" }))
			.Concat(new[] { 0, 5 }.Select(i => new[] { Hud + "slot" + i + "/m_tweenScale", "TweenScale", "onFinished", Hud + "slot" + i, "OnCompleteSkillUsingEffect" })).ToArray(),
	};

	// The battle: the field's camera looks down on the ground (screen up is the enemy's side, +z), where the stage's king stands at the sortie
	// exit and its wave manager's spawn points send two waves; the HUD's six unit slots, its windows hidden, its animations by their kind
	const string Hud = "SwipeBattle/GUI_Battle/", PauseButton = "Camera/Panel200/AnchorTopLeft/PauseButton";   // the pause button, where the app's pause clicks it

	static string[][] BattleValues => new[] {
		new[] { "SwipeBattle", "SwipeBattle", "BattleType", "TEAM" }, new[] { "SwipeBattle", "SwipeBattle", "MaxPopulation", "1000" },
		new[] { "SwipeBattle", "SwipeBattle", "MaxSortie", "100" }, new[] { "SwipeBattle", "SwipeBattle", "IsSetPauseWindow", "true" }, new[] { "SwipeBattle", "SwipeBattle", "HitEffect", "hit0,hit1,hit2,hit3,hit4,hit5" },
		new[] { "SwipeBattle", "SwipeBattle", "mcPreviewDefenceGeneral", "previewDefence0,previewDefence1,previewDefence2,previewDefence3,previewDefence4" },   // the defense preview's scout: each line's marks
		new[] { "SwipeBattle", "SwipeBattle", "mcPreviewWallGeneral", "previewWall0,previewWall1,previewWall2,previewWall3,previewWall4" },                   // of its defending and trap generals
		new[] { "SwipeBattle/mBattleCamera", "Transform", "localPosition", "{\"x\":0,\"y\":40,\"z\":-5}" },
		new[] { "SwipeBattle/mBattleCamera", "Transform", "localRotation", "{\"x\":0,\"y\":0.7071068,\"z\":-0.7071068,\"w\":0}" },
		new[] { "SwipeBattle/mBattleCamera", "Camera", "orthographicSize", "30" },
		new[] { Hud.TrimEnd('/'), "GUI_BattleB_Properties", "unitSlots", "slot0,slot1,slot2,slot3,slot4,slot5" },
		new[] { Hud + "skillCutInAnimation", "GUI_BattleB_Animation", "animType", "SKILL_CUT_IN" }, new[] { Hud + "WinLoseAnimation", "GUI_BattleB_Animation", "animType", "WIN_LOSE" },
		new[] { Hud + "battleStartAnimation", "GUI_BattleB_Animation", "animType", "BATTLE_START" },
		new[] { Hud.TrimEnd('/'), "GUI_BattleB_Properties", "_prefabSetting.skillBackgroundColor", "[" + string.Join(",", new[] { "1,0,0", "0,1,0", "0,0,1", "1,1,0", "1,0,1" }
			.Select(c => c.Split(',')).Select(c => "{\"r\":" + c[0] + ",\"g\":" + c[1] + ",\"b\":" + c[2] + ",\"a\":1}")) + "]" },   // each element's cut-in colour
		new[] { Hud + "bulletIconPool/_prefab", "GUI_BattleB_BulletIcon", "_bulletIconList", string.Join(",", Enumerable.Range(0, 10).Select(i => "bullet" + i)) },
		new[] { "Ground", "BoxCollider", "size", "{\"x\":100,\"y\":1,\"z\":300}" }, new[] { "Ground", "GameObject", "layer", "Ground" },
		new[] { "Ground", "Transform", "localPosition", "{\"x\":0,\"y\":-0.5,\"z\":0}" },
		new[] { "Wave", "WaveManager", "WaveParameters", "[{},{\"StartWaitTime\":2}]" },
		new[] { "Wave/soldiers", "Transform", "localPosition", "{\"x\":0,\"y\":0,\"z\":-40}" }, new[] { "Wave/archers", "Transform", "localPosition", "{\"x\":5,\"y\":0,\"z\":-45}" },
		new[] { "King", "SwipeKing", "MaxVitality", "1000" },
		new[] { "Wave/soldiers", "SwipeSpawnPoint", "SpawnParameters", "[{\"SpawnTiming\":1,\"ParameterNo\":101,\"Level\":1,\"SpawnInterval\":1,\"SpawnCount\":3},{\"SpawnTiming\":2,\"ParameterNo\":101,\"Level\":1,\"SpawnInterval\":1,\"SpawnCount\":2}]" },
		new[] { "Wave/archers", "SwipeSpawnPoint", "SpawnParameters", "[{\"SpawnTiming\":2,\"ParameterNo\":102,\"Level\":1,\"SpawnInterval\":1,\"SpawnCount\":2}]" },
		new[] { "Wave/boss", "SwipeSpawnPoint", "SpawnParameters", "[{\"SpawnTiming\":2,\"UnitType\":1,\"ParameterNo\":101,\"Level\":1,\"SpawnCount\":1}]" },   // the boss in the second wave
		new[] { "Wave/boss", "Transform", "localPosition", "{\"x\":-5,\"y\":0,\"z\":-45}" } }
		.Concat(new[] { "0,-40", "5,-45", "-5,-45" }.Select(p => p.Split(',')).SelectMany((p, i) => new[] { new[] { "Line" + (i + 1), "WaveManager", "RampartNo", (i + 1).ToString() },
			new[] { "Line" + (i + 1), "WaveManager", "WaveParameters", "[{}]" }, new[] { "Line" + (i + 1), "Transform", "localPosition", "{\"x\":" + p[0] + ",\"y\":0,\"z\":" + p[1] + "}" } }))   // a versus line's wall stands there, its troops one wave
		.Concat(new[] { new[] { Hud + "tacticsConfirmWindow/m_labelTacticsNotEnoughAlerm", "UILabel", "text", "聖霊石が足りません。" } })   // a tactic's confirm with too few jewels
		.Concat(new[] { new[] { "resultPanel", "" }, new[] { "indexText", "index0,index1,index2,index3" }, new[] { "contentsInIndex", "contents0,contents1,contents2,index0,index1,index2,index3" },
			new[] { "slots", string.Join(",", Enumerable.Range(0, 6).Select(i => "troop" + i)) }, new[] { "getTroopsSlots", "newTroop0,newTroop1" } }
			.Select(v => new[] { Hud + "result", "GUI_BattleB_Result", v[0], v[1] }))   // the result shows itself (its panel), its sections (the party's, then the got items' indexes sliding in) and each slot's troop
		.Concat(Enumerable.Range(0, 6).Select(i => new[] { Hud + "result/troop" + i, "GUI_BattleB_TroopsExpSlot", "slotIndex", i.ToString() }))
		.Concat(Enumerable.Range(0, 6).SelectMany(i => new[] { new[] { Hud + "slot" + i, "GUI_BattleB_UnitSlot", "m_unitSlotIndex", i.ToString() },
			new[] { Hud + "slot" + i + "/unit" + i, "UIToggle", "group", "1" }, new[] { Hud + "slot" + i + "/m_tweenScale", "TweenScale", "_enabled", "false" } }))   // the skill's tween waits for the skill
		.Concat(Sprite("King", King, "Models/2D/NpcSpriteInfo")).Concat(Sprite("King/kingSpriteAnime", King, "Models/2D/NpcSpriteInfo")).ToArray();

	// the king's motions, and its bodyguards' lose effects under its sprite's BoneSet
	const string King = "Action01,Action02,Action03,Action04,Action05,Action06";

	// the units' models the battle data names (a soldier's model of its general's element): a blank one-frame sprite for the motions the
	// code plays, its members under its BoneSet, the first with its animation and billboard
	static IEnumerable<string> UnitModels => new[] { "0000_Knight", "0100_Archer", "0200_Cavalry", "0300_Gunner", "0400_Wizard", "0000_Bomber", "0200_HeavyTank",
		"0101_Knight", "0201_Archer", "0001_Knight", "0101_Archer" }.Select(m => "Models/2D/" + m);

	static string[][] Sprite(string path, string motions, string info) => new[] { new[] { path, "SprAnimControl", "motionNameTable", motions },
		new[] { path, "SprAnimControl", "motionTotalTime", string.Join(",", motions.Split(',').Select(m => "1")) }, new[] { path, "SprAnimControl", "spriteInfo", info } };

	static string[] BattleHidden => Under(Hud.TrimEnd('/'), "result", "registerFriendWindow", "pauseWindow", "escapeWindow", "continueWindow", "giveupWindow", "previewPauseWindow",
		"tacticsConfirmWindow", "tacticsTipsConfirmWindow", "nextSearchWindow", "escapePvPWindow", "itemGetWindow", "alertWindow").ToArray();

	/// <summary>The scripts every scene's camera holds.</summary>
	static readonly string[] CameraScripts = { "Camera", "UICamera", "Fade" };

	string lastScreen = "";

	/// <summary>Points the game's folders at <paramref name="dataFolder"/> and loads the first scene.</summary>
	public GameHost(string dataFolder)
	{
		EngineLoop.Reset();
		string root = Path.GetFullPath(dataFolder);
		Application.persistentDataPath = Path.Combine(root, "persistent");
		Application.temporaryCachePath = Path.Combine(root, "cache");
		Application.streamingAssetsPath = Path.Combine(root, "streaming");
		Application.dataPath = Path.Combine(root, "data");
		foreach (string dir in new[] { Application.persistentDataPath, Application.temporaryCachePath, Application.streamingAssetsPath, Application.dataPath })
			Directory.CreateDirectory(dir);
		PlayerPrefs.Reload();
		Application.sceneBuilder = Build;
		Resources.prefabBuilder = BuildPrefab;
		foreach (var same in Same) EngineLoop.sameObjects[same.Key] = same.Value;
		Application.LoadLevel("Title");
	}

	void Build(string scene) => EngineLoop.Build(() => BuildScene(scene));

	void BuildScene(string scene)
	{
		if (!Scenes.TryGetValue(scene, out string[][] roots)) { Debug.LogError("No scene " + scene); return; }
		CreateRoot("Main Camera", CameraScripts).transform.position = new Vector3(0f, 0f, -20f);   // back from the world, looking along +z
		Dictionary<string, GameObject> made = roots.ToDictionary(root => root[0], root => CreateRoot(root[0], root.Skip(1).ToArray()));
		if (Empty.TryGetValue(scene, out string[][] empty))
			foreach (string[] e in empty)
			{
				Component c = made[e[0]].GetComponents<Component>().First(x => x.GetType().Name == e[1]);   // this build's root, not a kept one of that name
				System.Reflection.FieldInfo f = c.GetType().GetField(e[2], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
				object v = f.GetValue(c);
				UnityEngine.Object.DestroyImmediate(v as GameObject ?? ((Component)v).gameObject);
				f.SetValue(c, null);
			}
		Nesting.TryGetValue(scene, out string[][] nesting);
		Nest(nesting);
		if (Children.TryGetValue(scene, out string[][] children))
			foreach (string[] c in children)
			{
				foreach (string script in c.Skip(1)) Holding(Held(null, c[0]), FindScript(script));
				EngineLoop.Seal(Held(null, c[0]).gameObject);
			}
		if (Values.TryGetValue(scene, out string[][] values))
			foreach (string[] v in values) SetValue(ScenePath(v[0]), v[1], v[2], v[3]);
		Nest(nesting);   // what the scripts the values add hold
		if (Buttons.TryGetValue(scene, out string[][] buttons))
			foreach (string[] b in buttons) Wire(Held(null, b[0]), b[1], b.Length > 2 ? ScenePath(b[2]) : null);
		if (Events.TryGetValue(scene, out string[][] events))
			foreach (string[] e in events)
			{
				Transform target = ScenePath(e[3]);
				EventDelegate.Add((List<EventDelegate>)FindScript(e[1]).GetField(e[2]).GetValue(Holding(ScenePath(e[0]), FindScript(e[1]))), () => target.SendMessage(e[4]));
			}
		if (Hidden.TryGetValue(scene, out string[] hidden))
			foreach (string path in hidden) ScenePath(path)?.gameObject.SetActive(false);
	}

	static void Nest(string[][] nesting)
	{
		foreach (string[] pair in nesting ?? new string[0][]) ScenePath(pair[0])?.SetParent(Held(null, pair[1]), false);
	}

	static Transform ScenePath(string path)
	{
		string[] parts = path.Split(new[] { '/' }, 2);
		Transform root = GameObject.Find(parts[0])?.transform;
		return parts.Length > 1 ? root?.Find(parts[1]) : root;
	}

	// the object at that path under the root (a scene's root when null), with objects made where the path has none: they
	// hold what the tables say and nothing else
	static Transform Held(Transform root, string path)
	{
		string[] parts = path.Split('/');
		Transform t = root ?? GameObject.Find(parts[0]).transform;
		foreach (string part in parts.Skip(root == null ? 1 : 0).Where(p => p.Length > 0))   // "" names the object itself
		{
			Transform child = t.Find(part);
			if (child == null)
			{
				child = new GameObject(part).transform;
				child.SetParent(t, false);
			}
			t = child;
		}
		return t;
	}

	// the object's component of that type, else one added as a scene fills it
	static Component Holding(Transform t, Type type) => t.GetComponent(type) ?? EngineLoop.AddSceneComponent(t.gameObject, type);

	static void Wire(Transform button, string method, Transform target) =>
		EventDelegate.Add(((UIButton)Holding(button, typeof(UIButton))).onClick, () => (target ?? UIButton.current.transform.parent).SendMessage(method));

	static readonly System.Text.Json.JsonSerializerOptions JsonFields = new System.Text.Json.JsonSerializerOptions { IncludeFields = true };

	static void SetValue(Transform t, string script, string field, string value)
	{
		if (field == "layer")
		{
			t.gameObject.layer = LayerMask.NameToLayer(value);
			return;
		}
		object c = Holding(t, FindScript(script));
		System.Reflection.FieldInfo f = null;
		foreach (string name in field.Split('.'))   // a field of a serialized class the script holds: "CLASSFIELD.FIELD"
		{
			if (f != null) c = f.GetValue(c);
			f = null;
			for (Type type = c.GetType(); f == null; type = type.BaseType)
				f = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
		}
		Type ft = f.FieldType;
		if (value.StartsWith("[") || value.StartsWith("{"))   // a serialized class, struct or array of them; an element's components are children under its name
		{
			object v = System.Text.Json.JsonSerializer.Deserialize(value, ft, JsonFields);
			if (v is Array elements)
				for (int i = 0; i < elements.Length; i++)
					foreach (System.Reflection.FieldInfo e in ft.GetElementType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
						if (typeof(Component).IsAssignableFrom(e.FieldType) && e.GetValue(elements.GetValue(i)) == null)
							e.SetValue(elements.GetValue(i), Holding(Held(t, f.Name + i + "/" + e.Name), e.FieldType));
			f.SetValue(c, v);
		}
		else if (ft.IsArray)
		{
			string[] items = value.Split(',');
			Array array = Array.CreateInstance(ft.GetElementType(), items.Length);
			for (int i = 0; i < items.Length; i++) array.SetValue(Parse(t, ft.GetElementType(), items[i]), i);
			f.SetValue(c, array);
		}
		else f.SetValue(c, Parse(t, ft, value));
	}

	static object Parse(Transform t, Type type, string value) =>   // an object's path from another root of the scene starts with "/"
		typeof(Component).IsAssignableFrom(type) ? Holding(Held(value.StartsWith("/") ? null : t, value.TrimStart('/')), type)
		: type == typeof(GameObject) ? Held(value.StartsWith("/") ? null : t, value.TrimStart('/')).gameObject
		: typeof(UnityEngine.Object).IsAssignableFrom(type) ? Resources.Load(value, type)
		: type.IsEnum ? Enum.Parse(type, value) : Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);

	void BuildPrefab(string path, GameObject prefab)
	{
		if (Models.TryGetValue(path, out var model))
		{
			prefab.layer = LayerMask.NameToLayer(model.layer);
			prefab.transform.localPosition = model.place;
			prefab.AddComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);   // standing on the ground
		}
		if (!Prefabs.TryGetValue(path, out string[] content)) return;
		prefab.tag = content[0];
		foreach (string script in content.Skip(1)) prefab.GetComponent(FindScript(script));
		if (Empty.TryGetValue(path, out string[][] empty))
			foreach (string[] e in empty)
			{
				Component c = prefab.GetComponent(FindScript(e[1]));
				System.Reflection.FieldInfo f = c.GetType().GetField(e[2]);
				UnityEngine.Object.DestroyImmediate(((Component)f.GetValue(c)).gameObject);
				f.SetValue(c, null);
			}
		if (Children.TryGetValue(path, out string[][] children))
			foreach (string[] c in children)
				foreach (string script in c.Skip(1)) Holding(Held(prefab.transform, c[0]), FindScript(script));
		if (Buttons.TryGetValue(path, out string[][] buttons))
			foreach (string[] b in buttons) Wire(Held(prefab.transform, b[0]), b[1], null);
		if (Values.TryGetValue(path, out string[][] values))
			foreach (string[] v in values) SetValue(v[0] == "" ? prefab.transform : prefab.transform.Find(v[0]), v[1], v[2], v[3]);
		if (Hidden.TryGetValue(path, out string[] hidden))
			foreach (string p in hidden) prefab.transform.Find(p)?.gameObject.SetActive(false);
	}

	GameObject CreateRoot(string name, string[] scripts)
	{
		GameObject go = EngineLoop.CreateSceneRoot(name);
		foreach (string script in scripts)
		{
			Type type = FindScript(script);
			if (type == null) { Debug.LogWarning("The referenced script (" + script + ") on " + name + " is missing!"); continue; }
			go.GetComponent(type);
		}
		return go;
	}

	static Type FindScript(string name) =>
		typeof(SoundPlayer).Assembly.GetType(name) ?? typeof(Camera).Assembly.GetType(name) ?? typeof(Camera).Assembly.GetType("UnityEngine." + name);

	/// <summary>Runs the frame loop for the given seconds of game time.</summary>
	public void Wait(float seconds) => EngineLoop.Run(seconds);

	/// <summary>Whether touches reach the UI: the game turns its UI cameras off while a fade or a load runs.</summary>
	public bool InputEnabled => UnityEngine.Object.FindObjectsOfType<UICamera>().Any(c => c.enabled);

	/// <summary>A touch on the active button of that name (or PARENT/NAME, its parent's and its own): NGUI sends it OnPress and OnClick; or on the active 3D object of
	/// that name: "Fire1" pressed for two frames at its place on the screen. False if there is none, or if touches don't
	/// reach the UI now.</summary>
	public bool Tap(string name) => Hold(name, 0f);

	/// <summary>A touch held for the given seconds (a long press), as <see cref="Tap"/>; a row of a scroll list (kgRingScrollView) is
	/// touched on its list's touch area at the row's place, where the list finds it (UICamera.lastHit).</summary>
	public bool Hold(string name, float seconds)
	{
		GameObject go = Tappable().FirstOrDefault(g => g.name == name || g.transform.parent?.name + "/" + g.name == name);
		GameObject row = Rows().FirstOrDefault(r => r.name == name);
		if (row != null)
		{
			UICamera.lastHit.point = row.transform.position;
			go = row.GetComponentInParent<kgRingScrollView>().touchRect.gameObject;
		}
		Collider model = go == null ? ActiveObjects().Where(g => g.name == name).SelectMany(g => g.GetComponentsInChildren<Collider>()).FirstOrDefault()
			: !InputEnabled ? go.GetComponents<Collider>().FirstOrDefault() : null;   // NGUI takes no touch: a finger on the button's collider
		if (model != null)
		{
			Input.mousePosition = Camera.main.WorldToScreenPoint(model.bounds.center);
			Input.SetButton("Fire1", true);
			EngineLoop.Run(2 * EngineLoop.step);
			Input.SetButton("Fire1", false);
			EngineLoop.Frame();
			return true;
		}
		if (go == null || !InputEnabled) return false;
		go.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);   // NGUI selects what is pressed (an input field takes the keyboard)
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		EngineLoop.Run(seconds);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		EngineLoop.Frame();
		return true;
	}

	/// <summary>A finger on the screen at (x, y) in pixels, held for the frames given (two for a tap), then lifted: "Fire1" at that point.</summary>
	public void Touch(float x, float y, int frames)
	{
		Input.mousePosition = new Vector3(x, y, 0f);
		Input.SetButton("Fire1", true);
		EngineLoop.Run(frames * EngineLoop.step);
		Input.SetButton("Fire1", false);
		EngineLoop.Frame();
	}

	/// <summary>A drag on the active 3D object of that name (the gacha's pull): the mouse pressed at its point on the screen, moved that
	/// many pixels down the screen a frame later, and released. False if there is none.</summary>
	public bool Drag(string name, float pixels)
	{
		Collider model = ActiveObjects().Where(g => g.name == name).SelectMany(g => g.GetComponents<Collider>()).FirstOrDefault();
		if (model == null) return false;
		Input.mousePosition = Camera.main.WorldToScreenPoint(model.bounds.center);
		Input.SetMouseButton(true);
		EngineLoop.Frame();
		Input.mousePosition -= new Vector3(0f, pixels, 0f);
		EngineLoop.Frame();
		Input.SetMouseButton(false);
		EngineLoop.Frame();
		return true;
	}

	/// <summary>Types text into the input field last tapped (else the first active one), submits it and leaves the field. False if there is none.</summary>
	public bool Type(string text)
	{
		UIInput[] inputs = ActiveObjects().SelectMany(g => g.GetComponents<UIInput>()).Where(i => i.enabled).ToArray();
		UIInput input = inputs.FirstOrDefault(i => i.isSelected) ?? inputs.FirstOrDefault();
		if (input == null) return false;
		input.value = "";
		input.Insert(text);
		input.Submit();
		input.gameObject.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);   // the keyboard closes: the field is left
		EngineLoop.Frame();
		return true;
	}

	static IEnumerable<GameObject> ActiveObjects() =>
		UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject);

	// buttons, NGUI's listeners and triggers, the game's own listeners (kgUIEventListener, a scroll list's touch area aside) and the lists' rows
	static IEnumerable<GameObject> Tappable() => ActiveObjects().Where(g => !g.GetComponents<UIButton>().Any(b => b.state == UIButtonColor.State.Disabled) && (   // a button switched off: its collider is off
		g.GetComponents<UIButton>().Any(b => b.isEnabled) || g.GetComponents<UIEventListener>().Any(l => l.onClick != null)
		|| g.GetComponents<UIEventTrigger>().Any(t => t.onClick.Count > 0) || g.GetComponents<UIInput>().Any(i => i.enabled) || g.GetComponents<UIToggle>().Any(t => t.onChange.Count > 0)
		|| (g.GetComponents<kgUIEventListener>().Any(l => l.enabled) && !Lists().Any(l => l.touchRect.gameObject == g)))).Concat(Rows());

	static kgRingScrollView[] Lists() => UnityEngine.Object.FindObjectsOfType<kgRingScrollView>();

	static IEnumerable<GameObject> Rows() =>
		Lists().SelectMany(l => l.wigetsContainer.GetComponentsInChildren<Transform>().Where(t => t.parent == l.wigetsContainer.transform).Select(t => t.gameObject));

	/// <summary>The screen as text: under each active root, the active labels' texts and the active buttons' names.</summary>
	public string Screen()
	{
		StringBuilder sb = new StringBuilder();
		HashSet<GameObject> tappable = new HashSet<GameObject>(Tappable());
		foreach (GameObject root in ActiveObjects().Where(g => g.transform.parent == null))
		{
			List<string> lines = new List<string>();
			foreach (Transform t in root.GetComponentsInChildren<Transform>())
			{
				foreach (UILabel label in t.GetComponents<UILabel>())
					if (label.enabled && !string.IsNullOrEmpty(label.text)) lines.Add("  " + label.text.Replace("\n", "\n  "));
				if (tappable.Contains(t.gameObject)) lines.Add("  [" + t.name + "]");
			}
			if (lines.Count > 0) sb.AppendLine(root.name).Append(string.Join(Environment.NewLine, lines)).AppendLine();
		}
		return sb.ToString();
	}

	/// <summary>The screen, when it changed since the last call; else null.</summary>
	public string ScreenIfChanged()
	{
		string screen = Screen();
		if (screen == lastScreen) return null;
		lastScreen = screen;
		return screen;
	}
}
