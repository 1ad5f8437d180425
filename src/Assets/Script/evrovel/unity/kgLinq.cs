/*
 * Extension helpers that walk a sequence once: a predicate search that returns a position, and an
 * int sum.
 */
using System;
using System.Collections.Generic;

namespace evrovel.unity.linq {

	/// <summary>
	/// Linq の補助
	/// </summary>
	public static class kgLinq {

		/// <summary>
		/// 条件に合う最初の要素の位置 (無ければ -1)
		/// </summary>
		public static int kgIndexOf<T> (this IEnumerable<T> src, Func<T, bool> predicate) {
			int index = 0;
			foreach (T item in src) {
				if (predicate (item)) {
					// Stops at the first match; no match or an empty source gives -1.
					return index;
				}
				index++;
			}
			return -1;
		}

		/// <summary>
		/// 要素から求めた値の合計
		/// </summary>
		public static int kgSum<T> (this IEnumerable<T> src, Func<T, int> selector) {
			int sum = 0;
			foreach (T item in src) {
				sum += selector (item);
			}
			return sum;
		}
	}
}
