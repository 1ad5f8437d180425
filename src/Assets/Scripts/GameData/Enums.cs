/*
 * Declares the shared enumerations for game data and server replies: categories for units, rarity,
 * elements, items and buildings, sort keys, icon kinds, and result codes for each server feature.
 * Most enums use implicit numbering from 0, so a member's position decides its integer, and
 * inserting a member renumbers every member after it. Some pin their values instead, using -1 or
 * -2 as out-of-range markers, 99 as a catch-all, or starting at 1 with no zero member. Every
 * SERVER_..._CODE enum maps OK to 0 and keeps most failures as six-digit values, where the members
 * of one operation share leading digits.
 */
namespace Share
{
    /// <summary>
    /// With a single member, APP_IDENTIFIER_PC is 0, the same value as default(AppInfo).
    /// </summary>
    public enum AppInfo
    {
        APP_IDENTIFIER_PC,
    }

    public enum BALLOON_ICON_TYPE
    {
        EXCLAMATION,
        CRACKER,
        JEWEL,
        TREASURE_BOX,
    }

    public enum BONUS_NPC_TYPE
    {
        NORMAL,
        PEDDLER,
        FAIRY,
    }

    /// <summary>
    /// UNTAKEN is 0, so a zero-initialised field or default(BONUS_STATUS) reads as UNTAKEN.
    /// </summary>
    public enum BONUS_STATUS
    {
        UNTAKEN,
        DOING,
    }

    /// <summary>
    /// The values are pinned explicitly but equal the implicit numbering 0 to 8; because they are
    /// explicit, reordering these lines does not renumber them.
    /// </summary>
    public enum BONUS_TYPE
    {
        GOLD = 0,
        POPULATION = 1,
        MATERIAL = 2,
        POPULATION_INCREMENT_SPEED_UP = 3,
        PRODUCTION_GRADE_RATE_UP = 4,
        POWERUP_GRADE_RATE_UP = 5,
        CUT_PLANT_TIME = 6,
        EVOLUTION_MATERIAL = 7,
        JEWEL = 8,
    }

    /// <summary>
    /// Members come in UP/MAX_UP pairs, so each stat's UP value is even and its MAX_UP is the next
    /// odd number: POWER_UP 0 and POWER_MAX_UP 1, through ATTACK_RANGE_UP 8 and ATTACK_RANGE_MAX_UP
    /// 9.
    /// </summary>
    public enum CHARGE_STATUS_ICON_TYPE
    {
        POWER_UP,
        POWER_MAX_UP,
        SPEED_UP,
        SPEED_MAX_UP,
        BOW_RANGE_UP,
        BOW_RANGE_MAX_UP,
        BULLET_UP,
        BULLET_MAX_UP,
        ATTACK_RANGE_UP,
        ATTACK_RANGE_MAX_UP,
    }

    /// <summary>
    /// NONE is 0, so it is also the type's default value.
    /// </summary>
    public enum CLEAR_BONUS_TYPE
    {
        NONE,
        JEWEL,
        GENERAL,
        WEAPON,
    }

    /// <summary>
    /// OK is 0, so an uninitialised value of this type reads as OK rather than as an alert.
    /// </summary>
    public enum COMBLINE_TROOPS_ALERT
    {
        OK,
        RARE_TROOPS,
        RARE_WEAPON,
        RARE_TROOPS_AND_WEAPON,
        EXCEED_LIMIT_TROOPS,
        EXCEED_LIMIT_OVER,
    }

    /// <summary>
    /// The ordinals rise from BLUE 0 to RED 4, so integer comparisons order the colours as
    /// declared.
    /// </summary>
    public enum COMBO_COLOR
    {
        BLUE,
        GREEN,
        YELLOW,
        ORANGE,
        RED,
    }

    /// <summary>
    /// Apart from GOLD 0 and CRYSTAL 10, the members come in three-tier runs: materials 1 to 3,
    /// weapons 4 to 6 and troops 7 to 9, with each run listing its tiers in the same order.
    /// </summary>
    public enum DROP_ITEM
    {
        GOLD,
        MATERIAL_NORMAL,
        MATERIAL_SILVER,
        MATERIAL_GORL,
        WEAPON_NOAMAL,
        WEAPON_SILVER,
        WEAPON_GOLD,
        TROOPS_NORMAL,
        TROOPS_SILVER,
        TROOPS_GOLD,
        CRYSTAL,
    }

