using System;
using System.Collections.Generic;

namespace evrovel.unity.linq {

	public static class kgLinq {

		/// <summary>
		/// 条件に合う最初の要素のインデックスを返す（無ければ -1）
		/// </summary>
		public static int kgIndexOf<T> (this IEnumerable<T> source, Func<T, bool> predicate) {
			if (source == null) {
				return -1;
			}

			int index = 0;
			foreach (T item in source) {
				if (predicate(item)) {
					return index;
				}
				index++;
			}
			return -1;
		}

		/// <summary>
		/// 要素ごとの値の合計を返す
		/// </summary>
		public static int kgSum<T> (this IEnumerable<T> source, Func<T, int> selector) {
			int sum = 0;
			if (source == null) {
				return sum;
			}

			foreach (T item in source) {
				sum += selector(item);
			}
			return sum;
		}
	}
}
