/*
 * Transform helpers for searching a hierarchy: the first descendant matching a predicate, all
 * descendants with a given name, and a check for a component. Both searches go depth-first in
 * child-index order and visit a child before its descendants.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace evrovel.unity {

	public static class TransformExtensions {

		/// <summary>
		/// 条件に合う最初の子を探す
		/// </summary>
		public static Transform findFirstChild (this Transform parent, Func<Transform, bool> predicate, bool recursive = true) {
			for (int count = parent.childCount, i = 0; i < count; i++) {
				Transform child = parent.GetChild(i);
				// A matching child is returned without looking beneath it. Otherwise its whole
				// subtree is searched before the next sibling.
				if (predicate(child)) {
					return child;
				}

				if (recursive) {
					Transform found = child.findFirstChild(predicate, true);
					if (found != null) {
						return found;
					}
				}
			}

			return null;
		}


		/// <summary>
		/// 名前が一致する子を全て探す
		/// </summary>
		public static Transform[] findChildren (this Transform parent, string name, bool recursive = true) {
			int count = parent.childCount;
			var list = new List<Transform>();

			for (int i = 0; i < count; i++) {
				Transform child = parent.GetChild(i);
				if (child.name == name) {
					list.Add(child);
				}

				// Results come in depth-first pre-order. The parent itself is never included.
				if (recursive && child.childCount > 0) {
					list.AddRange(child.findChildren(name, true));
				}
			}

			return list.ToArray();
		}


		/// <summary>
		/// コンポーネントを持っているか
		/// </summary>
		public static bool hasComponent<T> (this Transform transform) where T : Component {
			return transform.GetComponent<T>() != null;
		}
	}
}