    public enum DROP_UNIT_TYPE
    {
        SOLDIER,
        OBJECT,
        BOSS,
    }

    public enum EDIT_TYPE
    {
        NONE,
        PARTY,
        DEFENSE,
    }

    /// <summary>
    /// The five elements take 0 to 4 contiguously, while ALL (-2) and NONE (-1) sit below zero,
    /// outside that range; note that default(ELEMENT_TYPE) is therefore FIRE, not NONE.
    /// </summary>
    public enum ELEMENT_TYPE
    {
        ALL = -2,
        NONE = -1,
        FIRE = 0,
        LEAF = 1,
        WATER = 2,
        BRIGHT = 3,
        DARK = 4,
    }

    public enum EVOLUTION_MATERIAL_TYPE
    {
        SPIRIT,
        TECHNICAL,
        BODY,
    }

    /// <summary>
    /// OK is 0, so a value that was never set reads as OK.
    /// </summary>
    public enum EVOLUTION_TROOPS_STATE
    {
        OK,
        LACK_MATERIAL,
        LACK_LEVEL,
        LACK_GOLD,
        NO_EVOLUTION,
    }

    public enum FACTORY_TYPE
    {
        KING_CASTLE,
        BARRACKS,
        PLANT,
        DEFENSE,
    }

    public enum GACHA_CONSUME_PT_TYPE
    {
        FRIEND_POINT,
        JEWEL,
    }

    public enum GACHA_TYPE
    {
        FRIEND,
        RARE,
        EVENT,
    }

    public enum GUARDIAN_SKILL_TYPE
    {
        HP,
        ATTACK,
        SPEED,
        BEARING,
        GUARD,
        RECOVER,
        INTERCEPT,
        LUCK,
        COERCION,
        ENHANCEMENT,
    }

    public enum GUARDIAN_TYPE
    {
        GREAT_DRAGON,
        OCTOPUS,
        MINOTAUR,
        WYBURN,
        GP,
    }

    public enum HELPER_TYPE
    {
        FRINED,
        OTHERS,
        NPC,
    }

    public enum ITEM_TYPE
    {
        WEAPON,
        CRYSTAL,
        WEAPON_MATERIAL,
        EVOLUTION_MATERIAL,
    }

    /// <summary>
    /// Each prefix has seven members in one fixed unit order (KNIGHT, CAVALRY, ARCHER, GUNNER,
    /// WIZARD, BOMBER, HEAVY_TANK), so the blocks start at multiples of 7: N 0, HN 7, R 14, SR 21,
    /// UR 28, E 35, MB 42, with TRAINING_GENERAL at 49. For example, R_ARCHER is 14 + 2 = 16. The
    /// first five blocks follow RARITY order, so a block's start is the RARITY ordinal × 7 (R is 2,
    /// giving 14), but the offset within a block does not match UNIT_TYPE, where ARCHER is 1 and
    /// CAVALRY is 2.
    /// </summary>
    public enum LEVEL_TYPE
    {
        N_KNIGHT,
        N_CAVALRY,
        N_ARCHER,
        N_GUNNER,
        N_WIZARD,
        N_BOMBER,
        N_HEAVY_TANK,
        HN_KNIGHT,
        HN_CAVALRY,
        HN_ARCHER,
        HN_GUNNER,
        HN_WIZARD,
        HN_BOMBER,
        HN_HEAVY_TANK,
        R_KNIGHT,
        R_CAVALRY,
        R_ARCHER,
        R_GUNNER,
        R_WIZARD,
        R_BOMBER,
        R_HEAVY_TANK,
        SR_KNIGHT,
        SR_CAVALRY,
        SR_ARCHER,
        SR_GUNNER,
        SR_WIZARD,
        SR_BOMBER,
        SR_HEAVY_TANK,
        UR_KNIGHT,
        UR_CAVALRY,
        UR_ARCHER,
        UR_GUNNER,
        UR_WIZARD,
        UR_BOMBER,
        UR_HEAVY_TANK,
        E_KNIGHT,
        E_CAVALRY,
        E_ARCHER,
        E_GUNNER,
        E_WIZARD,
        E_BOMBER,
        E_HEAVY_TANK,
        MB_KNIGHT,
        MB_CAVALRY,
        MB_ARCHER,
        MB_GUNNER,
        MB_WIZARD,
        MB_BOMBER,
        MB_HEAVY_TANK,
        TRAINING_GENERAL,
    }

