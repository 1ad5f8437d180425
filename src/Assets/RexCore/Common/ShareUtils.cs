/*
 * Static helpers for random picks from arrays and enums, multi-key sorting, lenient number
 * parsing, Japanese time strings, and reading tab-separated text assets into dictionaries.
 * GetShuffle builds on GetAnyRandom. The time formatter relies on ClampIndex. Both dictionary
 * loaders parse through ReadSimpleTabSplitLines.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// 共通ユーティリティ
/// </summary>
public class ShareUtils
{
	/// <summary>
	/// OrdersBy 用のソート条件
	/// </summary>
	public class OrderInfo<T>
	{
		public Func<T, object> selector;
		public bool isDescending= true;
		public OrderInfo(Func<T,object> _selector, bool _isDescending = true)
		{
			selector = _selector;
			isDescending = _isDescending;
		}
	}


	/// <summary>
	/// 指定配列の中から、ランダムで１つを取得
	/// </summary>
	public static T GetAny<T>(T [] values)
	{
		// The int overload of Random.Range excludes its maximum, so any index from 0 to Length-1
		// can come up. values must not be empty.
		return values [UnityEngine.Random.Range (0, values.Length)];
	}

	// add 2017/5/24
	/// <summary>
	/// 指定配列の中から、ランダムで指定数取得
	/// </summary>
	/// <param name="duplication">リストに重複する値を含むかどうか</param>
	public static T[] GetAnyRandom<T>(T[] values, int count, bool duplication = false)
	{
		if (values == null) {
			return new T[0];
		}
		List<T> changeValues = new List<T>();
		int max = values.Length;

		if (duplication == false) {
			// 重複しないランダムに生成するのであれば
			count = Mathf.Min(max, count);
		}

		// Picks come from a pool of indices. Without duplication, each drawn index leaves the
		// pool, so no element is picked twice, and the count was first capped at the length: three
		// values and count 5 give three picks. With duplication the pool stays whole and repeats
		// can occur. A count of 0 or less returns an empty array.
		List<int> indices = Enumerable.Range(0, max).ToList();
		while (count > 0 && indices.Count > 0) {
			int index = UnityEngine.Random.Range(0, indices.Count);
			int value = indices[index];
			if (duplication == false) {
				indices.Remove(value);
			}
			changeValues.Add(values[value]);
			count--;
		}

		return changeValues.ToArray();
	}

	/// <summary>
	/// 指定配列のシャッフルバージョン LINQで良いのあったが。。。
	/// </summary>
	/// <param name="values">対象配列</param>
	/// <param name="filterFunc">フィルター</param>
	/// <returns></returns>
	public static T[] GetShuffle<T>(T[] values, Func<T, bool> filterFunc = null)
	{
		if (values == null) {
			return new T[0];
		}
		// The count is taken before filtering, and GetAnyRandom caps it at the filtered length.
		// The result is therefore every element that passes the filter, in random order.
		int count = values.Length;
		if (filterFunc == null) {
			return GetAnyRandom(values, count);
		} else {
			return GetAnyRandom(values.Where(filterFunc).ToArray(), count);
		}
	}

	public static T[] GetEnumValues<T>()
	{
		System.Array vals = System.Enum.GetValues(typeof(T));
		List<T> list = new List<T> ();
		foreach (var v in vals)
		{
			list.Add((T)v);
		}
		return list.ToArray ();
	}

	/// <summary>
	/// 指定列挙クラスの中から、ランダムで１つを取得
	/// </summary>
	/// <returns>列挙クラス</returns>
	public static T GetEnumAny<T> ()
	{
		System.Array vals = System.Enum.GetValues(typeof(T));

		List<T> list = new List<T> ();
		foreach (var v in vals)
		{
			list.Add((T)v);
		}

		return list[UnityEngine.Random.Range(0, vals.Length)];
	}

	/// <summary>
	/// 指定列挙クラスの中から、ランダムで１つを取得
	/// </summary>
	/// <returns>列挙クラス</returns>
	public static T GetEnumAny<T> (params T[] exceptValues)
	{
		int replayCount = 0;
		System.Array vals = System.Enum.GetValues(typeof(T));
		List<T> list = new List<T> ();
		foreach (var v in vals)
		{
			list.Add((T)v);
		}

		// Makes up to 100 draws and matches excluded values by their ToString names. If every draw
		// fails, the final draw below is returned unchecked and can be an excluded value.
		while (replayCount < 100) {
			replayCount++;
			T t = list[UnityEngine.Random.Range(0, vals.Length)];
			if (exceptValues.Any(a => a.ToString() == t.ToString())) {
				continue;
			} else {
				return t;
			}
		}

		// 無限ループ避け
		return list[UnityEngine.Random.Range(0, vals.Length)];
	}

	/// <summary>
	/// ランダムにboolの値を返します。
	/// 引数の比率を反映
	/// </summary>
	public static bool GetRandomBool(int count = 1, int enable = 1) {
		// Returns true with probability count/(count+enable). With count 1 and enable 3, the draw
		// is 0 to 3 and only 0 is below 1, giving 25%. A zero count gives false; otherwise a zero
		// enable gives true.
		if (count == 0) {
			return false;
		} else if (enable == 0) {
			return true;
		} else
		{
			return UnityEngine.Random.Range(0, count+enable) < count;
		}
	}

	/// <summary>
	/// orderByの多重使用用 select も指定したらよかった
	/// </summary>
	public static IOrderedEnumerable<T> OrdersBy<T> (IEnumerable<T> list, OrderInfo<T>[] orderInfos)
	{
		// The first OrderInfo sets the primary order, and each later one adds a ThenBy
		// tie-breaker. An empty array returns null. LINQ evaluates the result lazily.
		IOrderedEnumerable<T> baseListf = null;
		for (int i = 0; i < orderInfos.Length; i++) {
			var info = orderInfos [i];	
			if (i == 0) {
				// １回目は単にソート済みで返す好き
				if (info.isDescending) {
					baseListf = list.OrderByDescending (info.selector);
				} else {
					baseListf = list.OrderBy (info.selector);
				}
			} else if (info.isDescending) {
				baseListf = baseListf.ThenByDescending (info.selector);
			} else {
				baseListf = baseListf.ThenBy (info.selector);
			}
		}
		return baseListf;
	}

	/// <summary>
	/// 画面に出やすい数字の変更 少数出て来たら...サーバー同士で数字がずれちゃうから
	/// </summary>
	public static int SafeToInt (string value, int defaultResult = 0)
	{
		int result = defaultResult;
		if (string.IsNullOrEmpty(value)) { return defaultResult; }
		// A failed TryParse sets result to 0, so defaultResult is returned explicitly. Decimal
		// text such as "1.5" does not parse and also gives the default.
		if (int.TryParse(value, out result)) {
			return result;
		} else {
			return defaultResult;
		}
	}

	/// <summary>
	/// 画面に出やすい数字の変更 少数出て来たら...サーバー同士で数字がずれちゃうから
	/// </summary>
	public static long SafeToLong (string value, long defaultResult = 0)
	{
		long result = defaultResult;
		if (long.TryParse(value, out result)) {
			return result;
		} else {
			return defaultResult;
		}
	}

	/// <summary>
	/// 時間をなんとかの文字列に変換 失敗したら変換可能なものまで整えるかも
	/// </summary>
	/// <param name="time">秒</param>
	/// <returns>文字列</returns>
	public static string ToTimeString (float time, string[] concat = null)
	{
		TimeSpan t = TimeSpan.FromSeconds(time);
		return ToTimeString(t, concat);
	}

	public static string ToTimeString (TimeSpan timeSpan, string[] concat = null)
	{
		return ToTimeString(timeSpan, concat, true, true);
	}

	/// <summary>
	/// 時間をなんとかの文字列に変換 失敗したら変換可能なものまで整えるかも
	/// </summary>
	/// <param name="timeSpan">時間</param>
	/// <returns>文字列</returns>
	public static string ToTimeString (TimeSpan timeSpan, string[] concat, bool cutMinStr, bool cutHourStr)
	{
		string result = null;
		string format = null;
		// The format arguments are the span's days {0}, hours {1}, minutes {2} and seconds {3}, in
		// the order string.Format receives them below.
		if (concat == null) {
			// よくわからない中で使っている文字列はスペ抜きも多いです
			concat = new string[] {
				"{0} 日 {1:d2} 時間"
				,"{1} 時間 {2:d2} 分"
				,"{2} 分"
				,"{3} 秒"
			};
		}
		if (concat != null && concat.Length > 0) {
			var index = 0;
			// Picks the largest unit present. For 90 minutes TotalHours is 1.5, so index 1 gives
			// "1 時間 30 分". Anything under a minute uses index 3.
			if ((int)timeSpan.TotalHours >= 24) {
				index = 0;
			} else if ((int)timeSpan.TotalHours >= 1) {
				index = 1;
			} else if ((int)timeSpan.TotalMinutes >= 1) {
				index = 2;
			} else {
				index = 3;
			}
			// If the caller passes fewer than four formats, the index clamps to the last one: with
			// two formats, 30 seconds uses entry 1.
			index = ClampIndex(index, concat.Length);
			// index を信頼しちゃいます 適切な　concat を出さないし、あふれた時は信じないで
			format = concat [index];

			// add 2016/8/1 末尾が0で文字が存在したら、文字を消してくれるだけ
			if (cutHourStr && index == 0 && timeSpan.Hours == 0 && format.IndexOf("時間") != -1) {
				var clipIndex = format.IndexOf("日");
				if (clipIndex != -1) {
					format = format.Remove(clipIndex) + "日";
				}
			}
			if (cutMinStr && index == 1 && timeSpan.Minutes == 0 && format.IndexOf("分") != -1) {
				var clipIndex = format.IndexOf("時間");
				if (clipIndex != -1) {
					format = format.Remove(clipIndex) + "時間";
				}
			}
		}
		// An empty concat array leaves format null, so the TimeSpan's own text is used.
		if (! string.IsNullOrEmpty(format)) {
			result = string.Format(format, timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
		} else {
			result = timeSpan.ToString();
		}

		return result;
	}

	/// <summary>
	/// 空白で区切られた文字列の読み込み
	/// エクセルから、タブ区切りで直接コピーして使いたいという要望から
	/// </summary>
	/// <param name="text">文字列</param>
	/// <param name="onLine">１行ごとの処理内容</param>
	public static void ReadSimpleTabSplitLines (string text, Action<string, string> onLine)
	{
		if (string.IsNullOrEmpty(text)) { return; }
		// Splitting on \n alone leaves the \r of Windows line ends, which Trim removes along with
		// surrounding tabs and spaces.
		var lines = Regex.Split(text, "\n");

		foreach (string line in lines) {
			// Runs of tabs collapse into one, so empty cells are skipped: "a\t\tb\tc" gives key a
			// and value b, and cells after the second are ignored. Lines starting with # and blank
			// lines are skipped.
			var changeLine = Regex.Replace(line, "\t+", "\t").Trim();
			if (Regex.IsMatch(changeLine, "^#") || Regex.IsMatch(changeLine, "^$")) { continue; }

			string[] cells = Regex.Split(changeLine, "\t");
			if (2 <= cells.Length) {
				onLine(cells[0], cells[1]); // キーとデータが
			} else {
				onLine(cells[0], null); // キーだけ
			}
		}
	}

	/// <summary>
	/// エクセルからのテキストの取得
	/// 箇所を使ってしまっているものがあったけど。。。これ以外にアセット読み込みないので
	/// </summary>
	/// <param name="assetName">アセット名</param>
	public static Dictionary<string, string> GenDicFromSimpleTabSpliteText (string assetName)
	{
		Dictionary<string, string> result = new Dictionary<string, string>();

		var textAsset = (RexAssetBundle.Load(assetName, "Information")) as TextAsset;
		
		if (textAsset == null) { return result; }

		// Key-only lines are dropped, and a repeated key keeps its last value. The asset is
		// unloaded once parsed.
		ReadSimpleTabSplitLines(textAsset.text, (key, value) => {
			if (value == null) { return; }
			result[key] = value;
		});
		
		Resources.UnloadAsset(textAsset);

		return result;
	}

	/// <summary>
	/// シンプルなタブ区切りの Idと値し含まないファイルの取り扱い 複数行もOK
	/// 単独改行なら最終行に　単独タブを入れてくだされば実装上使えます確認済み
	/// </summary>
	/// <param name="assetName">アセット名</param>
	public static Dictionary<string, string> GenDicFromSimpleTabSpliteTextMultiLines (string assetName)
	{
		var result = new Dictionary<string, string> ();
		var textAsset = (RexAssetBundle.Load(assetName, "Information")) as TextAsset;
		
		if (textAsset == null) { return result; }
		string recentId = string.Empty;
		string recentString = string.Empty;
		// A key-only line is appended, after a newline, to the value being built. A key-value line
		// stores the previous entry and starts a new one. The lines "id1\tHello", "World",
		// "id2\tBye" give id1 = "Hello\nWorld" and id2 = "Bye".
		ReadSimpleTabSplitLines (textAsset.text, (key, value) => {
			if (value == null) {
				recentString += "\n" + key;
			} else {
				if (!string.IsNullOrEmpty(recentId)) {
					result[recentId] = recentString;
				}
				recentId = key;
				recentString = value;
			}
		});
		result[recentId] = recentString; // 終わったら、バッファになっている値を登録する

		Resources.UnloadAsset(textAsset);
		
		return result;
	}

	/// <summary>
	/// 配列のインデックスに使う数字を適正値に直す
	/// </summary>
	public static int ClampIndex (int index, int arrayLength)
	{
		int result = 0;

		// An out-of-range index moves to the nearer end: index 7 with length 4 gives 3. A length
		// of 0 gives -1 for any non-negative index, and DefaultTroopsUid and QuestGetTroopsUid
		// check for empty arrays before calling it.
		if (index < 0) {
			result = 0;
		} else if (index < arrayLength) {
			result = index;
		} else {
			result = arrayLength - 1;
		}

		return result;
	}

}
