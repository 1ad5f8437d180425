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
		public int GachaTroopsNo;
		public long Jewel;
		public int FriendPt;
		public int BarracksLvl;
		public int PlantLvl;
		public int DefenseLvl;
		public int ItemMax;
		public int TroopsMax;
		public int GuardianMax;
		public int OffensePartyMax;
		public DateTime LastLogin;
		public bool IsLoginToday;
		public int ConsecutiveDays;
		public int CumulativeDays;
		// the bonus NPCs (resident, fairy) visiting the town today, each until its end time
		public List<BonusNpc> BonusNpcs = new List<BonusNpc>();
	}

	// BONUS_NPC_TYPE 0: a resident with a BONUS_TYPE (0: gold), 2: the fairy with jewels
	public class BonusNpc
	{
		public int Type;
		public int Value;
		public long StartTime;
		public long EndTime;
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
		public const int ERR_NO_BONUS = 121302;

		// the login bonus of each day of a five-day run: {jewel, friendPt}; the store keeps no gold, so none pays gold
		private static readonly int[][] LoginBonus = { new[] { 0, 50 }, new[] { 0, 100 }, new[] { 1, 0 }, new[] { 0, 150 }, new[] { 5, 0 } };

		// a day's visitors stay six hours: a resident bringing 500 gold (the client adds it) and the fairy bringing 100 jewels
		private const int BONUS_NPC_HOURS = 6;

		// the player's guardians, crystals, tickets and defense: no API served here gives any, so each of these sections lists none
		private static readonly string[] ListSections = { "guardian", "crystal", "ticket", "defenseParty" };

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
				case "setUserProfile":
				case "setTutorialStep":
				case "makeUserInit":
				case "chkGeneric":
				case "chargeEnd":
				case "turnGacha":
				case "checkBonusNpc":
				case "getBonusNpc":
				case "sell":
				case "protect":
				case "setOffenseParty":
				case "synthTroops":
				case "evoTroops":
				case "setWeapon":
				case "unsetWeapon":
				case "genWeapon":
				case "getQuestList":
				case "getHelperList":
				case "startBattle":
				case "endBattle":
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
				case "setUserProfile":
					return SetUserProfile(account, p);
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
				case "getQuestList":
					return GetQuestList(account);
				case "getHelperList":
					return GetHelperList(account);
				case "startBattle":
					return StartBattle(account, p);
				case "endBattle":
					return EndBattle(account, p);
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
				"gachaTroopsNo", account.GachaTroopsNo, "homeTownAreaNo", account.HomeTownAreaNo, "livingAreaNo", account.LivingAreaNo);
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
			DateTime today = DateTime.Now.Date;
			if (account.LastLogin.Date != today)
			{
				account.IsLoginToday = true;
				account.ConsecutiveDays = (account.LastLogin.Date == today.AddDays(-1)) ? account.ConsecutiveDays + 1 : 1;
				account.CumulativeDays++;
				int[] bonus = TodaysLoginBonus(account);
				account.Jewel += bonus[0];
				account.FriendPt += bonus[1];
				long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), end = now + BONUS_NPC_HOURS * 3600;
				account.BonusNpcs = new List<BonusNpc> { new BonusNpc { Type = 0, Value = 500, StartTime = now, EndTime = end }, new BonusNpc { Type = 2, Value = 100, StartTime = now, EndTime = end } };
			}
			account.LastLogin = DateTime.Now;
		}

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
			if (setName && userName.Trim().Length == 0)
			{
				return Answer(110701);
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

		// a receipt the store has not been paid for is unpaid: no transaction; a paid one is credited once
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
			return Answer(0, "jewel", jewel, "jewelTotal", account.Jewel);
		}

		// turnCnt draws; the first troop drawn is the one login reports
		private Dictionary<string, object> TurnGacha(Account account, Dictionary<string, JsonElement> p)
		{
			long count = Num(p, "turnCnt") ?? 0;
			if (count <= 0)
			{
				return Answer(ERR_VALIDATION);
			}
			Dictionary<string, object> drawn = Draw(account, count);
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

		// rate (a resident's production grade rate) is read as a real number, so it is written with its decimal point (1.0m)
		private static Dictionary<string, object> CheckBonusNpc(Account account)
		{
			List<object> list = Visiting(account).ConvertAll(npc => (object)Obj("bonusNpcType", npc.Type, "startTime", npc.StartTime, "endTime", npc.EndTime,
				"value", npc.Value, "itemNo", 0, "num", 0, "jewel", 0, "bonusType", 0, "rate", 1.0m));
			return Answer(0, "bonusNpcListCnt", list.Count, "bonusNpcList", list);
		}

		// the visitor of bonusNpcType leaves; the fairy's jewels are the account's
		private static Dictionary<string, object> GetBonusNpc(Account account, Dictionary<string, JsonElement> p)
		{
			long type = Num(p, "bonusNpcType") ?? -1;
			BonusNpc npc = Visiting(account).Find(v => v.Type == type);
			if (npc == null)
			{
				return Answer(ERR_NO_BONUS);
			}
			account.BonusNpcs.Remove(npc);
			if (npc.Type == 2)
			{
				account.Jewel += npc.Value;
			}
			return Answer(0);
		}

		// the town is founded: facilities at level 1 and the first slot sizes
		private static void MakeUserInit(Account account)
		{
			if (account.IsMakeUserInit)
			{
				return;
			}
			account.IsMakeUserInit = true;
			account.BarracksLvl = 1;
			account.PlantLvl = 1;
			account.DefenseLvl = 1;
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
			if (Array.IndexOf(ListSections, section) >= 0)
			{
				return Obj("listCnt", 0, "list", new List<object>());
			}
			switch (section)
			{
			case "basic":
				// facility levels; no level-up or production is running (flags 0, end times 0)
				return Obj("barracks", account.BarracksLvl, "barracksFlg", 0, "barracksLvCost", 0L,
					"plant", account.PlantLvl, "plantFlg", 0, "plantLvcost", 0L, "defense", account.DefenseLvl, "defenseFlg", 0, "defenseLvCost", 0L,
					"plantCrystal", 0, "plantCrystalFlg", 0L, "plantCoin", 0L, "plantCoinFlg", 0);
			case "jewel":
				return Obj("castle_jewel", account.Jewel);
			case "pvp":
				return Obj("lastRankingURL", string.Empty, "defenseNewCnt", 0, "isTutorialDone", 0);
			case "friend":
				return Obj();
			case "msg":
				return Obj("newMessageCnt", 0, "notReadMessageCnt", 0);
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
				// the day's bonus is announced once, at the day's first entry to the town
				bool announce = account.IsLoginToday;
				account.IsLoginToday = false;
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
				return Obj("showPrivilegeUI", 0);
			default:
				return KeptSection(account, section);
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

		private static long? Num(Dictionary<string, JsonElement> p, string key)
		{
			JsonElement e;
			long n;
			return (p.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt64(out n)) ? n : (long?)null;
		}
	}
}