    /// <summary>
    /// NONE is 0 and is the default value.
    /// </summary>
    public enum PERSONALITY
    {
        NONE,
        AGGRESSIVE,
        CAREFUL,
        COWARDICE,
        ROUGH,
    }

    /// <summary>
    /// The members are numbered 1 to 6 with no zero member, so default(PVP_ATTACK_RESULT) is 0,
    /// which matches no name and prints as the number.
    /// </summary>
    public enum PVP_ATTACK_RESULT
    {
        SOLID_VICTORY = 1,
        RUNAWAY_VICTORY = 2,
        WINNING = 3,
        LOSING = 4,
        BEATING = 5,
        DRUBBING = 6,
    }

    /// <summary>
    /// Uses the same 1 to 6 range with no zero member as PVP_ATTACK_RESULT.
    /// </summary>
    public enum PVP_DEFENSE_RESULT
    {
        IMPREGNABLE = 1,
        DEFENDER = 2,
        BARELY = 3,
        ONE_STEP = 4,
        SOME_MORE = 5,
        BAD_BETTER = 6,
    }

    public enum PVP_FETCH_TYPE
    {
        SELF,
        FREE,
    }

    /// <summary>
    /// Starts at 1 like the PvP result enums, and its numbers differ from RECEIVED_ITEM_TYPE (there
    /// TROOPS is 1 but CRYSTAL is 4, here CRYSTAL is 2), so a value cannot be cast between the two
    /// types by number.
    /// </summary>
    public enum PVP_REWARD_TYPE
    {
        TROOPS = 1,
        CRYSTAL = 2,
        WEAPON = 3,
        GOLD = 4,
        FRIENDPOINT = 5,
        TICKET = 6,
        JEWEL = 7,
    }

    public enum PVP_TYPE
    {
        DEFENSE,
        ATTACK,
        ALL,
    }

    /// <summary>
    /// NONE is -1, so the real bonuses keep 0 to 5; as a result, default(QUEST_BONUS_TYPE) is
    /// DROP_RATE_EVOLUTION_MATERIAL, not NONE.
    /// </summary>
    public enum QUEST_BONUS_TYPE
    {
        NONE = -1,
        DROP_RATE_EVOLUTION_MATERIAL = 0,
        DROP_RATE_WEAPON = 1,
        DROP_RATE_TROOPS = 2,
        GET_GOLD = 3,
        GET_EXP = 4,
        DROP_RATE_WEAPON_MATERIAL = 5,
    }

    public enum QUEST_TYPE
    {
        NORMAL,
        TECHNICAL,
        SPECIAL,
    }

    /// <summary>
    /// The ordinals increase N 0, HN 1, R 2, SR 3, UR 4, so rarities compare with &lt; and &gt; in
    /// that order, and these five values also index the first five blocks of LEVEL_TYPE.
    /// </summary>
    public enum RARITY
    {
        N,
        HN,
        R,
        SR,
        UR,
    }

    /// <summary>
    /// NONE is 0 and the item kinds run from 1 to 9.
    /// </summary>
    public enum RECEIVED_ITEM_TYPE
    {
        NONE,
        TROOPS,
        TICKET,
        WEAPON,
        CRYSTAL,
        WEAPON_MATERIAL,
        EVOLUTION_MATERIAL,
        JEWEL,
        GOLD,
        FRIEND_POINT,
    }

    public enum RECEIVED_ITEM_VIEW_TYPE
    {
        NONE,
        INBOX,
        GACHA,
        CAMPAIGN,
    }

    /// <summary>
    /// NONE (0) is the no-error value and also the type's default.
    /// </summary>
    public enum SELECT_ERROR
    {
        NONE,
        COST_OVER,
        NO_LEADER,
        SAME_TROOPS,
        OTHER_LINE,
        UNSET,
        SELLOUT,
        COMPOSITION,
        LIMIT_POWER_UP,
        USED,
        LOCKED,
        LACK_PLANT_LV,
        CANT_EQUIP,
    }

    public enum SELL_TYPE
    {
        TROOPS,
        ITEM,
        GUARDIAN,
    }

