/*
 * A static client for the game's HTTP API. Most public request methods pack their arguments into a
 * dictionary, take the shared header set from getHeaders, and start the POST coroutine on the
 * caller's MonoBehaviour, so they return before any reply arrives. POST turns the body into JSON
 * and picks an encryption level from the URL. Where that level calls for it, POST encrypts and
 * signs the body, then polls the request for up to 20 seconds, decrypts and parses the reply, and
 * stores the result code and response dictionary in static fields. Callers wait for the
 * ManagerBase done flag, then read the error flag, Result and the getResponseKey helpers. All
 * requests share one header dictionary and one set of result fields, so each new request
 * overwrites the last one's state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ionic.Zlib;
using UnityEngine;

namespace RS.SelvaTec
{
	/// <summary>
	/// Every member is static, so there is one request state for the whole app. Running two
	/// requests at once lets the second overwrite the first's headers, result and response data.
	/// </summary>
	public class WebAPI : ManagerBase<WebAPI>
	{
		/// <summary>
		/// The protection level for a request, chosen only by getAPICryptLevel from the URL. NONE
		/// sends plain JSON with no hash. TYPE1 sends plain JSON with an X-MUGENAI-hash header.
		/// TYPE2 AES-encrypts the body and also sends the hash. SSL sends plain JSON with no hash.
		/// Replies are decrypted only for TYPE1 and TYPE2.
		/// </summary>
		private enum APICRYPTLEVEL
		{
			NONE,
			TYPE1,
			TYPE2,
			SSL
		}

		/// <summary>
		/// The base path for unencrypted-channel game calls. Initialize rebuilds it.
		/// getAPICryptLevel matches URLs against it with a substring test to choose TYPE1 or TYPE2.
		/// </summary>
		private static string _gameAPIPath = "http://game-server.example/game-api/";

		/// <summary>
		/// The base path for SSL-level calls. It has to stay distinct from _gameAPIPath:
		/// getAPICryptLevel tests this path first, and any URL that contains it is treated as SSL,
		/// with no body encryption or hash.
		/// </summary>
		private static string _gameAPIPathSSL = "https://game-server.example/game-api/";

		/// <summary>
		/// The base path for the native session call. No game path contains it, so getAPICryptLevel
		/// returns NONE for these requests and they go out as plain JSON without headers.
		/// </summary>
		private static string _NativeSessionAPIPath = "https://psg.sqex-bridge.jp/native/session/";

		/// <summary>
		/// Cleared by Initialize and by POST when the server answers 990106; POST clears
		/// Common._PSession at the same time.
		/// </summary>
		public static string _PSession = string.Empty;

		/// <summary>
		/// Copied into the access-token header by getHeaders on every request. makeHash also hashes
		/// it for every request name except the three bootstrap calls.
		/// </summary>
		public static string _AccessToken = string.Empty;

		/// <summary>
		/// Used here only as a field of the request hash. The three bootstrap calls leave it out,
		/// so it can be empty for them.
		/// </summary>
		public static string _UUID = string.Empty;

		/// <summary>
		/// Sent as the X-MUGENAI-resversion header by getHeaders and so also hashed by makeHash.
		/// Initialize loads it from Save.getResVer.
		/// </summary>
		public static int _ResVer = 1;

		/// <summary>
		/// The one header dictionary that every game request sends. getHeaders rewrites the nonce,
		/// apptime, access token and resource version in place and returns this same instance. POST
		/// then writes the request name and hash into it. The nonce, request name and apptime
		/// entries start as placeholder strings and are replaced before the first send. The
		/// access-token and psession entries keep whatever values their sources held when the type
		/// was initialised, until getHeaders or UpdatePassCode overwrite them. The OS type entry is
		/// the string "2".
		/// </summary>
		private static Dictionary<string, string> _Headers = new Dictionary<string, string>
		{
			{
				"Content-Type",
				"application/octet-stream"
			},
			{
				"User-Agent",
				Common.USERAGENT
			},
			{
				"X-MUGENAI-accesstoken",
				_AccessToken
			},
			{
				"X-MUGENAI-nonce",
				"X-MUGENAI-nonce"
			},
			{
				"X-MUGENAI-appversion",
				"1.0.0"
			},
			{
				"X-MUGENAI-resversion",
				"X-MUGENAI-resversion"
			},
			{
				"X-MUGENAI-ostype",
				2.ToString()
			},
			{
				"X-MUGENAI-requestname",
				"X-MUGENAI-requestname"
			},
			{
				"X-MUGENAI-locale",
				Common._Locale
			},
			{
				"X-MUGENAI-psession",
				Common._PSession
			},
			{
				"X-MUGENAI-apptime",
				"X-MUGENAI-apptime"
			},
			{
				"X-MUGENAI-oth",
				"X-MUGENAI-oth"
			}
		};

		/// <summary>
		/// The shared body for calls that take no arguments: a one-key dictionary whose "d" value
		/// is null. It is passed by reference to POST and is not changed here, so one instance
		/// serves every such call.
		/// </summary>
		private static Dictionary<string, object> _NullParam = new Dictionary<string, object>
		{
			{
				"d",
				null
			}
		};

		/// <summary>
		/// The reply of the last successful POST. POST fills it through
		/// JSONSupport.setDictionaryValues when result is 0 and sets it to null when result is
		/// non-zero. POST does not clear it when it starts, so after a network error or timeout it
		/// still holds the previous reply. Check the error flag before trusting the getters.
		/// </summary>
		private static Dictionary<string, object> _ResponseData;

		/// <summary>
		/// The raw reply bytes. They are the decrypted bytes for TYPE1 and TYPE2 POSTs and the
		/// downloaded bytes for GET. POSTs at the other levels leave the previous value in place.
		/// </summary>
		private static byte[] _Content;

		private static string _NativeSessionID;

		private static string _NativeToken;

		/// <summary>
		/// A status string that makeHash appends for TYPE2 requests and getAppVerStatus parses as
		/// an int. Initialize sets it to "0"; before that it is null.
		/// </summary>
		private static string _AppVerStatus;

		/// <summary>
		/// The resource-version counterpart of _AppVerStatus: it is hashed for TYPE2 requests and
		/// parsed by getResVerStatus.
		/// </summary>
		private static string _ResVerStatus;

		/// <summary>
		/// The "result" value from the last parsed POST reply. 0 means success; any other value is
		/// also copied into the error code.
		/// </summary>
		private static int _Result;

		private static string _Message;

		/// <summary>
		/// The transport error text from the last WWW request. It is empty or null when the request
		/// completed; when it is set, the error code becomes 5.
		/// </summary>
		public static string strError;

		private static string _UpdateURL;

		/// <summary>
		/// The last code passed to setError. Within this class that is 5 for a transport failure or
		/// timeout, 8 when a successful reply flags sessInvalid, or the server's non-zero result.
		/// </summary>
		private static int _ErrorCode;

		private static string _CampaignCode;

		/// <summary>
		/// A one-shot flag. When it is set, the next getHeaders call sends _tmpNonce again instead
		/// of making a fresh nonce, then clears the flag.
		/// </summary>
		private static bool _bRetry;

		/// <summary>
		/// The nonce last produced by getHeaders, kept so a retry can send the same value.
		/// </summary>
		private static string _tmpNonce;

		public static string SharedSecurityKey = string.Empty;

		public enum ErrorStatus
		{
			WRITE_DATA = 9
		}

		/// <summary>
		/// Maps each server result code to a display text for getErrorString. It is keyed by boxed
		/// ints, so a lookup with an int finds the entry by value equality. The collection
		/// initializer calls Hashtable.Add, so adding a code that is already present makes the type
		/// initializer throw. Key order does not matter: the 1908xx entries at the end are found
		/// the same as the rest. Codes 990113 to 990115 map to an empty string rather than being
		/// absent.
		/// </summary>
		public static Hashtable _ErrorMapping = new Hashtable
		{
			{
				0,
				"処理正常"
			},
			{
				990101,
				"システムエラー（処理続行不可能なエラーが発生した場合"
			},
			{
				990102,
				"バリデーションチェックエラー（パラメータが不足している、型・桁などが異常の場合"
			},
			{
				990103,
				"iOS時のみapple審査用チェックで最新があった場合"
			},
			{
				990104,
				"メンテ判定でエラーの場合"
			},
			{
				990105,
				"セキュリティ改竄判定エラー時"
			},
			{
				990106,
				"セッション切れ（アプリの先頭から処理再開時）"
			},
			{
				990107,
				"OSタイプ不正"
			},
			{
				990108,
				"垢バンユーザ"
			},
			{
				990109,
				"アプリバージョンステータスがない、不正である、等"
			},
			{
				990110,
				"アプリバージョンアップチェックエラー(アプリのバージョンアップが必要)"
			},
			{
				990111,
				"リソースバージョンアップチェックエラー(リソースのバージョンアップが必要)"
			},
			{
				990112,
				"ナンスが不正（数字以外など）"
			},
			{
				990113,
				string.Empty
			},
			{
				990114,
				string.Empty
			},
			{
				990115,
				string.Empty
			},
			{
				110101,
				"basic データ不正"
			},
			{
				110102,
				"jewel データ不正"
			},
			{
				110103,
				"pvp データ不正"
			},
			{
				110104,
				"friend データ不正"
			},
			{
				110105,
				"troops データ不正"
			},
			{
				110106,
				"guadian データ不正"
			},
			{
				110107,
				"crystal データ不正"
			},
			{
				110108,
				"weapon データ不正"
			},
			{
				110109,
				"weaponMaterial データ不正"
			},
			{
				110110,
				"evolutionMaterial データ不正"
			},
			{
				110111,
				"ticket データ不正"
			},
			{
				110112,
				"message データ不正"
			},
			{
				110113,
				"sup データ不正"
			},
			{
				110114,
				"profile データ不正"
			},
			{
				110115,
				"info データ不正"
			},
			{
				110116,
				"loginBonus データ不正"
			},
			{
				110117,
				"feed データ不正"
			},
			{
				110118,
				"offenseParty データ不正"
			},
			{
				110119,
				"defenseParty データ不正"
			},
			{
				110120,
				"slot データ不正"
			},
			{
				110201,
				"ブリッジ接続エラー（アプリ側は固定のシステムエラー表示）"
			},
			{
				110301,
				"ブリッジ接続エラー（アプリ側は固定のシステムエラー表示）"
			},
			{
				110401,
				"ブリッジ接続エラー（アプリ側は固定のシステムエラー表示）"
			},
			{
				110402,
				"session.updateでエラー（該当するユーザーがいない）発生（アプリはタイトルに戻る）"
			},
			{
				110403,
				"突破セッション登録で一意制約エラー（データ破損のため再インストールしてもらう旨のエラーを表示）"
			},
			{
				110501,
				"ブリッジ接続エラー（アプリ側は固定のシステムエラー表示）"
			},
			{
				110502,
				"people.login.createでエラー「E0998」が発生（アプリは端末のUUIDを削除してタイトルに戻る）"
			},
			{
				110503,
				"突破セッション登録で一意制約エラー（データ破損のため再インストールしてもらう旨のエラーを表示）"
			},
			{
				110599,
				"システムエラー"
			},
			{
				110701,
				"registTypeが「1」の場合でユーザー名が未入力"
			},
			{
				110702,
				"registTypeが「2」の場合で出身の地域Noが未入力"
			},
			{
				110703,
				"registTypeが「2」の場合で現在の地域Noが未入力"
			},
			{
				110704,
				"ユーザー名が禁則文字に該当"
			},
			{
				110705,
				"ユーザー名がNGワードに該当"
			},
			{
				110706,
				"出身の地域Noがマスタに存在しない"
			},
			{
				110707,
				"現在の地域Noがマスタに存在しない"
			},
			{
				111001,
				"NGワードに該当"
			},
			{
				111002,
				"禁則文字に該当"
			},
			{
				120101,
				"指定されたアイテムを保持していない"
			},
			{
				120102,
				"指定された武将を保持していない"
			},
			{
				120103,
				"指定されたガーディアンを保持していない"
			},
			{
				120104,
				"所持アイテム数よりも指定された売却数が多い"
			},
			{
				120105,
				"指定された武将に保護指定されている武将がいます"
			},
			{
				120106,
				"指定された武将にリーダ武将がいます"
			},
			{
				120107,
				"指定されたガーディアンに保護指定されている武将がいます"
			},
			{
				120108,
				"指定された武将で攻撃編成に設定されている武将がいます"
			},
			{
				120109,
				"指定された武将で防御編成に設定されている武将がいます"
			},
			{
				120501,
				"存在しないメッセージ"
			},
			{
				120502,
				"添付メッセージではない"
			},
			{
				120503,
				"アイテム所持数オーバー"
			},
			{
				120504,
				"武将所持数オーバー"
			},
			{
				120505,
				"ガーディアン所持数オーバー"
			},
			{
				120506,
				"既に受取済み"
			},
			{
				120507,
				"BRIDGE接続エラー"
			},
			{
				120599,
				"システムエラー"
			},
			{
				121101,
				"ポイント不足"
			},
			{
				121102,
				"武将所持数上限エラー"
			},
			{
				121103,
				"存在しないガチャNoエラー"
			},
			{
				121104,
				"BRIDGE接続エラー"
			},
			{
				121105,
				"チュートリアル中のガチャ種別ではないガチャエラー（レアガチャ以外のガチャが指定された場合）"
			},
			{
				121199,
				"システムエラー"
			},
			{
				121301,
				"仮想通貨不足"
			},
			{
				121302,
				"発生しているボーナスはなし"
			},
			{
				121303,
				"BRIDGE接続エラー"
			},
			{
				130101,
				"レベルアップに必要な国家ランクに達していない"
			},
			{
				130102,
				"レベルアップに必要なゴールドを保持していない"
			},
			{
				130103,
				"最大レベルに達しているためレベルアップ開始不可"
			},
			{
				130104,
				"既にレベルアップ中"
			},
			{
				130201,
				"レベルアップ待ち状態ではない"
			},
			{
				130202,
				"レベルアップに必要な仮想通貨を保持していない"
			},
			{
				130301,
				"コストオーバー"
			},
			{
				130302,
				"武将が重複している"
			},
			{
				130303,
				"リーダー武将が設定されていない"
			},
			{
				130304,
				"設定可能なパーティー数をオーバーしている"
			},
			{
				130305,
				"存在しないユーザー武将インデックスが設定されている"
			},
			{
				130306,
				"編成ID異常のため設定不可"
			},
			{
				130401,
				"合成に必要なゴールドが不足している"
			},
			{
				130402,
				"存在しないユーザー武将インデックスが設定されている"
			},
			{
				130403,
				"武将が重複している"
			},
			{
				130404,
				"強化合成に使用する武将が1件も設定されていない"
			},
			{
				130405,
				"強化合成に使用する武将がパーティに設定されている"
			},
			{
				130406,
				"既にレベルマックスのため強化できない"
			},
			{
				130407,
				"強化合成に使用する武将が保護されている"
			},
			{
				130501,
				"合成に必要なゴールドが不足している"
			},
			{
				130502,
				"存在しない武将IDが設定されている"
			},
			{
				130503,
				"レベルがMAXになっていない"
			},
			{
				130504,
				"進化合成に必要な素材が不足している"
			},
			{
				130505,
				"進化先の武将番号が存在しない"
			},
			{
				130601,
				"武具生産に必要なゴールドが不足している"
			},
			{
				130602,
				"存在しない武具Noが設定されている"
			},
			{
				130603,
				"武具生産に必要な素材が不足している"
			},
			{
				130604,
				"レシピを保持していない（＝必要な兵舎レベルに達していない）"
			},
			{
				130605,
				"所持枠MAXのため生産不可"
			},
			{
				130701,
				"装備に必要なゴールドが不足している"
			},
			{
				130702,
				"存在しないユーザー武将インデックスが設定されている"
			},
			{
				130703,
				"存在しない武具Noが設定されている"
			},
			{
				130704,
				"装備する武具を保持していない"
			},
			{
				130801,
				"取り外すのに必要な仮想通貨が不足している"
			},
			{
				130802,
				"存在しないユーザー武将インデックスが設定されている"
			},
			{
				130803,
				"武具を装備していない"
			},
			{
				130804,
				"所持枠MAXのため取り外し不可"
			},
			{
				140101,
				"レベルアップに必要な国家ランクに達していない"
			},
			{
				140102,
				"レベルアップに必要なゴールドを保持していない"
			},
			{
				140103,
				"最大レベルに達しているためレベルアップ開始不可"
			},
			{
				140201,
				"レベルアップ待ち状態ではない"
			},
			{
				140202,
				"レベルアップに必要な仮想通貨を保持していない"
			},
			{
				140301,
				"存在しない結晶ID"
			},
			{
				140302,
				"必要な研究所のレベルに達していない"
			},
			{
				140303,
				"リソースファイルの更新が必要"
			},
			{
				140304,
				"所持枠MAXのため生産不可"
			},
			{
				140305,
				"既に生産中"
			},
			{
				140306,
				"既に完了したガーディアンまたは素材を受け取っていないまま生産開始しようとした"
			},
			{
				140401,
				"生産中ではない"
			},
			{
				140402,
				"生産完了に必要な仮想通貨を保持していない"
			},
			{
				140501,
				"生産に使用した結晶IDではない"
			},
			{
				140502,
				"生産が完了していない"
			},
			{
				140601,
				"生産に使用した結晶IDではない"
			},
			{
				140602,
				"生産が完了していない"
			},
			{
				150101,
				"レベルアップに必要な国家ランクに達していない"
			},
			{
				150102,
				"レベルアップに必要なゴールドを保持していない"
			},
			{
				150103,
				"最大レベルに達しているためレベルアップ開始不可"
			},
			{
				150201,
				"レベルアップ待ち状態ではない"
			},
			{
				150202,
				"レベルアップに必要な仮想通貨を保持していない"
			},
			{
				150301,
				"コストオーバー"
			},
			{
				150302,
				"存在しないユーザーガーディアンインデックスが設定されている"
			},
			{
				150303,
				"存在しないユーザー武将インデックスが設定されている"
			},
			{
				150304,
				"ガーディアンが2箇所以上に設定されている"
			},
			{
				150305,
				"ガーディアンが設定されていない"
			},
			{
				150306,
				"武将が重複している"
			},
			{
				150307,
				"武将の設定内容が不正"
			},
			{
				150308,
				"waveListの内容が不正"
			},
			{
				160401,
				"人口不正エラー"
			},
			{
				160402,
				"デッキコストオーバ"
			},
			{
				160403,
				"クエストステージが存在しない"
			},
			{
				160404,
				"クエストステージが解放されていない"
			},
			{
				160405,
				"クエストが解放されていない"
			},
			{
				160406,
				"アイテム所持枠オーバ中"
			},
			{
				160407,
				"武将の所持枠オーバ中"
			},
			{
				160408,
				"パーティ№が存在しない"
			},
			{
				160409,
				"指定された助っ人ユーザが存在しない"
			},
			{
				160501,
				"改竄エラー"
			},
			{
				160502,
				"クエストバトル情報が存在しない"
			},
			{
				160503,
				"BRIDGE接続エラー"
			},
			{
				160701,
				"仮想通貨不足"
			},
			{
				160702,
				"コンテニューするバトル情報が存在しない"
			},
			{
				160703,
				"BRIDGE接続エラー"
			},
			{
				160799,
				"システムエラー"
			},
			{
				170101,
				"対戦相手が存在しない"
			},
			{
				170102,
				"PvPに必要なVSメダルが不足している"
			},
			{
				170103,
				"既にPvPを行っている（ただし、一定期間経過した後もPvPバトル終了通知が来ない場合は強制終了（負け）とする）"
			},
			{
				170104,
				"コストがオーバーしているパーティが存在する"
			},
			{
				170201,
				"対戦相手が存在しない"
			},
			{
				170202,
				"既にPvPを行っている（ただし、一定期間経過した後もPvPバトル終了通知が来ない場合は強制終了（負け）とする）"
			},
			{
				170203,
				"コストがオーバーしているパーティが存在する"
			},
			{
				170204,
				"不正なPvP ID"
			},
			{
				170205,
				"「次を検索」の上限に達している（または制限時間内のため検索不可）→仕様検討中"
			},
			{
				170301,
				"存在しないPvP ID"
			},
			{
				170302,
				"対戦をおこなっていないPvP ID"
			},
			{
				170303,
				"対戦結果が不正（チェック方法は要検討）"
			},
			{
				170399,
				"システムエラー"
			},
			{
				170801,
				"ランキングID異常"
			},
			{
				170802,
				"ランキングタイプ異常"
			},
			{
				170803,
				"フィルタ種別が異常"
			},
			{
				170804,
				"取得範囲が異常"
			},
			{
				170805,
				"ランキング圏外（本人中心のランキングを表示しようとした場合に返却）"
			},
			{
				170806,
				"ランキング集計データがない（ランキング開始直後に発生する可能性あり）"
			},
			{
				180201,
				"ゴールド所持上限に達しているため購入不可"
			},
			{
				180202,
				"仮想通貨不足"
			},
			{
				180203,
				"商品ID異常"
			},
			{
				180204,
				"BRIDGEエラー"
			},
			{
				180205,
				"購入期限切れ"
			},
			{
				180401,
				"人口所持上限に達しているため購入不可"
			},
			{
				180402,
				"仮想通貨不足"
			},
			{
				180403,
				"商品ID異常"
			},
			{
				180404,
				"BRIDGEエラー"
			},
			{
				180405,
				"購入期限切れ"
			},
			{
				180601,
				"VSメダル所持上限に達しているため購入不可"
			},
			{
				180602,
				"仮想通貨不足"
			},
			{
				180603,
				"商品ID異常"
			},
			{
				180604,
				"BRIDGEエラー"
			},
			{
				180605,
				"購入期限切れ"
			},
			{
				180801,
				"BOXの拡張上限に達している"
			},
			{
				180802,
				"仮想通貨不足"
			},
			{
				180803,
				"商品ID異常"
			},
			{
				180804,
				"BRIDGEエラー"
			},
			{
				180805,
				"購入期限切れ"
			},
			{
				181001,
				"仮想通貨不足"
			},
			{
				181002,
				"商品ID異常"
			},
			{
				181003,
				"BRIDGEエラー"
			},
			{
				181004,
				"購入期限切れ"
			},
			{
				181101,
				"ゴールド所持上限に達しているため購入不可"
			},
			{
				181102,
				"仮想通貨不足"
			},
			{
				181103,
				"BRIDGEエラー"
			},
			{
				181201,
				"仮想通貨不足"
			},
			{
				181202,
				"BRIDGEエラー"
			},
			{
				181301,
				"仮想通貨不足"
			},
			{
				181302,
				"BRIDGEエラー"
			},
			{
				181303,
				"指定の商品がない"
			},
			{
				181304,
				"購入期限切れ"
			},
			{
				190201,
				"存在しないユーザーID"
			},
			{
				190202,
				"本人のため削除不可"
			},
			{
				190203,
				"ステータス異常（申請中）"
			},
			{
				190204,
				"ステータス異常（被申請中）"
			},
			{
				190205,
				"フレンドでないユーザの削除要請"
			},
			{
				190301,
				"存在しないユーザーID"
			},
			{
				190302,
				"本人"
			},
			{
				190303,
				"ステータス異常（申請中）"
			},
			{
				190304,
				"自分のフレンド登録上限に達している"
			},
			{
				190305,
				"相手のフレンド登録上限に達している"
			},
			{
				190306,
				"フレンド登録済み"
			},
			{
				190307,
				"ステータス異常（承認待ちではない）"
			},
			{
				190308,
				"更新に失敗（相手）"
			},
			{
				190309,
				"更新に失敗（自分）"
			},
			{
				190401,
				"存在しないユーザーIDが含まれていたためエラー"
			},
			{
				190402,
				"本人が含まれていたためエラー"
			},
			{
				190403,
				"すべての却下処理に失敗"
			},
			{
				190501,
				"存在しないユーザーID"
			},
			{
				190502,
				"本人"
			},
			{
				190601,
				"存在しないユーザーID"
			},
			{
				190602,
				"本人"
			},
			{
				190603,
				"ステータス異常（申請中）"
			},
			{
				190604,
				"ステータス異常（被申請中）"
			},
			{
				190605,
				"自分のフレンド登録上限に達している"
			},
			{
				190606,
				"相手のフレンド登録上限に達している"
			},
			{
				190607,
				"フレンド登録済み"
			},
			{
				190701,
				"存在しないユーザーID"
			},
			{
				190702,
				"本人"
			},
			{
				190703,
				"一度プレゼント送信を行っているためエラー"
			},
			{
				200101,
				"生年月未登録"
			},
			{
				200102,
				"課金上限額以内の商品が存在しない"
			},
			{
				200201,
				"年齢別課金制限の上限に達している"
			},
			{
				200202,
				"SQEX BRIDGEのシステムエラー"
			},
			{
				200203,
				"商品IDが異常"
			},
			{
				200204,
				"OS種別が異常"
			},
			{
				200205,
				"仮想通貨保持上限に達している"
			},
			{
				200301,
				"SQEX BRIDGEのシステムエラー"
			},
			{
				200302,
				"トランザクションなしエラー"
			},
			{
				200303,
				"BRIDGEエラー(E0102)  "
			},
			{
				200304,
				"BRIDGEエラー(E0999)  "
			},
			{
				200305,
				"BRIDGEエラー(E3002)  "
			},
			{
				200306,
				"BRIDGEエラー(E3101)  "
			},
			{
				200307,
				"DB書き込みエラー "
			},
			{
				200308,
				"購入済みのため未処理　　"
			},
			{
				200401,
				"SQEX BRIDGEのシステムエラー"
			},
			{
				200501,
				"SQEX BRIDGEのシステムエラー"
			},
			{
				200502,
				"誕生年月未登録エラー"
			},
			{
				200601,
				"SQEX BRIDGEのシステムエラー"
			},
			{
				190801,
				"受付不可"
			},
			{
				190802,
				"受取済み"
			},
			{
				190803,
				"有効期限外のためエラー"
			}
		};

		/// <summary>
		/// The coroutine behind every game call. It resets the shared flags, names and signs the
		/// request, sends it with UnityEngine.WWW, and then checks once per frame until the request
		/// finishes or 20 seconds of real time pass. It stores the outcome in _Result,
		/// _ResponseData and the error fields. Every exit from the loop runs the final mDone =
		/// true, so a caller can wait on the done flag and then inspect the error flag and code.
		/// </summary>
		private static IEnumerator POST(string url, Dictionary<string, object> param = null, Dictionary<string, string> headers = null)
		{
			byte[] sendData = null;
			// Reset before anything else, so a caller polling the flags sees "not done, no error"
			// from the moment the request starts, even if the previous request failed.
			ManagerBase<WebAPI>.mDone = false;
			ManagerBase<WebAPI>.mError = false;
			ManagerBase<WebAPI>.mErrorCode = 0;
			// The request name is the last URL segment; for example, _gameAPIPath + "turnGacha"
			// gives "turnGacha". It must be written before makeHash runs, because makeHash reads
			// the name back from _Headers, the dictionary every caller here passes in.
			if (headers != null)
			{
				headers["X-MUGENAI-requestname"] = Path.GetFileName(url);
			}
			if (param != null)
			{
				// The body is serialised to JSON and then encoded as UTF-8. The hash and the
				// encryption below work on these bytes.
				string json = JSONSupport.toJson(param);
				UTF8Encoding utF8Encoding = new UTF8Encoding(false);
				sendData = utF8Encoding.GetBytes(json);
				// Only TYPE2 bodies are encrypted. TYPE1 bootstrap calls send their JSON in clear
				// but are still hashed.
				if (WebAPI.getAPICryptLevel(url) == APICRYPTLEVEL.TYPE2)
				{
					sendData = Encryption.AES256EncryptByte(sendData, Encryption.GetIV(), Encryption.GetKey());
				}
			}
			if (WebAPI.getAPICryptLevel(url) == APICRYPTLEVEL.TYPE1 || WebAPI.getAPICryptLevel(url) == APICRYPTLEVEL.TYPE2)
			{
				// For TYPE2 the hashed text is the encrypted bytes read back as a UTF-8 string,
				// not the JSON, so the server has to decode the ciphertext the same way to match.
				// The first argument picks makeHash's TYPE1 layout.
				string hashValue = WebAPI.makeHash(WebAPI.getAPICryptLevel(url) == APICRYPTLEVEL.TYPE1, (sendData != null) ? Encoding.UTF8.GetString(sendData) : string.Empty);
				headers["X-MUGENAI-hash"] = hashValue;
			}
			if (Common._DEBUG)
			{
				string text = (sendData != null) ? Encoding.UTF8.GetString(sendData) : string.Empty;
				Debug.Log("WebAPIPOST:" + url + "/" + text);
			}
			// The headers are attached only when a dictionary was passed. getNativeSessionID
			// passes none.
			WWW www = ((headers == null) ? new WWW(url, sendData) : new WWW(url, sendData, headers));
			// realtimeSinceStartup is unaffected by Time.timeScale, so the 20-second limit holds
			// even when the game is paused.
			float startTime = Time.realtimeSinceStartup;
			while (true)
			{
				if (www.isDone)
				{
					strError = www.error;
					// A transport-level failure, such as a DNS, connection or HTTP error, is
					// reported as code 5 without parsing any body. _Result and _ResponseData keep
					// their previous values.
					if (!string.IsNullOrEmpty(strError))
					{
						WebAPI.setError(5);
						break;
					}
					string responseText;
					byte[] content;
					// Replies to TYPE1 and TYPE2 requests come back encrypted with the same IV and
					// key used for sending, so both levels decrypt here. At other levels the body
					// is read as text directly.
					if (WebAPI.getAPICryptLevel(url) == APICRYPTLEVEL.TYPE1 || WebAPI.getAPICryptLevel(url) == APICRYPTLEVEL.TYPE2)
					{
						_Content = Encryption.AES256DecryptByte(www.bytes, Encryption.GetIV(), Encryption.GetKey());
						responseText = Encoding.UTF8.GetString(_Content);
						content = _Content;
					}
					else
					{
						responseText = www.text;
						content = www.bytes;
					}
					if (Common._DEBUG)
					{
						Debug.Log("WebAPIIRESPONSE:" + content);
					}
					// Every POST reply must carry an integer "result"; 0 means success. The whole
					// reply becomes the response data only in the success branch.
					Hashtable hashData = JSONSupport.jsonToHash(ref responseText);
					_Result = JSONSupport.getHashInt(hashData, "result");
					if (_Result != 0)
					{
						// Any non-zero result becomes the error code, and the response data is
						// dropped, so the getters see null until the next successful call.
						WebAPI.setError(_Result);
						_ResponseData = null;
						// For 990108 a localised alert is shown, and closing it calls
						// Common.openBRIDGE with bReset set. The break skips the generic alert
						// below, so this code never reaches the RebootApp branch. mDone is still
						// set after the loop.
						if (_Result == 990108)
						{
							if (GUI_AlertBasic.Object != null)
							GUI_AlertBasic.Object.show(string.Empty, Localization.Get("I10586"), delegate
								{
									Common.openBRIDGE(bReset: true);
								});
							break;
						}
						// 990106 empties the session in both this class and Common. The psession
						// header in _Headers keeps its old value until UpdatePassCode copies
						// Common._PSession back into it.
						if (_Result == 990106)
						{
							_PSession = string.Empty;
							Common._PSession = string.Empty;
						}
						// 機能別の結果は呼んだ側が知らせる: アラートはシステムの結果 (990xxx) だけ
						if (GUI_AlertBasic.Object != null && _Result >= 990101)
						GUI_AlertBasic.Object.show(string.Empty, WebAPI.getErrorString(_Result), delegate
							{
								// The alert callback chooses its action by code. 990103 opens
								// Common.UPDATE_URL only when it is non-empty. 990110 opens it
								// with no check. 990111 and every other code shown here reboot the
								// app, so 990106, for example, shows its text and then restarts.
								if (_Result == 990103)
								{
									if (Common.UPDATE_URL != string.Empty)
									{
										Application.OpenURL(Common.UPDATE_URL);
									}
								}
								else if (_Result == 990110)
								{
									Application.OpenURL(Common.UPDATE_URL);
								}
								else if (_Result == 990111)
								{
									Common.RebootApp();
								}
								else
								{
									Common.RebootApp();
								}
							});
					}
					else
					{
						// On success the parsed table is copied into _ResponseData, which becomes
						// what the getters and the ResponseData property return.
						JSONSupport.setDictionaryValues(ref _ResponseData, hashData);
						// A successful reply can still flag an expired session: sessInvalid "1"
						// sets error code 8 while leaving _Result at 0 and the response data in
						// place.
						if (_ResponseData.ContainsKey("sessInvalid"))
						{
							string text2 = _ResponseData["sessInvalid"].ToString();
							if (text2 == "1")
							{
								WebAPI.setError(8);
							}
						}
						// apLevelUp is expected to be a list. Only its first entry is used, and
						// its "level" is shown as "Lv." plus the number. For example, a list
						// holding one entry with level 12 shows "Lv.12". An empty list shows
						// nothing.
						if (_ResponseData.ContainsKey("apLevelUp"))
						{
							List<object> list = (List<object>)_ResponseData["apLevelUp"];
							if (list.Count >= 1)
							{
								Dictionary<string, object> dictionary = new Dictionary<string, object>();
								JSONSupport.setDictionaryValues(ref dictionary, list[0]);
								if (GUI_AlertBasic.Object != null) GUI_AlertBasic.Object.show("レベルアップ", "Lv." + JSONSupport.getDictionaryInt(dictionary, "level"));
							}
						}
					}
					break;
				}
				// If the request is not done 20 seconds after it started, the call ends with error
				// code 5, the same code as a transport failure, and no reply is parsed.
				if (float.Parse((Time.realtimeSinceStartup - startTime).ToString()) >= 20f)
				{
					WebAPI.setError(5);
					break;
				}
				// Yielding a zero-second wait hands control back to Unity, so isDone is checked
				// again on a later frame instead of spinning.
				yield return new WaitForSeconds(0f);
			}
			ManagerBase<WebAPI>.mDone = true;
		}

		/// <summary>
		/// Like the other getResponseKey helpers, this reads from the last successful reply. After
		/// a failed call _ResponseData may be null or stale, so the result depends on the error
		/// flag and on JSONSupport's handling of a missing dictionary or key.
		/// </summary>
		public static double getResponseKeyDouble(string key)
		{
			return JSONSupport.getDouble(_ResponseData, key);
		}

		public static float getResponseKeyFloat(string key)
		{
			return JSONSupport.getFloat(_ResponseData, key);
		}

		public static long getResponseKeyLong(string key)
		{
			return JSONSupport.getLong(_ResponseData, key);
		}

		public static int getResponseKeyInt(string key)
		{
			return JSONSupport.getInt(_ResponseData, key);
		}

		public static bool getResponseKeyBool(string key)
		{
			return JSONSupport.getBool(_ResponseData, key);
		}

		public static string getResponseKeyString(string key)
		{
			return JSONSupport.getString(_ResponseData, key);
		}

		public static List<object> getResponseKeyList(string key)
		{
			return JSONSupport.getList(_ResponseData, key);
		}

		/// <summary>
		/// Resets all per-session state and the done and error flags. The base paths come from the
		/// GAME_SERVER_URL environment variable when it is set. For a value S, the paths become S +
		/// "game-api/", S + "ssl/game-api/" and S + "native/session/", so S must end with a slash.
		/// When the variable is absent, the first and third expressions rebuild the same strings
		/// the field initialisers hold. The shared _Headers and _tmpNonce are not reset here.
		/// </summary>
		public static void Initialize()
		{
			Debug.Log("WebAPI.Initialize");
			ManagerBase<WebAPI>.mDone = false;
			ManagerBase<WebAPI>.mError = false;
			ManagerBase<WebAPI>.mErrorCode = 0;
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			_gameAPIPath = (server ?? "http://game-server.example/") + "game-api/";
			// With an override, the SSL path is simply a subfolder of the given server. It keeps
			// the SSL level through getAPICryptLevel's path match even if S uses plain http.
			_gameAPIPathSSL = (server != null) ? server + "ssl/game-api/" : "https://game-server.example/game-api/";
			_NativeSessionAPIPath = (server ?? "https://psg.sqex-bridge.jp/") + "native/session/";
			_ResVer = Save.getResVer();
			_PSession = string.Empty;
			_CampaignCode = string.Empty;
			_NativeSessionID = string.Empty;
			_NativeToken = string.Empty;
			_ResponseData = null;
			_Content = null;
			_UUID = string.Empty;
			_AccessToken = string.Empty;
			// The status strings start as "0", so getAppVerStatus and getResVerStatus parse
			// cleanly and TYPE2 hashes include "0,0," until other code changes them.
			_ResVerStatus = "0";
			_AppVerStatus = "0";
			_Result = 0;
			_Message = string.Empty;
			_UpdateURL = string.Empty;
			_ErrorCode = 0;
			_bRetry = false;
		}

		/// <summary>
		/// Refreshes the per-request headers in the shared dictionary and returns that same
		/// instance. Each request method calls it while evaluating its arguments, before POST
		/// starts, so setRetry has to be called before the request method. The nonce is the
		/// millisecond clock cast to int, which in the default unchecked context keeps the low 32
		/// bits. For example, 4294967301 ms becomes nonce "5", and a clock value of 2^31 becomes
		/// "-2147483648". apptime keeps the full 64-bit value.
		/// </summary>
		private static Dictionary<string, string> getHeaders()
		{
			long unixTimeMSecNow = Common.GetUnixTimeMSecNow();
			if (_bRetry)
			{
				// The retry flag is consumed here, so only the next request reuses _tmpNonce; the
				// one after that gets a fresh nonce again.
				_bRetry = false;
				_Headers["X-MUGENAI-nonce"] = _tmpNonce;
			}
			else
			{
				_Headers["X-MUGENAI-nonce"] = (_tmpNonce = ((int)unixTimeMSecNow).ToString());
			}
			_Headers["X-MUGENAI-apptime"] = unixTimeMSecNow.ToString();
			_Headers["X-MUGENAI-accesstoken"] = _AccessToken;
			_Headers["X-MUGENAI-resversion"] = _ResVer.ToString();
			return _Headers;
		}

		/// <summary>
		/// Builds the X-MUGENAI-hash value from the header values already in _Headers, joined by
		/// commas after a fixed prefix. UUID and access token are included except for the three
		/// bootstrap request names. TYPE1 (isFirst) then appends the body, hashes the whole with
		/// SHA-256, appends the nonce to the digest, and hashes again. TYPE2 appends the two status
		/// strings and the body, hashes, appends nonce + 7, and hashes again. For example, with
		/// nonce "100" the second pass hashes digest + "100" for TYPE1 and digest + "107" for
		/// TYPE2.
		/// </summary>
		private static string makeHash(bool isFirst, string body)
		{
			string text = string.Empty;
			string text2 = string.Empty;
			string text3 = _Headers["X-MUGENAI-requestname"];
			text += "HASH_SALT_PLACEHOLDER,";
			// These are the same three names that getAPICryptLevel treats as TYPE1. They run
			// before the client has a UUID and access token, so those fields are left out of the
			// string.
			if (text3 != "makeUserAcnt" && text3 != "getAccessToken" && text3 != "getResListFileURL")
			{
				text = text + _UUID + ",";
				text = text + _AccessToken + ",";
			}
			text = text + _Headers["X-MUGENAI-nonce"] + ",";
			text = text + _Headers["X-MUGENAI-appversion"] + ",";
			text = text + _Headers["X-MUGENAI-resversion"] + ",";
			text = text + _Headers["X-MUGENAI-ostype"] + ",";
			text = text + _Headers["X-MUGENAI-requestname"] + ",";
			text = text + _Headers["X-MUGENAI-locale"] + ",";
			text = text + _Headers["X-MUGENAI-psession"] + ",";
			text = text + _Headers["X-MUGENAI-apptime"] + ",";
			if (isFirst)
			{
				text += body;
				text2 = Encryption.SHA256Encode(text);
				text2 += _Headers["X-MUGENAI-nonce"];
			}
			else
			{
				text = text + _AppVerStatus + ",";
				text = text + _ResVerStatus + ",";
				text += body;
				// The nonce header must parse as an int. getHeaders always writes an int's text,
				// negative values included, so this holds for any nonce made there.
				int value = int.Parse(_Headers["X-MUGENAI-nonce"]) + 7;
				text2 = Encryption.SHA256Encode(text);
				text2 += value;
			}
			text2 = Encryption.SHA256Encode(text2);
			return text2;
		}

		/// <summary>
		/// Classifies a URL by substring match on the base paths, testing the SSL path first.
		/// _gameAPIPathSSL + "getUUID" is SSL. _gameAPIPath + "getAccessToken" is TYPE1, and
		/// _gameAPIPath + "sell" is TYPE2. Native session and download URLs match neither path and
		/// are NONE. POST calls it several times per request, so it must give the same answer for
		/// the same URL.
		/// </summary>
		private static APICRYPTLEVEL getAPICryptLevel(string url)
		{
			if (url.Contains(_gameAPIPathSSL))
			{
				return APICRYPTLEVEL.SSL;
			}
			if (url.Contains(_gameAPIPath))
			{
				string fileName = Path.GetFileName(url);
				if (fileName == "makeUserAcnt" || fileName == "getAccessToken" || fileName == "getResListFileURL")
				{
					return APICRYPTLEVEL.TYPE1;
				}
				return APICRYPTLEVEL.TYPE2;
			}
			return APICRYPTLEVEL.NONE;
		}

		/// <summary>
		/// A plain download coroutine: it sends no body, and the URL does not affect encryption or
		/// hashing. It shares the done and error flags and the 20-second limit with POST. It stores
		/// the reply text in _Message and the bytes in _Content, and never sets _Result or
		/// _ResponseData, so the result getters still describe the last POST.
		/// </summary>
		private static IEnumerator GET(string url, Dictionary<string, string> headers = null)
		{
			byte[] sendData = null;
			ManagerBase<WebAPI>.mDone = false;
			ManagerBase<WebAPI>.mError = false;
			ManagerBase<WebAPI>.mErrorCode = 0;
			WWW www = new WWW(url, sendData, headers);
			if (Common._DEBUG)
			{
				Debug.Log("WebAPIGET:" + url);
			}
			float startTime = Time.realtimeSinceStartup;
			while (true)
			{
				if (www.isDone)
				{
					strError = www.error;
					if (!string.IsNullOrEmpty(strError))
					{
						WebAPI.setError(5);
						break;
					}
					string responseText = www.text;
					_Message = responseText;
					_Content = www.bytes;
					if (Common._DEBUG)
					{
						Debug.Log("WebAPIIRESPONSE:" + responseText);
					}
					JSONSupport.jsonToHash(ref responseText);
					break;
				}
				if (float.Parse((Time.realtimeSinceStartup - startTime).ToString()) >= 20f)
				{
					WebAPI.setError(5);
					break;
				}
				yield return new WaitForSeconds(0f);
			}
			ManagerBase<WebAPI>.mDone = true;
		}

		/// <summary>
		/// Starts the native session request. The URL is under the native session path, so it goes
		/// out as plain JSON with no headers and no hash. deviceType is sent as 2, the same number
		/// used for the OS type header.
		/// </summary>
		public static void getNativeSessionID(MonoBehaviour parent, string UUID, string nativeToken)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"UUID",
					UUID
				},
				{
					"deviceType",
					2
				},
				{
					"nativeToken",
					nativeToken
				}
			};
			parent.StartCoroutine(WebAPI.POST(_NativeSessionAPIPath + "gateway.native.session.create", param));
		}

		/// <summary>
		/// Downloads any URL through GET. The reply is read from Content or Message once the done
		/// flag is set.
		/// </summary>
		public static void getDownloadFile(MonoBehaviour parent, string url)
		{
			parent.StartCoroutine(WebAPI.GET(url));
		}

		/// <summary>
		/// Takes effect only through the next getHeaders call, which resends the previous nonce.
		/// Call it before the request method being retried.
		/// </summary>
		public static void setRetry(bool bRetry)
		{
			_bRetry = bRetry;
		}

		/// <summary>
		/// Sets the shared error flag and writes the same code to both ManagerBase's mErrorCode and
		/// _ErrorCode, so ErrorCode and the base class agree.
		/// </summary>
		public static void setError(int code)
		{
			ManagerBase<WebAPI>.mError = true;
			ManagerBase<WebAPI>.mErrorCode = (_ErrorCode = code);
		}

		/// <summary>
		/// Removes the saved PassCode and copies Common._PSession into the psession header. The
		/// header was captured when the type was initialised and is not refreshed by getHeaders, so
		/// a new session only reaches requests and hashes after this runs.
		/// </summary>
		public static void UpdatePassCode()
		{
			Save.clrKV("PassCode");
			_Headers["X-MUGENAI-psession"] = Common._PSession;
		}

		/// <summary>
		/// An SSL-level call: no body encryption and no hash. The shared headers are still sent.
		/// </summary>
		public static void getUUID(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPathSSL + "getUUID", _NullParam, getHeaders()));
		}

		public static void getNativeToken(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPathSSL + "getNativeToken", _NullParam, getHeaders()));
		}

		/// <summary>
		/// One of the three TYPE1 calls. Its body travels in clear, and its hash leaves out UUID
		/// and access token.
		/// </summary>
		public static void makeUserAcnt(MonoBehaviour parent, string nativeSessionId, string pushToken)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"nativeSessionId",
					nativeSessionId
				},
				{
					"pushToken",
					pushToken
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "makeUserAcnt", param, getHeaders()));
		}

		public static void getAccessToken(MonoBehaviour parent, string nativeSessionId, string pushToken)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"nativeSessionId",
					nativeSessionId
				},
				{
					"pushToken",
					pushToken
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getAccessToken", param, getHeaders()));
		}

		/// <summary>
		/// The usual request pattern: arguments go into a fresh dictionary, getHeaders runs before
		/// POST starts, and POST under _gameAPIPath makes this a TYPE2 call with an encrypted body
		/// and hash.
		/// </summary>
		public static void setTutorialStep(MonoBehaviour parent, int tutorialStepNo)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"tutorialStepNo",
					tutorialStepNo
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "setTutorialStep", param, getHeaders()));
		}

		public static void setUserProfile(MonoBehaviour parent, int registType, string userName, int homeTownAreaNo, int livingAreaNo)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"registType",
					registType
				},
				{
					"userName",
					userName
				},
				{
					"homeTownAreaNo",
					homeTownAreaNo
				},
				{
					"livingAreaNo",
					livingAreaNo
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "setUserProfile", param, getHeaders()));
		}

		public static void getTransferInfo(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPathSSL + "getTransferInfo", _NullParam, getHeaders()));
		}

		public static void makeUserInit(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "makeUserInit", _NullParam, getHeaders()));
		}

		/// <summary>
		/// chkType and chkWord are passed through unchanged. The server's verdict comes back as the
		/// result code or in the response data.
		/// </summary>
		public static void chkNGWord(MonoBehaviour parent, int chkType, string chkWord)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"chkType",
					chkType
				},
				{
					"chkWord",
					chkWord
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "chkNGWord", param, getHeaders()));
		}

		/// <summary>
		/// The third TYPE1 bootstrap call, with _NullParam as its body.
		/// </summary>
		public static void getResListFileURL(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getResListFileURL", _NullParam, getHeaders()));
		}

		public static void getHelperList(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getHelperList", _NullParam, getHeaders()));
		}

		public static void getFriendList(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getFriendList", _NullParam, getHeaders()));
		}

		public static void deleteFriend(MonoBehaviour parent, int publicUserId)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"publicUserId",
					publicUserId
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "deleteFriend", param, getHeaders()));
		}

		public static void acceptFriend(MonoBehaviour parent, int publicUserId)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"publicUserId",
					publicUserId
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "acceptFriend", param, getHeaders()));
		}

		/// <summary>
		/// The count is sent next to the list so the server receives both. An empty list sends
		/// count 0 and an empty list.
		/// </summary>
		public static void rejectFriend(MonoBehaviour parent, List<int> publicUserIdList)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"publicUserIdListCnt",
					publicUserIdList.Count
				},
				{
					"publicUserIdList",
					publicUserIdList
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "rejectFriend", param, getHeaders()));
		}

		public static void searchFriend(MonoBehaviour parent, int publicUserId)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"publicUserId",
					publicUserId
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "searchFriend", param, getHeaders()));
		}

		public static void applyFriend(MonoBehaviour parent, int publicUserId)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"publicUserId",
					publicUserId
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "applyFriend", param, getHeaders()));
		}

		public static void presentFriend(MonoBehaviour parent, int publicUserId)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"publicUserId",
					publicUserId
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "presentFriend", param, getHeaders()));
		}

		public static void setStatusFriend(MonoBehaviour parent, int type)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"type",
					type
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "setStatusFriend", param, getHeaders()));
		}

		public static void setCampaignCode(MonoBehaviour parent, string campCode)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"campCode",
					campCode
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "setCampaignCode", param, getHeaders()));
		}

		/// <summary>
		/// Builds one sellList entry for sell. The keys must match the names the server expects;
		/// for example, sellNo and sellCnt become the JSON fields of one item.
		/// </summary>
		public static Dictionary<string, object> makeSellItem(long sellNo, int weaponGrade, int crystalLvl, int sellCnt)
		{
			Dictionary<string, object> result = new Dictionary<string, object>
			{
				{
					"sellNo",
					sellNo
				},
				{
					"weaponGrade",
					weaponGrade
				},
				{
					"crystalLvl",
					crystalLvl
				},
				{
					"sellCnt",
					sellCnt
				}
			};
			return result;
		}

		/// <summary>
		/// sellList usually holds dictionaries from makeSellItem. sellListCnt is taken from the
		/// list at call time.
		/// </summary>
		public static void sell(MonoBehaviour parent, int sellType, List<object> sellList)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"sellType",
					sellType
				},
				{
					"sellListCnt",
					sellList.Count
				},
				{
					"sellList",
					sellList
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "sell", param, getHeaders()));
		}

		public static void protect(MonoBehaviour parent, int protectType, long protectNo)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"protectType",
					protectType
				},
				{
					"protectNo",
					protectNo
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "protect", param, getHeaders()));
		}

		public static void getMessage(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getMessage", _NullParam, getHeaders()));
		}

		/// <summary>
		/// Both lists travel with their own counts. Either list can be empty, which sends count 0.
		/// </summary>
		public static void setMessageRead(MonoBehaviour parent, List<long> messageReadNoList, List<long> messageNewNoList)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"messageReadNoListCnt",
					messageReadNoList.Count
				},
				{
					"messageReadNoList",
					messageReadNoList
				},
				{
					"messageNewNoListCnt",
					messageNewNoList.Count
				},
				{
					"messageNewNoList",
					messageNewNoList
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "setMessageRead", param, getHeaders()));
		}

		public static void getMessageAppendData(MonoBehaviour parent, long messageNo)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"messageNo",
					messageNo
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getMessageAppendData", param, getHeaders()));
		}

		public static void deleteMessage(MonoBehaviour parent, List<long> messageNoList)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"messageNoListCnt",
					messageNoList.Count
				},
				{
					"messageNoList",
					messageNoList
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "deleteMessage", param, getHeaders()));
		}

		public static void getGachaList(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getGachaList", _NullParam, getHeaders()));
		}

		/// <summary>
		/// gachaNo, turnType and turnCnt are sent exactly as given.
		/// </summary>
		public static void turnGacha(MonoBehaviour parent, int gachaNo, int turnType, int turnCnt)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"gachaNo",
					gachaNo
				},
				{
					"turnType",
					turnType
				},
				{
					"turnCnt",
					turnCnt
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "turnGacha", param, getHeaders()));
		}

		public static void checkBonusNpc(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "checkBonusNpc", _NullParam, getHeaders()));
		}

		public static void getBonusNpc(MonoBehaviour parent, int bonusNpcType)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"bonusNpcType",
					bonusNpcType
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getBonusNpc", param, getHeaders()));
		}

		public static void startLvlUpBarracks(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "startLvlUpBarracks", _NullParam, getHeaders()));
		}

		public static void skipLvlUpBarracks(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "skipLvlUpBarracks", _NullParam, getHeaders()));
		}

		/// <summary>
		/// Builds one partyList entry for setOffenseParty: a party id, a leader and four sub-slot
		/// troop indexes, all under the key names the server reads.
		/// </summary>
		public static Dictionary<string, object> makePartyItem(int partyId, long leaderUTroopsIdx, long subUTroopsIdx1, long subUTroopsIdx2, long subUTroopsIdx3, long subUTroopsIdx4)
		{
			Dictionary<string, object> result = new Dictionary<string, object>
			{
				{
					"partyId",
					partyId
				},
				{
					"leaderUTroopsIdx",
					leaderUTroopsIdx
				},
				{
					"subUTroopsIdx1",
					subUTroopsIdx1
				},
				{
					"subUTroopsIdx2",
					subUTroopsIdx2
				},
				{
					"subUTroopsIdx3",
					subUTroopsIdx3
				},
				{
					"subUTroopsIdx4",
					subUTroopsIdx4
				}
			};
			return result;
		}

		/// <summary>
		/// mainPartyNo is sent alongside the list and its count.
		/// </summary>
		public static void setOffenseParty(MonoBehaviour parent, List<object> partyList, int mainPartyNo)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"partyListCnt",
					partyList.Count
				},
				{
					"partyList",
					partyList
				},
				{
					"mainPartyNo",
					mainPartyNo
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "setOffenseParty", param, getHeaders()));
		}

		/// <summary>
		/// The body always has five slots, useUTroopsIdx1 to useUTroopsIdx5. For example, a list of
		/// two indexes fills slots 1 and 2 and sends null for slots 3 to 5. Entries past the fifth
		/// are not sent.
		/// </summary>
		public static void synthTroops(MonoBehaviour parent, long targetUTroopsIdx, List<long> useUTroopsIdx)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"targetUTroopsIdx",
					targetUTroopsIdx
				}
			};
			for (int i = 0; i < 5; i++)
			{
				if (i < useUTroopsIdx.Count)
				{
					param["useUTroopsIdx" + (i + 1)] = useUTroopsIdx[i];
				}
				else
				{
					param["useUTroopsIdx" + (i + 1)] = null;
				}
			}
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "synthTroops", param, getHeaders()));
		}

		public static void evoTroops(MonoBehaviour parent, long targetUTroopsIdx)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"targetUTroopsIdx",
					targetUTroopsIdx
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "evoTroops", param, getHeaders()));
		}

		public static void genWeapon(MonoBehaviour parent, int weaponNo)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"weaponNo",
					weaponNo
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "genWeapon", param, getHeaders()));
		}

		public static void setWeapon(MonoBehaviour parent, long uTroopsIdx, int weaponNo)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"uTroopsIdx",
					uTroopsIdx
				},
				{
					"weaponNo",
					weaponNo
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "setWeapon", param, getHeaders()));
		}

		public static void unsetWeapon(MonoBehaviour parent, long uTroopsIdx)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"uTroopsIdx",
					uTroopsIdx
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "unsetWeapon", param, getHeaders()));
		}

		public static void startLvlUpDefense(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "startLvlUpDefense", _NullParam, getHeaders()));
		}

		public static void skipLvlUpDefense(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "skipLvlUpDefense", _NullParam, getHeaders()));
		}

		/// <summary>
		/// Builds one waveList entry for setDefenseParty. waveType goes out under the key "type",
		/// and the five offense slots are sent as uTroopsIdx1 to uTroopsIdx5.
		/// </summary>
		public static Dictionary<string, object> makeWaveItem(int waveType, int offenseSlot1, int offenseSlot2, int offenseSlot3, int offenseSlot4, int offenseSlot5)
		{
			Dictionary<string, object> result = new Dictionary<string, object>
			{
				{
					"type",
					waveType
				},
				{
					"uTroopsIdx1",
					offenseSlot1
				},
				{
					"uTroopsIdx2",
					offenseSlot2
				},
				{
					"uTroopsIdx3",
					offenseSlot3
				},
				{
					"uTroopsIdx4",
					offenseSlot4
				},
				{
					"uTroopsIdx5",
					offenseSlot5
				}
			};
			return result;
		}

		public static void setDefenseParty(MonoBehaviour parent, List<object> waveList)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"waveListCnt",
					waveList.Count
				},
				{
					"waveList",
					waveList
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "setDefenseParty", param, getHeaders()));
		}

		/// <summary>
		/// All battle parameters, including the helper's troop details, are sent flat in one
		/// dictionary.
		/// </summary>
		public static void startBattle(MonoBehaviour parent, int questType, int questNo, int stageNo, int partyNo, int helperPublicUserId, long uTroopsIdx, int troopsNo, int troopsLvl, int troopsSpSkillLvl, int troopsWeaponNo, int limitBreakCnt)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"questType",
					questType
				},
				{
					"questNo",
					questNo
				},
				{
					"stageNo",
					stageNo
				},
				{
					"partyNo",
					partyNo
				},
				{
					"helperPublicUserId",
					helperPublicUserId
				},
				{
					"uTroopsIdx",
					uTroopsIdx
				},
				{
					"troopsNo",
					troopsNo
				},
				{
					"troopsLvl",
					troopsLvl
				},
				{
					"troopsSpSkillLvl",
					troopsSpSkillLvl
				},
				{
					"troopsWeaponNo",
					troopsWeaponNo
				},
				{
					"limitBreakCnt",
					limitBreakCnt
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "startBattle", param, getHeaders()));
		}

		/// <summary>
		/// The caller builds the whole body; it is sent as-is, encrypted and hashed like the other
		/// TYPE2 calls.
		/// </summary>
		public static void endBattle(MonoBehaviour parent, Dictionary<string, object> param)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "endBattle", param, getHeaders()));
		}

		public static void getQuestList(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getQuestList", _NullParam, getHeaders()));
		}

		public static void continueBattle(MonoBehaviour parent, int continueNum)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"continueNum",
					continueNum
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "continueBattle", param, getHeaders()));
		}

		public static void matchPvpPlayer(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "matchPvpPlayer", _NullParam, getHeaders()));
		}

		/// <summary>
		/// pvpId identifies the match the next search continues from.
		/// </summary>
		public static void matchPvpPlayerNext(MonoBehaviour parent, long pvpId)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"pvpId",
					pvpId
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "matchPvpPlayerNext", param, getHeaders()));
		}

		public static void endPvpBattle(MonoBehaviour parent, Dictionary<string, object> param)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "endPvpBattle", param, getHeaders()));
		}

		public static void ntcStrategy(MonoBehaviour parent, long pvpId, int publicUserId, int strategyType)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"pvpId",
					pvpId
				},
				{
					"publicUserId",
					publicUserId
				},
				{
					"strategyType",
					strategyType
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "ntcStrategy", param, getHeaders()));
		}

		public static void getPvpHist(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getPvpHist", _NullParam, getHeaders()));
		}

		public static void getPvpReplayData(MonoBehaviour parent, long pvpId)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"pvpId",
					pvpId
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getPvpReplayData", param, getHeaders()));
		}

		public static void getPvpRanking(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getPvpRanking", _NullParam, getHeaders()));
		}

		/// <summary>
		/// All eight paging and filter values go out unchanged; no range checks are made here.
		/// </summary>
		public static void getPvpRankingDetail(MonoBehaviour parent, int rankingId, int rankingType, int rankFilterId, int fetchType, int filterType, int filterId, int startIdx, int paging)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"rankingId",
					rankingId
				},
				{
					"rankingType",
					rankingType
				},
				{
					"rankFilterId",
					rankFilterId
				},
				{
					"fetchType",
					fetchType
				},
				{
					"filterType",
					filterType
				},
				{
					"filterId",
					filterId
				},
				{
					"startIdx",
					startIdx
				},
				{
					"paging",
					paging
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getPvpRankingDetail", param, getHeaders()));
		}

		public static void setPvpStatus(MonoBehaviour parent, int pvpType)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"pvpType",
					pvpType
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "setPvpStatus", param, getHeaders()));
		}

		public static void makeInitGuardian(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "makeInitGuardian", _NullParam, getHeaders()));
		}

		public static void setPvpTutorialDone(MonoBehaviour parent, Dictionary<string, object> param)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "setPvpTutorialDone", param, getHeaders()));
		}

		/// <summary>
		/// Looks up the text for a result code. A code that is not in the table gives "Unknown
		/// error". A code mapped to an empty string, such as 990113, returns that empty string,
		/// because the stored value is non-null.
		/// </summary>
		public static string getErrorString(int errorCode)
		{
			string result = "Unknown error";
			if (_ErrorMapping[errorCode] != null)
			{
				result = _ErrorMapping[errorCode].ToString();
			}
			return result;
		}

		public static int getResult()
		{
			return _Result;
		}

		/// <summary>
		/// Parses _AppVerStatus. After Initialize this is "0", which gives 0; before Initialize the
		/// field is null and int.Parse throws.
		/// </summary>
		public static int getAppVerStatus()
		{
			return int.Parse(_AppVerStatus);
		}

		public static int getResVerStatus()
		{
			return int.Parse(_ResVerStatus);
		}

		/// <summary>
		/// Returns the same dictionary instance POST fills, not a copy. It is null after a failed
		/// result.
		/// </summary>
		public static Dictionary<string, object> ResponseData
		{
			get
			{
				return _ResponseData;
			}
		}

		public static string NativeSessionID
		{
			get
			{
				return _NativeSessionID;
			}
		}

		public static string NativeToken
		{
			get
			{
				return _NativeToken;
			}
		}

		/// <summary>
		/// Holds the same value as getResult: the last POST reply's "result".
		/// </summary>
		public static int Result
		{
			get
			{
				return _Result;
			}
		}

		public static string Message
		{
			get
			{
				return _Message;
			}
		}

		public static string UpdateURL
		{
			get
			{
				return _UpdateURL;
			}
		}

		public static int ErrorCode
		{
			get
			{
				return _ErrorCode;
			}
		}

		public static string CampaignCode
		{
			get
			{
				return _CampaignCode;
			}
		}

		/// <summary>
		/// Holds the bytes from the last TYPE1 or TYPE2 POST, already decrypted, or from the last
		/// GET.
		/// </summary>
		public static byte[] Content
		{
			get
			{
				return _Content;
			}
		}

		public static void startLvlUpPlant(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "startLvlUpPlant", _NullParam, getHeaders()));
		}

		public static void skipLvlUpPlant(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "skipLvlUpPlant", _NullParam, getHeaders()));
		}

		/// <summary>
		/// crystalNo, crystalLvl and productType are sent unchanged.
		/// </summary>
		public static void startProduct(MonoBehaviour parent, int crystalNo, int crystalLvl, int productType)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"crystalNo",
					crystalNo
				},
				{
					"crystalLvl",
					crystalLvl
				},
				{
					"productType",
					productType
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "startProduct", param, getHeaders()));
		}

		public static void skipProduct(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "skipProduct", _NullParam, getHeaders()));
		}

		public static void getGuardianInfo(MonoBehaviour parent, long uCrystalIdx)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"uCrystalIdx",
					uCrystalIdx
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getGuardianInfo", param, getHeaders()));
		}

		public static void getWeaponMaterialInfo(MonoBehaviour parent, long uCrystalIdx)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"uCrystalIdx",
					uCrystalIdx
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getWeaponMaterialInfo", param, getHeaders()));
		}

		public static void getProductList(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getProductList", _NullParam, getHeaders()));
		}

		public static void chargeBegin(MonoBehaviour parent, string productId)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"productId",
					productId
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "chargeBegin", param, getHeaders()));
		}

		/// <summary>
		/// The receipt, purchase data and signature are passed through as given, together with the
		/// tranId.
		/// </summary>
		public static void chargeEnd(MonoBehaviour parent, int tranId, string receiptData, string purchaseData, string dataSignature)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"tranId",
					tranId
				},
				{
					"receiptData",
					receiptData
				},
				{
					"purchaseData",
					purchaseData
				},
				{
					"dataSignature",
					dataSignature
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "chargeEnd", param, getHeaders()));
		}

		public static void setChargeRatingInfo(MonoBehaviour parent, int birthYear, int birthMonth)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"birthYear",
					birthYear
				},
				{
					"birthMonth",
					birthMonth
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "setChargeRatingInfo", param, getHeaders()));
		}

		public static void getChargeRatingInfo(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getChargeRatingInfo", _NullParam, getHeaders()));
		}

		public static void getChargeInfo(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getChargeInfo", _NullParam, getHeaders()));
		}

		public static void getPopulationProductList(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getPopulationProductList", _NullParam, getHeaders()));
		}

		/// <summary>
		/// The two population values are read from the shared player and castle data when this is
		/// called, not when the reply arrives.
		/// </summary>
		public static void buyPopulation(MonoBehaviour parent, long productId)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"productId",
					productId
				},
				{
					"population",	// 街の人口と城の最大人口 (人口が増えるのは端末の上で、サーバーはこれに買った分を足す)
					SharePlayerDB.instance.GetPlayerData().population
				},
				{
					"maxPopulation",
					ShareFactoryDB.Instance.GetCastleData().maxPopulation
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "buyPopulation", param, getHeaders()));
		}

		public static void getVsMedalProductList(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getVsMedalProductList", _NullParam, getHeaders()));
		}

		public static void buyVsMedal(MonoBehaviour parent, long productId)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"productId",
					productId
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "buyVsMedal", param, getHeaders()));
		}

		public static void getBoxProductList(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getBoxProductList", _NullParam, getHeaders()));
		}

		public static void buyBox(MonoBehaviour parent, long productId)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"productId",
					productId
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "buyBox", param, getHeaders()));
		}

		public static void buyPopulationMax(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "buyPopulationMax", _NullParam, getHeaders()));
		}

		public static void buyStrategy(MonoBehaviour parent, int productType, int productId)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"productType",
					productType
				},
				{
					"productId",
					productId
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "buyStrategy", param, getHeaders()));
		}

		public static void getBridgeRegInfo(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getBridgeRegInfo", _NullParam, getHeaders()));
		}

		public static void getSupportInfo(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "getSupportInfo", _NullParam, getHeaders()));
		}

		/// <summary>
		/// isStart defaults to 0 when the caller does not pass it.
		/// </summary>
		public static void chkGeneric(MonoBehaviour parent, string commands, int isStart = 0)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"commands",
					commands
				},
				{
					"isStart",
					isStart
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "chkGeneric", param, getHeaders()));
		}

		/// <summary>
		/// The request is only started here, so the ServerTime built from null is returned at once,
		/// before any reply. The server's answer arrives later in ResponseData.
		/// </summary>
		public static ServerTime GetServerTime(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "GetServerTime", _NullParam, getHeaders()));
			return new ServerTime(null);
		}

		public static void Login_GetOption_KeyChainMode(MonoBehaviour parent, string deviceToken)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"deviceToken",
					deviceToken
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "Login_GetOption_KeyChainMode", param, getHeaders()));
		}

		public static void GetOption_TitleChange(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "GetOption_TitleChange", _NullParam, getHeaders()));
		}

		public static void GetOption_Analytics(MonoBehaviour parent, int appIdentifier)
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"appIdentifier",
					appIdentifier
				}
			};
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "GetOption_Analytics", param, getHeaders()));
		}

		/// <summary>
		/// A no-argument TYPE2 call with the shared empty body, sent the same way as the other
		/// _NullParam requests.
		/// </summary>
		public static void Reflash(MonoBehaviour parent)
		{
			parent.StartCoroutine(WebAPI.POST(_gameAPIPath + "Reflash", _NullParam, getHeaders()));
		}
	}
}
