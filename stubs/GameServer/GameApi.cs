// Stand-in for the game's server: accounts in memory and the game-api calls of login, first setup, data download, the gacha, a purchase's end and the town's bonus NPCs.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GameServer
{
	public partial class Account
	{
		public string Uuid;
		public int PublicUserId;
		public string AccessToken;
		public string UserName = string.Empty;
		public int HomeTownAreaNo;
		public int LivingAreaNo;
		public int TutorialStep;
		public bool IsSetUserName;
		public bool IsTurnGacha;
		public bool IsSetHomeTownArea;
		public bool IsSetLivingArea;
		public bool IsMakeUserInit;
		// the account is registered with the sign-in bridge (its data backed up)
		public bool IsBridgeReg;
		public int GachaTroopsNo;
		public long Jewel;
		public int FriendPt;
		public int ItemMax;
		public int TroopsMax;
		public int GuardianMax;
		public int OffensePartyMax;
		public DateTime LastLogin;
		public bool IsLoginToday;
		public bool IsLoginBonusRead;
		public int ConsecutiveDays;
		public int CumulativeDays;
		// the bonus NPCs (resident, fairy, peddler) visiting the town today, each until its end time
		public List<BonusNpc> BonusNpcs = new List<BonusNpc>();
		// friends and the applicants waiting for this account's answer (publicUserIds), and the inbox
		public List<int> Friends = new List<int>();
		public List<int> FriendRequests = new List<int>();
		public List<Mail> Inbox = new List<Mail>();
	}

	// a message of the inbox; AppendType is a RECEIVED_ITEM_TYPE (0: none, 7: jewel), 0 once received (AppendCnt kept)
	public class Mail
	{
		public long No;
		public string Title;
		public string Text;
		public bool IsNew = true;
		public bool IsRead;
		public long Date = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		public int AppendType;
		public int AppendCnt;
	}

	// BONUS_NPC_TYPE 0: a resident with a BONUS_TYPE Kind (0: Value gold, 4: the weapons' production grade rate times Rate, 6: the plant's time
	// cut by Value %), 1: the peddler selling Num of an evolution material (ItemNo) for Jewel, 2: the fairy with jewels
	public class BonusNpc
	{
		public int Type;
		public int Kind;
		public decimal Rate = 1.0m;
		public int Value;
		public int ItemNo;
		public int Num;
		public int Jewel;
		public long StartTime;
		public long EndTime;
		// BONUS_STATUS 0: untaken, 1: a resident's taken bonus in effect, its EndTime the effect's end
		public int Status;
	}

	public partial class GameApi
	{
		// codes of WebAPI._ErrorMapping
		public const int ERR_SYSTEM = 990101;
		public const int ERR_VALIDATION = 990102;
		public const int ERR_TAMPER = 990105;
		public const int ERR_SESSION = 990106;
		public const int ERR_NONCE = 990112;
		public const int ERR_BRIDGE = 110201;
		public const int ERR_ACNT_BRIDGE = 110401;
		public const int ERR_ACNT_EXISTS = 110403;
		public const int ERR_TOKEN_BRIDGE = 110501;
		public const int ERR_TOKEN_NO_USER = 110502;
		public const int ERR_CHARGE_NO_TRAN = 200302;
		public const int ERR_BONUS_LACK_JEWEL = 121301;
		public const int ERR_NO_BONUS = 121302;
		public const int ERR_NO_MESSAGE = 120501;
		public const int ERR_NO_APPEND = 120502;
		public const int ERR_APPEND_RECEIVED = 120506;
		// SERVER_FRIEND_CODE
		public const int ERR_DELETE_NO_FRIEND = 190205;
		public const int ERR_ACCEPT_NOT_EXIST = 190301;
		public const int ERR_ACCEPT_BAD_STATUS = 190303;
		public const int ERR_REJECT_BAD_STATUS = 190403;
		public const int ERR_SEARCH_NOT_EXIST = 190501;
		public const int ERR_APPLY_NOT_EXIST = 190601;
		public const int ERR_APPLY_SELF = 190602;
		public const int ERR_APPLY_APPLIED = 190603;
		public const int ERR_APPLY_APPLIED_BY = 190604;
		public const int ERR_APPLY_ALREADY = 190607;

		// the login bonus of each day of a five-day run: {jewel, friendPt}; the store keeps no gold, so none pays gold
		private static readonly int[][] LoginBonus = { new[] { 0, 50 }, new[] { 0, 100 }, new[] { 1, 0 }, new[] { 0, 150 }, new[] { 5, 0 } };

		// a day's visitors stay six hours: a resident, the fairy bringing 100 jewels and the peddler (Peddlers)
		private const int BONUS_NPC_HOURS = 6;

		// the resident of each day of a three-day run, each bonus kind the client handles: {BONUS_TYPE, value, rate x10}, 2000 gold (two
		// facilities' first level-ups), the production grade rate 1.2 times, the plant's time cut by 10 % (CityNpcManager.GenDummyBonus's kinds)
		private static readonly int[][] Residents = { new[] { 0, 2000, 10 }, new[] { 4, 0, 12 }, new[] { 6, 10, 10 } };

		// the days the server's clock is moved on by (a test's own call, Server.PassDay)
		private int daysPassed;

		private readonly object sync = new object();

		private readonly string baseUrl;

		private readonly string resListUrl;

		private readonly HashSet<string> issuedUuids = new HashSet<string>();

		// native token -> the UUID it was issued for ("" for getNativeToken, which is sent without one)
		private readonly Dictionary<string, string> nativeTokens = new Dictionary<string, string>();

		// native session id -> UUID
		private readonly Dictionary<string, string> nativeSessions = new Dictionary<string, string>();

		private readonly Dictionary<string, Account> byUuid = new Dictionary<string, Account>();

		private readonly Dictionary<string, Account> byToken = new Dictionary<string, Account>();

		private int nextPublicUserId = 100001;

		private long nextMessageNo = 1;

		private long nextTranId = 1;

		// the store's receipts of purchases paid, with the jewels each buys; none unless a test pays one
		private readonly Random random = new Random();

		private readonly Dictionary<string, long> paidReceipts = new Dictionary<string, long>();

		public GameApi(string baseUrl, string resListUrl)
		{
			this.baseUrl = baseUrl;
			this.resListUrl = resListUrl;
		}

		public void SetPaid(string receiptData, long jewel)
		{
			lock (sync)
			{
				paidReceipts[receiptData] = jewel;
			}
		}

		// the sign-in bridge's gateway.native.session.create {UUID, deviceType, nativeToken}
		public Dictionary<string, object> CreateNativeSession(Dictionary<string, JsonElement> p)
		{
			lock (sync)
			{
				string uuid = Str(p, "UUID");
				string token = Str(p, "nativeToken");
				string owner;
				if (string.IsNullOrEmpty(uuid) || token == null || !nativeTokens.TryGetValue(token, out owner) || (owner != string.Empty && owner != uuid))
				{
					return Answer(ERR_BRIDGE);
				}
				nativeTokens.Remove(token);
				string sessionId = NewId();
				nativeSessions[sessionId] = uuid;
				return Answer(0, "nativeSessionId", sessionId, "sharedSecurityKey", NewId());
			}
		}

		public Dictionary<string, object> Call(string name, string accessToken, Dictionary<string, JsonElement> p)
		{
			lock (sync)
			{
				switch (name)
				{
				case "getUUID":
					string uuid = NewId();
					issuedUuids.Add(uuid);
					return Answer(0, "uuid", uuid, "nativeToken", NewToken(uuid));
				case "getNativeToken":
					return Answer(0, "nativeToken", NewToken(string.Empty));
				case "makeUserAcnt":
					return MakeUserAcnt(p);
				case "getAccessToken":
					return GetAccessToken(p);
				case "getResListFileURL":
					return Answer(0, "resListFileURL", resListUrl);
				case "getTransferInfo":
					// a device taking over an account: its own account's uuid, or a new one the transfer will bind
					string transferUuid = accessToken != null && byToken.TryGetValue(accessToken, out Account owner) ? owner.Uuid : NewId();
					issuedUuids.Add(transferUuid);
					return Answer(0, "uuid", transferUuid, "bridgeTransferUrl", baseUrl + "native/transfer?uuid=" + transferUuid);
				case "getBridgeRegInfo":
				case "getSupportInfo":
				case "setUserProfile":
				case "chkNGWord":
				case "setTutorialStep":
				case "makeUserInit":
				case "chkGeneric":
				case "chargeEnd":
				case "turnGacha":
				case "checkBonusNpc":
				case "getBonusNpc":
				case "getFriendList":
				case "searchFriend":
				case "applyFriend":
				case "acceptFriend":
				case "rejectFriend":
				case "deleteFriend":
				case "setStatusFriend":
				case "getMessage":
				case "setMessageRead":
				case "getMessageAppendData":
				case "deleteMessage":
				case "sell":
				case "protect":
				case "setOffenseParty":
				case "synthTroops":
				case "evoTroops":
				case "setWeapon":
				case "unsetWeapon":
				case "genWeapon":
				case "startLvlUpBarracks":
				case "startLvlUpPlant":
				case "startLvlUpDefense":
				case "skipLvlUpBarracks":
				case "skipLvlUpPlant":
				case "skipLvlUpDefense":
				case "startProduct":
				case "skipProduct":
				case "getGuardianInfo":
				case "getWeaponMaterialInfo":
				case "setChargeRatingInfo":
				case "getProductList":
				case "chargeBegin":
				case "getPopulationProductList":
				case "getVsMedalProductList":
				case "getBoxProductList":
				case "buyPopulation":
				case "buyVsMedal":
				case "buyBox":
				case "getGachaList":
				case "setCampaignCode":
				case "getQuestList":
				case "getHelperList":
				case "startBattle":
				case "endBattle":
				case "continueBattle":
				case "buyStrategy":
				case "setDefenseParty":
				case "setPvpTutorialDone":
				case "matchPvpPlayer":
				case "matchPvpPlayerNext":
				case "endPvpBattle":
				case "getPvpHist":
				case "setPvpStatus":
				case "getPvpRanking":
				case "getPvpRankingDetail":
					break;
				default:
					return Answer(ERR_SYSTEM);
				}
				Account account;
				if (accessToken == null || !byToken.TryGetValue(accessToken, out account))
				{
					return Answer(ERR_SESSION);
				}
				switch (name)
				{
				case "getBridgeRegInfo":
					return Answer(0, "bridgeRegUrl", baseUrl + "native/regist?uuid={UUID}");
				case "getSupportInfo":
					// the web pages the game opens in the browser: the notices (PvP banners), the support page (the other menu's inquiry) and the terms
					return Answer(0, "infoURL", baseUrl + "support/information", "helpURL", baseUrl + "support/", "ruleURL", baseUrl + "support/terms");
				case "setUserProfile":
					return SetUserProfile(account, p);
				case "chkNGWord":
					return Answer(NameRefusal(Str(p, "chkWord") ?? string.Empty));
				case "setTutorialStep":
					long? step = Num(p, "tutorialStepNo");
					if (step == null)
					{
						return Answer(ERR_VALIDATION);
					}
					account.TutorialStep = (int)step;
					return Answer(0);
				case "makeUserInit":
					MakeUserInit(account);
					return Answer(0);
				case "chargeEnd":
					return ChargeEnd(account, p);
				case "turnGacha":
					return TurnGacha(account, p);
				case "checkBonusNpc":
					return CheckBonusNpc(account);
				case "getBonusNpc":
					return GetBonusNpc(account, p);
				case "getFriendList":
					return Answer(0, "friendList", account.Friends.ConvertAll(FriendItem), "requestList", account.FriendRequests.ConvertAll(FriendItem));
				case "searchFriend":
					Account found = ById(Num(p, "publicUserId"));
					return found == null ? Answer(ERR_SEARCH_NOT_EXIST) : Answer(0, "friendList", new List<object> { FriendItem(found.PublicUserId) });
				case "applyFriend":
					return ApplyFriend(account, ById(Num(p, "publicUserId")));
				case "acceptFriend":
					return AcceptFriend(account, ById(Num(p, "publicUserId")));
				case "rejectFriend":
					return RejectFriend(account, Nums(p, "publicUserIdList"));
				case "deleteFriend":
					return DeleteFriend(account, ById(Num(p, "publicUserId")));
				case "setStatusFriend":
					// the new friends are seen: the store keeps no such mark, the client clears its count
					return Answer(0);
				case "getMessage":
					return GetMessage(account);
				case "setMessageRead":
					List<long> readNos = Nums(p, "messageReadNoList");
					account.Inbox.FindAll(m => readNos.Contains(m.No)).ForEach(m => m.IsRead = true);
					return Answer(0);
				case "getMessageAppendData":
					return GetMessageAppendData(account, Num(p, "messageNo"));
				case "deleteMessage":
					List<long> deleteNos = Nums(p, "messageNoList");
					account.Inbox.RemoveAll(m => deleteNos.Contains(m.No));
					return Answer(0);
				case "sell":
					return Sell(account, p);
				case "protect":
					return Protect(account, p);
				case "setOffenseParty":
					return SetOffenseParty(account, p);
				case "synthTroops":
					return SynthTroops(account, p);
				case "evoTroops":
					return EvoTroops(account, p);
				case "setWeapon":
					return SetWeapon(account, p);
				case "unsetWeapon":
					return UnsetWeapon(account, p);
				case "genWeapon":
					return GenWeapon(account, p);
				case "startLvlUpBarracks":
				case "startLvlUpPlant":
				case "startLvlUpDefense":
					return StartLevelUp(account, Array.IndexOf(FacilityNames, name.Substring(10).ToLowerInvariant()));
				case "skipLvlUpBarracks":
				case "skipLvlUpPlant":
				case "skipLvlUpDefense":
					return SkipLevelUp(account, Array.IndexOf(FacilityNames, name.Substring(9).ToLowerInvariant()));
				case "startProduct":
					return StartProduct(account, p);
				case "skipProduct":
					return SkipProduct(account);
				case "getGuardianInfo":
					return TakeProduct(account, p, PRODUCT_GUARDIAN);
				case "getWeaponMaterialInfo":
					return TakeProduct(account, p, PRODUCT_MATERIALS);
				case "setChargeRatingInfo":
					return SetChargeRatingInfo(account, p);
				case "getProductList":
					return GetProductList(account);
				case "chargeBegin":
					return ChargeBegin(account, p);
				case "getPopulationProductList":
					return ProductList("ShopPopulationInfos");
				case "getVsMedalProductList":
					return ProductList("ShopVsMedalInfos");
				case "getBoxProductList":
					return ProductList("ShopExpansionStoreInfos");
				case "buyPopulation":
					return Buy(account, p, "ShopPopulationInfos", 180401);
				case "buyVsMedal":
					return Buy(account, p, "ShopVsMedalInfos", 180601);
				case "buyBox":
					return Buy(account, p, "ShopExpansionStoreInfos", 180801);
				case "getGachaList":
					return GetGachaList();
				case "setCampaignCode":
					return SetCampaignCode(account, p);
				case "getQuestList":
					return GetQuestList(account);
				case "getHelperList":
					return GetHelperList(account);
				case "startBattle":
					return StartBattle(account, p);
				case "endBattle":
					return EndBattle(account, p);
				case "continueBattle":
					return ContinueBattle(account, p);
				case "buyStrategy":
					return BuyStrategy(account, p);
				case "setDefenseParty":
				case "setPvpTutorialDone":
				case "matchPvpPlayer":
				case "matchPvpPlayerNext":
				case "endPvpBattle":
				case "getPvpHist":
				case "setPvpStatus":
				case "getPvpRanking":
				case "getPvpRankingDetail":
					return PvpCall(account, name, p);
				default:
					return ChkGeneric(account, p);
				}
			}
		}

		private Dictionary<string, object> MakeUserAcnt(Dictionary<string, JsonElement> p)
		{
			string uuid = TakeSession(p);
			if (uuid == null || !issuedUuids.Contains(uuid))
			{
				return Answer(ERR_ACNT_BRIDGE);
			}
			if (byUuid.ContainsKey(uuid))
			{
				return Answer(ERR_ACNT_EXISTS);
			}
			Account account = new Account();
			account.Uuid = uuid;
			account.PublicUserId = nextPublicUserId++;
			byUuid[uuid] = account;
			Login(account);
			return Answer(0, "accessToken", account.AccessToken);
		}

		private Dictionary<string, object> GetAccessToken(Dictionary<string, JsonElement> p)
		{
			string uuid = TakeSession(p);
			Account account;
			if (uuid == null)
			{
				return Answer(ERR_TOKEN_BRIDGE);
			}
			if (!byUuid.TryGetValue(uuid, out account))
			{
				return Answer(ERR_TOKEN_NO_USER);
			}
			Login(account);
			return Answer(0, "accessToken", account.AccessToken,
				"isSetUserName", Flag(account.IsSetUserName), "isTurnGacha", Flag(account.IsTurnGacha), "isSetHomeTownArea", Flag(account.IsSetHomeTownArea),
				"isSetLivingArea", Flag(account.IsSetLivingArea), "isMakeUserInit", Flag(account.IsMakeUserInit), "userName", account.UserName,
				"gachaTroopsNo", account.GachaTroopsNo, "homeTownAreaNo", account.HomeTownAreaNo, "livingAreaNo", account.LivingAreaNo,
				"isBRIDGEReg", Flag(account.IsBridgeReg));
		}

		// the client reads a flag as a number, not zero for true (JSONSupport.getBool)
		private static int Flag(bool value)
		{
			return value ? 1 : 0;
		}

		private string TakeSession(Dictionary<string, JsonElement> p)
		{
			string sessionId = Str(p, "nativeSessionId");
			string uuid;
			if (sessionId == null || !nativeSessions.TryGetValue(sessionId, out uuid))
			{
				return null;
			}
			nativeSessions.Remove(sessionId);
			return uuid;
		}

		// a new access token each login; the first login of a day counts for the login bonus days, pays that day's bonus and brings the day's visitors
		private void Login(Account account)
		{
			if (account.AccessToken != null)
			{
				byToken.Remove(account.AccessToken);
			}
			account.AccessToken = NewId();
			byToken[account.AccessToken] = account;
			account.IsLoginBonusRead = false;
			DateTime today = DateTime.Now.AddDays(daysPassed).Date;
			if (account.LastLogin.Date != today)
			{
				account.IsLoginToday = true;
				account.ConsecutiveDays = (account.LastLogin.Date == today.AddDays(-1)) ? account.ConsecutiveDays + 1 : 1;
				account.CumulativeDays++;
				int[] bonus = TodaysLoginBonus(account);
				account.Jewel += bonus[0];
				account.FriendPt += bonus[1];
				long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), end = now + BONUS_NPC_HOURS * 3600;
				int[] resident = Residents[(account.CumulativeDays - 1) % Residents.Length];
				account.BonusNpcs = new List<BonusNpc> { new BonusNpc { Type = 0, Kind = resident[0], Value = resident[1], Rate = resident[2] * 0.1m, StartTime = now, EndTime = end },
					new BonusNpc { Type = 2, Value = 100, StartTime = now, EndTime = end } };
				account.BonusNpcs.AddRange(Peddlers(now, end));
			}
			account.LastLogin = DateTime.Now.AddDays(daysPassed);
		}

		public void PassDay()
		{
			lock (sync)
			{
				daysPassed++;
			}
		}

		// the sign-in bridge's registration page, opened in the browser with the account's uuid: the account is registered (backed up)
		public bool RegisterBridge(string uuid)
		{
			lock (sync)
			{
				Account account;
				if (uuid == null || !byUuid.TryGetValue(uuid, out account))
				{
					return false;
				}
				account.IsBridgeReg = true;
				return true;
			}
		}

		// the sign-in bridge's transfer page, opened in the browser with the uuid the new device was given and the player ID of an account
		// registered there: that account moves to the uuid, whose next login is that account's
		public bool TransferBridge(string uuid, string publicUserId)
		{
			lock (sync)
			{
				Account account = long.TryParse(publicUserId, out long id) ? ById(id) : null;
				if (uuid == null || !issuedUuids.Contains(uuid) || account == null || !account.IsBridgeReg)
				{
					return false;
				}
				byUuid.Remove(account.Uuid);
				account.Uuid = uuid;
				byUuid[uuid] = account;
				return true;
			}
		}

		// a name's check: empty (110701) or holding the stand-in's one NG word, 運営 (the staff), refused (110705)
		private static int NameRefusal(string name) => name.Trim().Length == 0 ? 110701 : name.Contains("運営") ? 110705 : 0;

		// registType 1: name, 2: home town area, 3: living area, 4: all three (RS.User.setName/setHomeTown/setlivingArea/setProfile)
		private Dictionary<string, object> SetUserProfile(Account account, Dictionary<string, JsonElement> p)
		{
			long type = Num(p, "registType") ?? 0;
			string userName = Str(p, "userName") ?? string.Empty;
			int home = (int)(Num(p, "homeTownAreaNo") ?? 0);
			int living = (int)(Num(p, "livingAreaNo") ?? 0);
			bool setName = type == 1 || type == 4;
			bool setHome = type == 2 || type == 4;
			bool setLiving = type == 3 || type == 4;
			if (!setName && !setHome && !setLiving)
			{
				return Answer(ERR_VALIDATION);
			}
			int refusal = setName ? NameRefusal(userName) : 0;
			if (refusal != 0)
			{
				return Answer(refusal);
			}
			if (setHome && home <= 0)
			{
				return Answer(110702);
			}
			if (setLiving && living <= 0)
			{
				return Answer(110703);
			}
			if (setName)
			{
				account.UserName = userName;
				account.IsSetUserName = true;
			}
			if (setHome)
			{
				account.HomeTownAreaNo = home;
				account.IsSetHomeTownArea = true;
			}
			if (setLiving)
			{
				account.LivingAreaNo = living;
				account.IsSetLivingArea = true;
			}
			return Answer(0);
		}

		// a receipt the store has not been paid for is unpaid: no transaction; a paid one is credited once, and the price of the
		// purchase begun (tranId) counts to the month's spending
		private Dictionary<string, object> ChargeEnd(Account account, Dictionary<string, JsonElement> p)
		{
			string receipt = Str(p, "receiptData") ?? string.Empty;
			long jewel;
			if (!paidReceipts.TryGetValue(receipt, out jewel))
			{
				return Answer(ERR_CHARGE_NO_TRAN);
			}
			paidReceipts.Remove(receipt);
			account.Jewel += jewel;
			if (account.Charges.Remove(Num(p, "tranId") ?? 0, out int productId))
			{
				account.Charged[DateTime.Now.ToString("yyyyMM")] = Charged(account) + Price(Array.Find(Products("ShopJewelInfos"), j => Int(j, "ProductId") == productId));
			}
			return Answer(0, "jewel", jewel, "jewelTotal", account.Jewel);
		}

		// turnCnt draws of the gacha gachaNo for its points (one draw's, or the multi draw's); the tutorial's first draw is free, and
		// its first troop is the one login reports
		private Dictionary<string, object> TurnGacha(Account account, Dictionary<string, JsonElement> p)
		{
			long count = Num(p, "turnCnt") ?? 0;
			int[] gacha = Array.Find(Gachas, g => g[1] == Num(p, "gachaNo"));
			if (count <= 0)
			{
				return Answer(ERR_VALIDATION);
			}
			int cost = gacha == null ? 0 : count == 1 ? gacha[3] : gacha[4];
			if (gacha == null || (account.IsTurnGacha && (gacha[2] == 0 ? account.FriendPt : account.Jewel) < cost))
			{
				return Answer(gacha == null ? 121103 : 121101);
			}
			if (account.IsTurnGacha && gacha[2] == 0)
			{
				account.FriendPt -= cost;
			}
			else if (account.IsTurnGacha)
			{
				account.Jewel -= cost;
			}
			Dictionary<string, object> drawn = Draw(account, count, gacha[5]);
			if (!account.IsTurnGacha)
			{
				account.IsTurnGacha = true;
				account.GachaTroopsNo = (int)((Dictionary<string, object>)((List<object>)drawn["troopsList"])[0])["troopsNo"];
			}
			return drawn;
		}

		private static int[] TodaysLoginBonus(Account account)
		{
			return LoginBonus[(account.ConsecutiveDays - 1) % LoginBonus.Length];
		}

		// the visitors still in town
		private static List<BonusNpc> Visiting(Account account)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			return account.BonusNpcs.FindAll(npc => npc.StartTime <= now && now < npc.EndTime);
		}

		// rate (a resident's production grade rate) is read as a real number, so it is written with its decimal point
		private static Dictionary<string, object> CheckBonusNpc(Account account)
		{
			List<object> list = Visiting(account).ConvertAll(npc => (object)Obj("bonusNpcType", npc.Type, "startTime", npc.StartTime, "endTime", npc.EndTime,
				"value", npc.Value, "itemNo", npc.ItemNo, "num", npc.Num, "jewel", npc.Jewel, "bonusType", npc.Kind, "rate", npc.Rate, "bonusStatus", npc.Status));
			return Answer(0, "bonusNpcListCnt", list.Count, "bonusNpcList", list);
		}

		// the visitor of bonusNpcType leaves (a resident's grade rate or time cut stays listed as in effect for its hour); its bonus is the account's
		// (the client adds it on its side), the peddler's goods for its jewels; the plant's time cut holds for the client's hour
		// (CommonData.NPC_PLANT_BONUS_TIME); the grade rate has no success draw here to raise
		private static Dictionary<string, object> GetBonusNpc(Account account, Dictionary<string, JsonElement> p)
		{
			long type = Num(p, "bonusNpcType") ?? -1;
			BonusNpc npc = Visiting(account).Find(v => v.Type == type && v.Status == 0);
			if (npc == null || (npc.Type == 1 && account.Jewel < npc.Jewel))
			{
				return Answer(npc == null ? ERR_NO_BONUS : ERR_BONUS_LACK_JEWEL);
			}
			if (npc.Type == 0 && npc.Kind != 0)
			{
				npc.Status = 1;
				npc.EndTime = Now() + 60 * 60;
			}
			else
			{
				account.BonusNpcs.Remove(npc);
			}
			if (npc.Type == 2)
			{
				account.Jewel += npc.Value;
			}
			else if (npc.Type == 1)
			{
				account.Jewel -= npc.Jewel;
				AddItem(account, "evolutionMaterial", npc.ItemNo, npc.Num);
			}
			else if (npc.Kind == 6)
			{
				account.PlantTimeCut = npc.Value;
				account.PlantTimeCutEnd = Now() + 60 * 60;
			}
			else if (npc.Kind == 0)
			{
				account.Gold += npc.Value;
			}
			return Answer(0);
		}

		// friends: the other account's line in a list; the store keeps no castle rank nor troop levels, so each is the first
		private object FriendItem(int publicUserId)
		{
			Account other = ById(publicUserId);
			Troop leader = Leader(other);
			return Obj("publicUserId", other.PublicUserId, "userName", other.UserName, "nationRank", 1, "lastPlayDate", new DateTimeOffset(other.LastLogin).ToUnixTimeSeconds(),
				"troopsNo", leader?.No ?? 0, "troopsLvl", leader?.Lvl ?? 1, "limitBreakCnt", 0, "troopsWeaponNo", leader?.WeaponNo ?? 0);
		}

		private Account ById(long? publicUserId)
		{
			foreach (Account account in byUuid.Values)
			{
				if (account.PublicUserId == publicUserId)
				{
					return account;
				}
			}
			return null;
		}

		// the request waits in the other account's list
		private static Dictionary<string, object> ApplyFriend(Account account, Account other)
		{
			int code = other == null ? ERR_APPLY_NOT_EXIST : other == account ? ERR_APPLY_SELF : account.Friends.Contains(other.PublicUserId) ? ERR_APPLY_ALREADY
				: other.FriendRequests.Contains(account.PublicUserId) ? ERR_APPLY_APPLIED : account.FriendRequests.Contains(other.PublicUserId) ? ERR_APPLY_APPLIED_BY : 0;
			if (code == 0)
			{
				other.FriendRequests.Add(account.PublicUserId);
			}
			return Answer(code);
		}

		// both become friends; the applicant hears of it in the inbox
		private Dictionary<string, object> AcceptFriend(Account account, Account other)
		{
			if (other == null)
			{
				return Answer(ERR_ACCEPT_NOT_EXIST);
			}
			if (!account.FriendRequests.Remove(other.PublicUserId))
			{
				return Answer(ERR_ACCEPT_BAD_STATUS);
			}
			account.Friends.Add(other.PublicUserId);
			other.Friends.Add(account.PublicUserId);
			Post(other, "フレンド承認", account.UserName + "さんがフレンド申請を承認しました。", 0, 0);
			return Answer(0);
		}

		private static Dictionary<string, object> RejectFriend(Account account, List<long> publicUserIds)
		{
			if (!publicUserIds.TrueForAll(id => account.FriendRequests.Contains((int)id)))
			{
				return Answer(ERR_REJECT_BAD_STATUS);
			}
			account.FriendRequests.RemoveAll(id => publicUserIds.Contains(id));
			return Answer(0);
		}

		private static Dictionary<string, object> DeleteFriend(Account account, Account other)
		{
			if (other == null || !account.Friends.Remove(other.PublicUserId))
			{
				return Answer(ERR_DELETE_NO_FRIEND);
			}
			other.Friends.Remove(account.PublicUserId);
			return Answer(0);
		}

		// the staff's post {publicUserId, title, textBody, jewel}: a message, with its jewels if any, reaches that account's inbox
		public Dictionary<string, object> StaffPost(Dictionary<string, JsonElement> p)
		{
			lock (sync)
			{
				Account account = ById(Num(p, "publicUserId"));
				long jewel = Num(p, "jewel") ?? 0;
				if (account == null)
				{
					return Answer(ERR_VALIDATION);
				}
				Post(account, Str(p, "title") ?? string.Empty, Str(p, "textBody") ?? string.Empty, jewel > 0 ? 7 : 0, (int)jewel);
				return Answer(0);
			}
		}

		private void Post(Account account, string title, string text, int appendType, int appendCnt)
		{
			account.Inbox.Add(new Mail { No = nextMessageNo++, Title = title, Text = text, AppendType = appendType, AppendCnt = appendCnt });
		}

		// the inbox; what it lists is no longer new
		private static Dictionary<string, object> GetMessage(Account account)
		{
			List<object> list = account.Inbox.ConvertAll(m => (object)Obj("messageNo", m.No, "title", m.Title, "textBody", m.Text, "isRead", Flag(m.IsRead),
				"receiveDate", m.Date, "appendDataType", m.AppendType, "appendDataValue1", 0, "appendDataValue2", 0, "appendDataCnt", m.AppendCnt));
			account.Inbox.ForEach(m => m.IsNew = false);
			return Answer(0, "messageListCnt", list.Count, "messageList", list);
		}

		// the attachment is the account's, once: the stand-in's attachments are jewels
		private static Dictionary<string, object> GetMessageAppendData(Account account, long? messageNo)
		{
			Mail mail = account.Inbox.Find(m => m.No == messageNo);
			if (mail == null)
			{
				return Answer(ERR_NO_MESSAGE);
			}
			if (mail.AppendType == 0)
			{
				return Answer(mail.AppendCnt > 0 ? ERR_APPEND_RECEIVED : ERR_NO_APPEND);
			}
			account.Jewel += mail.AppendCnt;
			mail.AppendType = 0;
			mail.IsRead = true;
			return Answer(0);
		}

		// the town is founded: facilities at level 1 and the first slot sizes
		// the town is founded: facilities at level 1, the first slot sizes and a crystal
		private static void MakeUserInit(Account account)
		{
			if (account.IsMakeUserInit)
			{
				return;
			}
			account.IsMakeUserInit = true;
			foreach (Facility facility in account.Facilities.Values)
			{
				facility.Lvl = 1;
			}
			GiveFirstCrystal(account);
			FormFirstParty(account);
			account.ItemMax = 50;
			account.TroopsMax = 50;
			account.GuardianMax = 20;
			account.OffensePartyMax = 5;
		}

		// commands: section names separated by commas; the answer holds one object per section, under its name
		private Dictionary<string, object> ChkGeneric(Account account, Dictionary<string, JsonElement> p)
		{
			string commands = Str(p, "commands");
			if (string.IsNullOrEmpty(commands))
			{
				return Answer(ERR_VALIDATION);
			}
			Dictionary<string, object> answer = Answer(0);
			foreach (string command in commands.Split(','))
			{
				string section = command.Trim();
				Dictionary<string, object> value = Section(account, section);
				if (value == null)
				{
					return Answer(ERR_VALIDATION);
				}
				answer[section] = value;
			}
			return answer;
		}

		private static Dictionary<string, object> Section(Account account, string section)
		{
			switch (section)
			{
			case "basic":
				return Basic(account);
			case "jewel":
				return Obj("castle_jewel", account.Jewel);
			case "pvp":
				return PvpSection(account);
			case "ticket":
			case "defenseParty":
				return PvpSection(account, section);
			case "friend":
				return Obj();
			case "msg":
				return Obj("newMessageCnt", account.Inbox.FindAll(m => m.IsNew).Count, "notReadMessageCnt", account.Inbox.FindAll(m => !m.IsRead).Count);
			case "helper":
				return Obj("friendsUsedHelperNum", 0, "nonFriendsUsedHelperNum", 0, "friendPt", account.FriendPt);
			case "profile":
				return Obj("publicUserId", account.PublicUserId, "userName", account.UserName,
					"homeTownArea", account.HomeTownAreaNo, "livingArea", account.LivingAreaNo);
			case "feed":
				// the town's headline: the account's own news
				return Obj("listCnt", 1, "list", new List<object> { Obj("orderNo", 0, "info", account.UserName + "の王国 連続ログイン" + account.ConsecutiveDays + "日目") });
			case "info":
				// the notice page the client ships (Resources/HTML)
				return Obj("url", "information.html");
			case "loginBonus":
				// the day's bonus is announced once, at the first entry to the town of a start (its first read after the login) past its
				// tutorials (up to the versus introduction's end), where the client shows the announcements
				bool announce = account.IsLoginToday && account.IsPvpTutorialDone && !account.IsLoginBonusRead;
				account.IsLoginToday &= !announce;
				account.IsLoginBonusRead = true;
				int[] today = TodaysLoginBonus(account);
				List<object> days = new List<object>();
				for (int i = 0; i < LoginBonus.Length; i++)
				{
					days.Add(Obj("days", i + 1, "jewel", LoginBonus[i][0], "friendPt", LoginBonus[i][1], "gold", 0));
				}
				return Obj("isLogin", announce ? 1 : 0, "consecutiveDays", account.ConsecutiveDays, "cumulativeDays", account.CumulativeDays,
					"consecutiveBonusFriendPt", today[1], "consecutiveBonusGold", 0, "consecutiveBonusJewel", today[0],
					"cumulativeBonusFriendPt", 0, "cumulativeBonusGold", 0, "cumulativeBonusJewel", 0,
					"consecutiveListCnt", days.Count, "consecutiveList", days);
			case "slot":
				return Obj("itemMax", account.ItemMax, "troopsMax", account.TroopsMax, "guardianMax", account.GuardianMax, "offensePartyMax", account.OffensePartyMax);
			case "setting":
				// the campaign menu shows while the store holds campaign codes
				return Obj("showPrivilegeUI", Flag(CampaignCodes.Count > 0));
			default:
				return KeptSection(account, section) ?? TownSection(account, section);
			}
		}

		public static Dictionary<string, object> Answer(int result, params object[] pairs)
		{
			Dictionary<string, object> answer = Obj(pairs);
			answer["result"] = result;
			return answer;
		}

		private static Dictionary<string, object> Obj(params object[] pairs)
		{
			Dictionary<string, object> answer = new Dictionary<string, object>();
			for (int i = 0; i + 1 < pairs.Length; i += 2)
			{
				answer[(string)pairs[i]] = pairs[i + 1];
			}
			return answer;
		}

		private string NewToken(string uuid)
		{
			string token = NewId();
			nativeTokens[token] = uuid;
			return token;
		}

		private static string NewId()
		{
			return Guid.NewGuid().ToString("N");
		}

		private static string Str(Dictionary<string, JsonElement> p, string key)
		{
			JsonElement e;
			return (p.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String) ? e.GetString() : null;
		}

		private static List<long> Nums(Dictionary<string, JsonElement> p, string key)
		{
			JsonElement e;
			List<long> list = new List<long>();
			if (p.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement n in e.EnumerateArray())
				{
					list.Add(n.GetInt64());
				}
			}
			return list;
		}

		private static long? Num(Dictionary<string, JsonElement> p, string key)
		{
			JsonElement e;
			long n;
			return (p.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt64(out n)) ? n : (long?)null;
		}
	}
}