    /// <summary>
    /// The failure codes are grouped by operation: START_LEVEL_UP_ codes are 1301xx, SKIP_LEVEL_UP_
    /// 1302xx, SET_OFFENSE_PARTY_ 1303xx, POWERUP_ 1304xx, EVOLUTION_ 1305xx, GEN_WEAPON_ 1306xx,
    /// SET_WEAPON_ 1307xx and UN_EQUIPMENT_ 1308xx.
    /// </summary>
    public enum SERVER_BARRACKS_CODE
    {
        OK = 0,
        ERROR_SERVER = 2,  // 通信できない (SERVER_CODE.CANT_CONNECTION)
        ERROR_SERVER_BUSY = 990104,  // サーバーがメンテナンス中 (SERVER_CODE.MAINTENANCE_ERROR)
        START_LEVEL_UP_LACK_RANK = 130101,
        START_LEVEL_UP_WORKING = 130104,
        SKIP_LEVEL_UP_NOT_WAIT = 130201,
        SKIP_LEVEL_UP_LACK_JEWEL = 130202,
        SET_OFFENSE_PARTY_COST_OVER = 130301,
        SET_OFFENSE_PARTY_ERROR_PARTY_INDEX = 130306,
        POWERUP_LACK_GOLD = 130401,
        POWERUP_NOT_IXIST_SRC_UID = 130402,
        POWERUP_TROOPS_OVERLAP = 130403,
        POWERUP_NOT_TARGET = 130404,
        POWERUP_SET_IN_PARTY = 130405,
        POWERUP_CANT_DO = 130406,
        EVOLUTION_LACK_GOLD = 130501,
        EVOLUTION_NOT_EXIST_SRC_ID = 130502,
        EVOLUTION_LACK_LEVEL = 130503,
        EVOLUTION_LACK_MATERIAL = 130504,
        EVOLUTION_NOT_EXIST_EVO_ID = 130505,
        GEN_WEAPON_LACK_GOLD = 130601,
        GEN_WEAPON_NO_EXIST = 130602,
        GEN_WEAPON_LACK_MATERIAL = 130603,
        GEN_WEAPON_NO_RECIPE = 130604,
        GEN_WEAPON_ITEM_OVER = 130605,
        SET_WEAPON_LACK_GOLD = 130701,
        SET_WEAPON_NO_TROOPS = 130702,
        SET_WEAPON_NO_EXIST_WEAPON_NO = 130703,
        SET_WEAPON_NOT_STORE = 130704,
        UN_EQUIPMENT_LACK_JEWEL = 130801,
        UN_EQUIPMENT_NOT_EXIST_TROOPS_UID = 130802,
        UN_EQUIPMENT_NOT_EQUIPMENT = 130803,
    }

    /// <summary>
    /// START_ codes occupy 1604xx and MATCH_PVP_ codes 1701xx.
    /// </summary>
    public enum SERVER_BATTLE_CODE
    {
        OK = 0,
        START_POPULATION_FAIL = 160401,
        START_DECK_OVER = 160402,
        START_STAGE_INVALID = 160403,
        START_STAGE_NOT_OPENED = 160404,
        START_QUEST_NOT_OPENED = 160405,
        START_ITEM_OVER = 160406,
        START_TROOPS_OVER = 160407,
        START_PARTY_INVALID = 160408,
        MATCH_PVP_NONE = 170101,
        MATCH_PVP_NO_MEDAL = 170102,
        MATCH_PVP_ALREADY = 170103,
        MATCH_PVP_OVER = 170104,
        MATCH_PVP_ESCAPE_ERR = 170105,
        /// <summary>
        /// LOSE is declared last but has the value 2, the same integer SERVER_CODE uses for
        /// CANT_CONNECTION, so a raw 2 means defeat only when it is read as SERVER_BATTLE_CODE.
        /// </summary>
        LOSE = 2,   // 敗北 (戦闘結果として送る)
    }

    /// <summary>
    /// The SELL_ codes sit in 1201xx, the GACHA_ codes in 1211xx and the BONUS_ codes in 1213xx.
    /// </summary>
    public enum SERVER_CASTLE_CODE
    {
        OK = 0,
        CONTACT_ERROR = 2,  // 通信できない (SERVER_CODE.CANT_CONNECTION)
        MAINTENANCE_ERROR = 990104,  // メンテナンス中 (SERVER_CODE.MAINTENANCE_ERROR)
        SELL_NOT_HAVE_ITEM = 120101,
        SELL_USED_TROOPS_PUT_IN_DEFENSE = 120109,
        GACHA_LACK_POINT = 121101,
        GACHA_OVER_TROOPS_STORE = 121102,
        GACHA_NOT_EXIST_NO = 121103,
        BONUS_LACK_JEWEL = 121301,
        BONUS_FAIL_CONNECT_BRIDGE = 121303,
    }

