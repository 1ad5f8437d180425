/*
 * Static helpers for destroying objects or all children of a Transform, GameObject or Component,
 * for building an NGUI label colour tag, and for measuring a widget's screen rectangle. Every
 * DestroyAllChildren overload ends in the Transform version. That version passes each child to
 * Destroy, which uses deferred destruction in play mode and immediate destruction in edit mode or
 * when asked.
 */
using UnityEngine;
using System;

namespace evrovel.unity {

	/// <summary>
	/// ユーティリティ
	/// </summary>
	public class Utils {

		/// <summary>
		/// 子を全て破棄する
		/// </summary>
		public static void DestroyAllChildren (Transform parent) {
			if (parent == null) {
				return;
			}

			int count = parent.childCount;
			// Iterating from the last index down means that when children are destroyed
			// immediately and leave the hierarchy, the indices of children not yet visited do not
			// shift.
			for (int i = count - 1; i >= 0; i--) {
				// Passes false, so in play mode the children are removed only at the end of the
				// frame, and childCount stays unchanged until then.
				Destroy(parent.GetChild(i).gameObject, false);
			}
		}


		/// <summary>
		/// 子を全て破棄する
		/// </summary>
		public static void DestroyAllChildren (Transform parent, bool immediate) {
			if (parent == null) {
				return;
			}

			int count = parent.childCount;
			for (int i = count - 1; i >= 0; i--) {
				Destroy(parent.GetChild(i).gameObject, immediate);
			}
		}


		/// <summary>
		/// 子を全て破棄する
		/// </summary>
		public static void DestroyAllChildren (GameObject parent) {
			if (parent == null) {
				return;
			}

			DestroyAllChildren(parent.transform);
		}


		/// <summary>
		/// 子を全て破棄する
		/// </summary>
		public static void DestroyAllChildren (GameObject parent, bool immediate) {
			if (parent == null) {
				return;
			}

			DestroyAllChildren(parent.transform, immediate);
		}


		/// <summary>
		/// 子を全て破棄する
		/// </summary>
		public static void DestroyAllChildren (Component parent) {
			if (parent == null) {
				return;
			}

			DestroyAllChildren(parent.transform);
		}


		/// <summary>
		/// 子を全て破棄する
		/// </summary>
		public static void DestroyAllChildren (Component parent, bool immediate) {
			if (parent == null) {
				return;
			}

			DestroyAllChildren(parent.transform, immediate);
		}


		/// <summary>
		/// オブジェクトを破棄する
		/// </summary>
		public static void Destroy (UnityEngine.Object obj, bool immediate = false) {
			if (obj == null) {
				return;
			}

			// 実行中なら
			if (Application.isPlaying && ! immediate) {
				UnityEngine.Object.Destroy(obj);
			}else {
				UnityEngine.Object.DestroyImmediate(obj);
			}
		}


		/// <summary>
		/// UILabel用の色指定文字列
		/// </summary>
		public static string UILabelColorText (Color32 color) {
			// Builds an RGB tag and drops alpha. For example, (255,128,0) gives "[ff8000]", in
			// lowercase hex.
			return "[" + ToHexStr(color.r, 2) + ToHexStr(color.g, 2) + ToHexStr(color.b, 2) + "]";
		}


		/// <summary>
		/// 指定桁数の16進数文字列
		/// </summary>
		public static string ToHexStr (byte value, int digits) {
			if (0 == value) {
				return new string('0', digits);
			}

			string str = Convert.ToString(value, 16);
			// Left-pads with zeros. For example, 10 with digits 2 becomes "a" and then "0a". A
			// value wider than digits is not cut.
			if (str.Length < digits) {
				str = new string('0', digits - str.Length) + str;
			}

			return str;
		}


		/// <summary>
		/// ウィジェットの画面上の矩形
		/// </summary>
		public static Rect GetScreenRect (UIWidget widget) {
			Transform panelTransform = widget.panel.transform;
			// Takes the widget bounds in panel space, then shifts the edges by the panel's local
			// position before projecting them through the UI camera.
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(panelTransform, widget.transform);
			Vector3 center = bounds.center;
			Vector3 extents = bounds.extents;

			float left = center.x - extents.x;
			float top = center.y + extents.y;
			float right = center.x + extents.x;
			float bottom = center.y - extents.y;

			Vector3 offset = panelTransform.localPosition;
			left += offset.x;
			right += offset.x;
			top += offset.y;
			bottom += offset.y;

			// Dividing by this scale multiplies both screen points by the widget's world x scale.
			float scale = 1f / widget.transform.lossyScale.x;
			Vector3 topLeft = UICamera.mainCamera.WorldToScreenPoint(new Vector3(left, top, 0f)) / scale;
			Vector3 bottomRight = UICamera.mainCamera.WorldToScreenPoint(new Vector3(right, bottom, 0f)) / scale;

			// Screen y grows upward, so the top y minus the bottom y gives a positive height. The
			// rect's x and y are the top-left screen point.
			return new Rect(topLeft.x, topLeft.y, bottomRight.x - topLeft.x, topLeft.y - bottomRight.y);
		}
	}
}
