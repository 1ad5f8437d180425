/*
 * Extension methods that find a component of a given type below a Component. The generic and
 * Type-based versions first check every direct child, and only when recursive is set do they
 * descend into each child in turn, repeating that order at every level. The name-based version
 * finds a child by name through TransformExtensions.findFirstChild and reads the component from
 * that child alone.
 */
using UnityEngine;
using System;

namespace evrovel.unity {

	public static class ComponentExtensions {

		/// <summary>
		/// 子からコンポーネントを探す
		/// </summary>
		public static T findComponentInChildren<T> (this Component component, bool recursive = false) where T : Component {
			Transform parent = component.transform;
			int count = parent.childCount;

			for (int i = 0; i < count; i++) {
				T found = parent.GetChild(i).GetComponent<T>();
				if (found != null) {
					return found;
				}
			}

			// All direct children are checked before any grandchild. If child 0 has a T only on
			// its own child and child 1 has a T, child 1 is returned.
			if (! recursive) {
				return null;
			}

			for (int i = 0; i < count; i++) {
				T found = parent.GetChild(i).findComponentInChildren<T>(true);
				if (found != null) {
					return found;
				}
			}

			return null;
		}


		/// <summary>
		/// 子からコンポーネントを探す
		/// </summary>
		public static UnityEngine.Object findComponentInChildren (this Component component, Type type, bool recursive = false) {
			// A null component yields null.
			if (component == null) {
				return null;
			}

			Transform parent = component.transform;
			int count = parent.childCount;

			for (int i = 0; i < count; i++) {
				Component found = parent.GetChild(i).GetComponent(type);
				if (found != null) {
					return found;
				}
			}

			if (! recursive) {
				return null;
			}

			for (int i = 0; i < count; i++) {
				UnityEngine.Object found = parent.GetChild(i).findComponentInChildren(type, true);
				if (found != null) {
					return found;
				}
			}

			return null;
		}


		/// <summary>
		/// 名前で子を探してコンポーネントを取得する
		/// </summary>
		public static T findComponentInChildren<T> (this Component component, string name, bool recursive = false) where T : Component {
			// Searches the whole subtree depth-first for the first Transform with this name and
			// then reads T only from it. A later child with the same name that has T is not
			// considered.
			Transform child = component.transform.findFirstChild(o => o.name == name, true);
			if (child == null) {
				return null;
			}

			return child.GetComponent<T>();
		}
	}
}