    /// <summary>
    /// CANCEL through RETRY fill 200001 to 200009 consecutively, and the later groups move to
    /// 2001xx, 2002xx, 2004xx and 2006xx.
    /// </summary>
    public enum SERVER_CHARGE_CODE
    {
        OK = 0,
        CONTACT_ERROR = 2,  // 通信できない (SERVER_CODE.CANT_CONNECTION)
        MAINTENANCE_ERROR = 990104,  // メンテナンス中 (SERVER_CODE.MAINTENANCE_ERROR)
        CANCEL = 200001,
        NOT_SUPPORTED_ERROR = 200002,
        PURCHASE_ERROR = 200003,
        CONSUME_ERROR = 200004,
        INVENTORY_ERROR = 200005,
        PRODUCTLIST_ERROR = 200006,
        RESTORETRANSACTIONS_ERROR = 200007,
        ITEM_ALREADY_OWNED = 200008,
        RETRY = 200009,
        CHECK_JEWEL_ERROR = 200051,
        UNREGIST_BIRTH = 200101,
        NO_PRODUCT = 200102,
        CHARGE_START_PUARCHASED_AMOUNT_OVER = 200201,
        CHARGE_START_BRIDGE_SYSTEM_ERROR = 200202,
        CHARGE_START_JEWEL_OVER = 200203,
        REGIST_BIRTH_BRIDGE_SYSTEM_ERROR = 200401,
        INFO_BRIDGE_SYSTEM_ERROR = 200601,
    }

    /// <summary>
    /// The declaration order is not numeric: NETWORK_ERROR 11 and RE_BOOT_REQUIRE 12 come before
    /// PROC_ERROR 1. Members are identified by value, not position, and Enum.GetValues returns them
    /// sorted by value. There are two ranges: 1 to 12 and the 9901xx block.
    /// </summary>
    public enum SERVER_CODE
    {
        OK = 0,
        NETWORK_ERROR = 11,  // 接続できない・タイムアウト
        RE_BOOT_REQUIRE = 12,  // 再起動が必要
        PROC_ERROR = 1,
        CANT_CONNECTION = 2,
        NOT_FOUND = 3,
        TIME_OUT = 4,
        FATAL = 5,
        HASH_ERROR = 6,
        NOTIFICATION_ERROR = 7,
        OTHER = 8,
        FILE_WRITE_ERROR = 9,
        FILE_READ_ERROR = 10,
        SYSTEM_ERROR = 990101,
        VALIDATION_ERROR = 990102,
        APPLE_EXAMINE_NEW_VER = 990103,
        /// <summary>
        /// The barracks, castle, charge, defense, plant and shop enums also define 990104 under
        /// their own names, so this value maps to a named member in each of them.
        /// </summary>
        MAINTENANCE_ERROR = 990104,
        SECURITY_ERROR = 990105,
        SESSION_DISCONN_ERROR = 990106,
        ILLEGAL_OS_TYPE_ERROR = 990107,
        BAN_USER_ERROR = 990108,
        APP_VERSION_ERROR = 990109,
        APP_NEW_VERSION = 990110,
        RES_NEW_VERSION = 990111,
        ILLEGAL_NANCE_ERROR = 990112,
    }

    /// <summary>
    /// The level-up codes follow the same layout as SERVER_PLANT_CODE, with 15 as the leading
    /// digits instead of 14 (150101 against 140101).
    /// </summary>
    public enum SERVER_DEFENSE_CODE
    {
        OK = 0,
        ERROR_SERVER = 2,  // 通信できない (SERVER_CODE.CANT_CONNECTION)
        ERROR_SERVER_BUSY = 990104,  // サーバーがメンテナンス中 (SERVER_CODE.MAINTENANCE_ERROR)
        START_LEVEL_UP_LACK_RANK = 150101,
        START_LEVEL_UP_MAX_LEVEL = 150103,
        SKIP_LEVEL_UP_NOT_WAIT = 150201,
        SKIP_LEVEL_UP_LACK_JEWEL = 150202,
        SET_DEFENSE_COST_OVER = 150301,
        SET_DEFENSE_WRONG_WEAVE_LIST = 150308,
    }

