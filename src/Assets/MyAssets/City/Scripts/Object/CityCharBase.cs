/*
 * Base for objects placed in the town. Init runs as a coroutine: it takes the given prefab paths
 * (or GetPrefabPaths when null), waits for RexAssetBundle to load them, then calls ChildInit,
 * where subclasses spawn children with SpawnPrefabInstance. The static helpers attach new or
 * spawned objects under a parent. ButtonProperties wraps one child used as a button and forwards
 * presses to the CityFactoryPivot parts found under it. Position and head position default to the
 * object's own position, and the balloon type defaults to 0, for subclasses to override.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 街に置くオブジェクト（施設、NPC、妖精など）の基本クラス.
/// プレハブを読み込んで自分の子として生成する.
/// </summary>
public class CityCharBase : MonoBehaviour
{
	/// <summary>
	/// ボタンになる子オブジェクト. 番号で表示を切り替え、押すとピボットを縮める
	/// </summary>
	public class ButtonProperties
	{
		public GameObject Object;
		public int No;
		public bool isNeedPressInit;		///< 押した時に縮めるピボットを持つか
		private CityFactoryPivot[] _pivots = new CityFactoryPivot[0];

		public ButtonProperties(GameObject obj, int no)
		{
			Object = obj;
			No = no;
		}

		public bool isActive
		{
			get { return Object != null && Object.activeSelf; }
			set { if (Object != null) { Object.SetActive(value); } }
		}

		/// <summary>
		/// 押した時に縮めるピボットを探す
		/// </summary>
		public void CheckComponents()
		{
			// The true argument also finds pivots on inactive children, so buttons hidden now are
			// already wired; a null Object leaves the list empty.
			_pivots = (Object != null) ? Object.GetComponentsInChildren<CityFactoryPivot>(true) : new CityFactoryPivot[0];
			isNeedPressInit = _pivots.Length > 0;
		}

		public void OnPress(bool isPress)
		{
			// Nothing happens until CheckComponents has filled the pivot list.
			foreach (CityFactoryPivot pivot in _pivots)
			{
				pivot.OnPress(isPress);
			}
		}

		/// <summary>
		/// obj がこのボタンか、その子か
		/// </summary>
		public bool IsParts(GameObject obj)
		{
			// IsChildOf also returns true for the button object itself, so a hit on the root
			// counts. Either side being null gives false.
			return Object != null && obj != null && obj.transform.IsChildOf(Object.transform);
		}
	}

	/// <summary>
	/// 演出プレハブのパス
	/// </summary>
	protected const string effectRootPath = "Maps/Effects/";

	protected Transform _CachedTransform;

	/// <summary>
	/// 吹き出しを出す頭の位置
	/// </summary>
	public virtual Vector3 HeadPosition
	{
		get { return transform.position; }
	}

	/// <summary>
	/// 吹き出しの種類番号
	/// </summary>
	public virtual int BalloonTypeNo
	{
		get { return 0; }
	}

	/// <summary>
	/// 表示位置
	/// </summary>
	public virtual Vector3 Position
	{
		get { return transform.position; }
	}

	/// <summary>
	/// 名前を付けた空のオブジェクトを親の下に作る
	/// </summary>
	public static GameObject CreateObject(string name, GameObject parent)
	{
		return CreateObject(name, (parent != null) ? parent.transform : null);
	}

	public static GameObject CreateObject(string name, Transform parent)
	{
		GameObject obj = new GameObject(name);
		if (parent != null)
		{
			// Local position, rotation and scale are reset so the new object sits at the parent's
			// origin; without a parent it stays at the world origin.
			obj.transform.parent = parent;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;
		}
		return obj;
	}

	/// <summary>
	/// 読み込んだプレハブを親の下に生成する. 読み込まれていなければ null
	/// </summary>
	public static GameObject SpawnPrefabInstance(string path, GameObject parent)
	{
		return SpawnPrefabInstance(path, (parent != null) ? parent.transform : null);
	}

	public static GameObject SpawnPrefabInstance(string path, Transform parent)
	{
		GameObject prefab = RexAssetBundle.Load(path) as GameObject;
		if (prefab == null)
		{
			return null;
		}
		GameObject obj = Object.Instantiate(prefab) as GameObject;
		// Instantiate appends (Clone) to the name, so the prefab's name is restored.
		obj.name = prefab.name;
		if (parent != null)
		{
			obj.transform.parent = parent;
			// Setting parent keeps the world pose, so the prefab's local pose is reapplied
			// relative to the new parent.
			obj.transform.localPosition = prefab.transform.localPosition;
			obj.transform.localRotation = prefab.transform.localRotation;
			obj.transform.localScale = prefab.transform.localScale;
		}
		return obj;
	}

	/// <summary>
	/// 読み込むプレハブのパス
	/// </summary>
	public virtual string[] GetPrefabPaths()
	{
		return new string[0];
	}

	/// <summary>
	/// プレハブを読み込んでから ChildInit を呼ぶ
	/// </summary>
	/// <param name="prefabPaths">null なら GetPrefabPaths</param>
	public IEnumerator Init(string[] prefabPaths)
	{
		if (prefabPaths == null)
		{
			prefabPaths = GetPrefabPaths();
		}
		// With no paths the load step is skipped and ChildInit runs without waiting.
		if (prefabPaths.Length > 0)
		{
			// ChildInit runs only after the load coroutine finishes, since SpawnPrefabInstance
			// returns null for prefabs that are not loaded.
			yield return RexAssetBundle.Instance.StartCoroutine(RexAssetBundle.Instance.LoadAsset(prefabPaths));
		}
		ChildInit();
	}

	/// <summary>
	/// 読み込み後の初期化
	/// </summary>
	public virtual void ChildInit()
	{
	}
}