    /// <summary>
    /// The operations run from 1902xx (DELETE_) to 1908xx (CAMPAIGN_), and the last two CAMPAIGN_
    /// members move on to 190900 and 190901.
    /// </summary>
    public enum SERVER_FRIEND_CODE
    {
        OK = 0,
        DELETE_NOT_EXIST_ID = 190201,
        DELETE_CANT_DELETE_SELF = 190202,
        DELETE_BAD_STATUS_ACCEPTING = 190203,
        DELETE_BAD_STATUS_ACCEPTING2 = 190204,
        DELETE_NO_FRIEND = 190205,
        ACCEPT_NOT_EXIST_ID = 190301,
        ACCEPT_SELF = 190302,
        ACCEPT_BAD_STATUS = 190303,
        ACCEPT_OVER_LIMIT = 190304,
        ACCEPT_OVER_LIMIT_OTHER = 190305,
        ACCEPT_ALREADY = 190306,
        REJECT_INC_NOT_EXIST_ID = 190401,
        REJECT_INC_SELF = 190402,
        REJECT_BAD_STATUS = 190403,
        REJECT_INC_ALREADY_FRIEND = 190404,
        SEARCH_NOT_EXIST = 190501,
        SEARCH_SELF = 190502,
        APPLY_NOT_EXIST_ID = 190601,
        APPLY_SELF = 190602,
        APPLY_BAD_STATUS = 190603,
        APPLY_BAD_STATUS2 = 190604,
        APPLY_OVER_LIMIT = 190605,
        APPLY_OVER_LIMIT_OTHER = 190606,
        APPLY_ALREADY = 190607,
        PRESENT_NOT_EXIST_ID = 190701,
        PRESENT_SELF = 190702,
        PRESENT_EXECUTED = 190703,
        CAMPAIGN_IMPOSSIBLE = 190801,
        CAMPAIGN_ALEADY_RECEIVE = 190802,
        CAMPAIGN_OUT_OF_DATE = 190803,
        CAMPAIGN_USED_CODE = 190804,
        CAMPAIGN_NOT_RECEPTION = 190805,
        CAMPAIGN_ILLEGAL_LETTERS = 190900,
        CAMPAIGN_NO_ITEM = 190901,
    }

    public enum SERVER_PLANT_CODE
    {
        OK = 0,
        ERROR_SERVER = 2,  // 通信できない (SERVER_CODE.CANT_CONNECTION)
        ERROR_SERVER_BUSY = 990104,  // サーバーがメンテナンス中 (SERVER_CODE.MAINTENANCE_ERROR)
        START_LEVEL_UP_LACK_RANK = 140101,
        START_LEVEL_UP_MAX_LEVEL = 140103,
        SKIP_LEVEL_UP_NOT_WAIT = 140201,
        SKIP_LEVEL_UP_LACK_JEWEL = 140202,
        START_PRODUCT_NOT_EXIST_ID = 140301,
        START_PRODUCT_WORKING = 140305,
        SKIP_PRODUCT_NOT_WORKING = 140401,
        SKIP_PRODUCT_LACK_JEWEL = 140402,
    }

    public enum SERVER_PVP_CODE
    {
        OK = 0,
        PVP_INVALID_RANKING_ID = 170801,
        PVP_NOT_USER = 170806,
    }

    public enum SERVER_RESULT_CHARGE_TYPE
    {
        JAPAN,
        OVERSEAS,
    }

    /// <summary>
    /// Each purchase kind owns its own block: GOLD 1802xx, POPULATION 1804xx, VS_MEDAL 1806xx and
    /// BOX 1808xx, then GOLD_SHORTAGE 1811xx, MAX_POPULATION 1812xx and STRATEGY 1813xx. Within the
    /// first four blocks, 01 is OVER, 02 is LACK_JEWEL and 05 is TIMEOUT.
    /// </summary>
    public enum SERVER_SHOP_CODE
    {
        OK = 0,
        CONTACT_ERROR = 2,  // 通信できない (SERVER_CODE.CANT_CONNECTION)
        MAINTENANCE_ERROR = 990104,  // メンテナンス中 (SERVER_CODE.MAINTENANCE_ERROR)
        BUY_GOLD_OVER = 180201,
        BUY_GOLD_LACK_JEWEL = 180202,
        BUY_GOLD_TIMEOUT = 180205,
        BUY_POPULATION_OVER = 180401,
        BUY_POPULATION_LACK_JEWEL = 180402,
        BUY_POPULATION_TIMEOUT = 180405,
        BUY_VS_MEDAL_OVER = 180601,
        BUY_VS_MEDAL_LACK_JEWEL = 180602,
        BUY_VS_MEDAL_TIMEOUT = 180605,
        BUY_BOX_OVER = 180801,
        BUY_BOX_LACK_JEWEL = 180802,
        BUY_BOX_TIMEOUT = 180805,
        BUY_GOLD_SHORTAGE_OVER = 181101,
        BUY_GOLD_SHORTAGE_LACK_JEWEL = 181102,
        BUY_GOLD_SHORTAGE_BRIDGE_ERROR = 181103,
        BUY_MAX_POPULATION_LACK_JEWEL = 181201,
        BUY_MAX_POPULATION_BRIDGE_ERROR = 181202,
        BUY_STRATEGY_LACK_JEWEL = 181301,
        BUY_STRATEGY_BRIDGE_ERROR = 181302,
    }

    /// <summary>
    /// The GENERIC_WRONG_ codes run from 110101 to 110121 and the PROFILE_ codes from 110701 to
    /// 110707.
    /// </summary>
    public enum SERVER_TITLE_CODE
    {
        OK = 0,
        GENERIC_WRONG_BASIC = 110101,
        GENERIC_WRONG_JEWEL = 110102,
        GENERIC_WRONG_PVP = 110103,
        GENERIC_WRONG_FRIEND = 110104,
        GENERIC_WRONG_TROOPS = 110105,
        GENERIC_WRONG_GUARDIAN = 110106,
        GENERIC_WRONG_CRYSTAL = 110107,
        GENERIC_WRONG_WEAPON = 110108,
        GENERIC_WRONG_WEAPONMATERIAL = 110109,
        GENERIC_WRONG_EVOLUTIONMATERIAL = 110110,
        GENERIC_WRONG_TICKET = 110111,
        GENERIC_WRONG_MSG = 110112,
        GENERIC_WRONG_HELPER = 110113,
        GENERIC_WRONG_PROFILE = 110114,
        GENERIC_WRONG_INFO = 110115,
        GENERIC_WRONG_LOGINBONUS = 110116,
        GENERIC_WRONG_FEED = 110117,
        GENERIC_WRONG_OFFENSEPARTY = 110118,
        GENERIC_WRONG_DEFENSEPARTY = 110119,
        GENERIC_WRONG_SLOT = 110120,
        GENERIC_WRONG_SETTING = 110121,
        PROFILE_NOT_INPUT_USER_NAME = 110701,
        PROFILE_NOT_INPUT_HOME_TOWN_AREA_NO = 110702,
        PROFILE_NOT_INPUT_LIVING_AREA_NO = 110703,
        PROFILE_INCLUDE_NG_LETTER_IN_USER_NAME = 110704,
        PROFILE_INCLUDE_NG_WORD_IN_USER_NAME = 110705,
        PROFILE_NOT_EXIST_HOME_TOWN_AREA_NO = 110706,
        PROFILE_NOT_EXIST_LIVING_AREA_NO = 110707,
        /// <summary>
        /// INITIAL, OPENED and RE_OPENED use the small values 1 to 3, below every error code here,
        /// so they share this enum with OK and the errors without clashing.
        /// </summary>
        INITIAL = 1,    // タイトル遷移: 起動直後
        OPENED = 2,     // 開いている
        RE_OPENED = 3,  // 終了処理を通らずに開き直した
    }

    public enum SHOP_TYPE
    {
        JEWEL,
        GOLD,
        POPULATION,
        VS_MEDAL,
        EXPANSION_STORE_FRAME,
        SHIELD,
    }

    /// <summary>
    /// NONE is -1, so UP starts at 0, and default(SKILL_STATUS_ICON_TYPE) is UP.
    /// </summary>
    public enum SKILL_STATUS_ICON_TYPE
    {
        NONE = -1,
        UP = 0,
        OFFENSE = 1,
        SPEED = 2,
    }

    /// <summary>
    /// JAPAN, CHINA and WEST are 0 to 2 here and in TROOPS_TYPE, as are JAPAN, CHINA and WESTERN in
    /// WORLD_TYPE, so the three share ordinals.
    /// </summary>
    public enum SOLDIER_MODEL_TYPE
    {
        JAPAN,
        CHINA,
        WEST,
    }

    public enum SORTIE_MODE
    {
        NORMAL,
        ALERT,
        LIMIT,
    }

    public enum SORT_FRIEND_TYPE
    {
        LAST_PLAY_DATE,
        ELEMENT,
        LEVEL,
        ATTACK,
        SORTIE_GAUGE,
        RANK,
    }

    public enum SORT_GUARDIAN_TYPE
    {
        ELEMENT,
        TYPE,
        HP,
        ATTACK,
        SPEED,
        PERSONALITY,
        AVAILABILITY,
    }

    public enum SORT_HELPER_TYPE
    {
        RARE,
        ELEMENT,
        ATTACK,
        UNIT,
        LEVEL,
    }

    public enum SORT_TROOPS_TYPE
    {
        RARITY,
        ELEMENT,
        UNIT,
        LEVEL,
        COST,
        ATTACK,
        SORTIE_GAUGE,
        AVAILABILITY,
        OFFENSE_SKILL,
        DEFENSE_SKILL,
        TROOPS_TYPE,
    }

    public enum SUCCESS_GRADE
    {
        NORMAL,
        GREAT,
        SUPER,
    }

    /// <summary>
    /// ALL is 99, leaving 3 to 98 unassigned; a tactic added in that range does not change the
    /// value of ALL.
    /// </summary>
    public enum TACTICS_TYPE
    {
        SCOUT = 0,
        POWER_UP = 1,
        SP_CHARGE = 2,
        ALL = 99,
    }

    public enum TROOPS_TYPE
    {
        JAPAN,
        CHINA,
        WEST,
        TALES,
        COMBINE,
    }

    /// <summary>
    /// NONE is -1, so default(UNIT_SLOT_TYPE) is LEADER.
    /// </summary>
    public enum UNIT_SLOT_TYPE
    {
        NONE = -1,
        LEADER = 0,
        SUB = 1,
        FRIEND = 2,
    }

    /// <summary>
    /// NONE is -1 and the kinds run from 0 to 17 without gaps; TANK has no counterpart among the
    /// LEVEL_TYPE unit kinds.
    /// </summary>
    public enum UNIT_TYPE
    {
        NONE = -1,
        KNIGHT = 0,
        ARCHER = 1,
        CAVALRY = 2,
        TANK = 3,
        HEAVY_TANK = 4,
        BOMBER = 5,
        WIZARD = 6,
        GUNNER = 7,
        DRAGON = 8,
        KING = 9,
        OBSTACLE = 10,
        BATTERY = 11,
        RAMPART = 12,
        MARSHY = 13,
        POISON_MARSHY = 14,
        MINE = 15,
        CAPTURE = 16,
        AMBUSH = 17,
    }

    public enum WEAPON_CONDITION_TYPE
    {
        NONE,
        ELEMENT,
        ATTACK_TYPE,
        TROOPS_TYPE,
    }

    /// <summary>
    /// The values start at 1 with no zero member, so default(WEAPON_TYPE) names no weapon type.
    /// </summary>
    public enum WEAPON_TYPE
    {
        ATTACK = 1,
        DEFENSE = 2,
        ACCESSORY = 3,
    }

    /// <summary>
    /// The EXPERIENCE_ members follow ELEMENT_TYPE order starting at 6, so each equals 6 plus its
    /// element's value: EXPERIENCE_FIRE is 6 (FIRE 0) and EXPERIENCE_DARK is 10 (DARK 4).
    /// </summary>
    public enum WORLD_TYPE
    {
        JAPAN,
        CHINA,
        WESTERN,
        EVOLUTION,
        GOLD,
        TUTORIAL,
        EXPERIENCE_FIRE,
        EXPERIENCE_LEAF,
        EXPERIENCE_WATER,
        EXPERIENCE_BRIGHT,
        EXPERIENCE_DARK,
    }

    /// <summary>
    /// 地域（1～47 は ShareFactoryDB.GetAreaNames の都道府県）
    /// </summary>
    public enum AREA
    {
        /// <summary>
        /// NONE is the only declared member and is 0, so the other area numbers exist only as
        /// integers cast to AREA, and Enum.IsDefined returns false for them.
        /// </summary>
        NONE,
    }

    /// <summary>
    /// NONE is -1, so the implicit numbering makes SWORD 0 and ARMS 6.
    /// </summary>
    public enum ATTACK_ICON_TYPE
    {
        NONE = -1,
        SWORD,
        CAVALRY,
        BOW,
        GUN,
        MAGIC,
        BOMB,
        ARMS,
    }

    public enum WEAPON_ADVANTAGE_TYPE
    {
        ATTACK,
        SORTIE_GAUGE,
    }
}
