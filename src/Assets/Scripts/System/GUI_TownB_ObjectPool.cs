/*
 * Pre-creates inactive item views under a root object and hands them out in batches. Start fills
 * the pool up to poolNum, creating a few views per frame. getItemViews reserves a count, raises
 * poolNum and restarts generation when reservations exceed it. It then waits each frame until
 * enough views are pooled, reparents them and passes them to the callback. restoreItemView
 * deactivates returned views, moves them back under the root and adds them to the pool. The static
 * instance is whichever pool object ran Awake last.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//********************************************************
//
// 街メニューで使いまわすアイテムの表示オブジェクトを管理する
//
//********************************************************
public class GUI_TownB_ObjectPool : MonoBehaviour
{
	//==============================
	// フィールド
	//==============================
	private static GUI_TownB_ObjectPool s_instance;

	[SerializeField] private ItemSimleView itemSimpleView;

	//==============================
	// プロパティ
	//==============================
	/// <summary>インスタンス</summary>
	public static GUI_TownB_ObjectPool instance
	{
		get { return s_instance; }
	}

	//==============================
	// メソッド
	//==============================
	[System.Serializable]
	class ItemSimleView
	{
		public GUI_TownB_ItemSimpleView   prefab; 			 //!< アイテム表示のプレハブ
		public GameObject                 root; 			 //!< プレハブの親オブジェクト
		public int                        pooledNum; 		 //!< すでに生成されたオブジェクト数
		[System.NonSerialized]
		public List<GUI_TownB_ItemSimpleView> pool;			 //!< 保持しているオブジェクトのリスト
		[System.NonSerialized]
		public List<GUI_TownB_ItemSimpleView> usedView;		 //!< 使用中のビューのリスト
		[System.NonSerialized]
		public bool                       isPooling = false; //!< アイテム表示をプールしている間だけ true になる
		[System.NonSerialized]
		public int                        bokkingTotalNum = 0; //!< 予約された合計の個数
		public int                        poolNum = 100;       //!< プールする個数
		public int						  genNumPerFrame = 3;  //!< 1フレーム当たりに生成するビューの数
	}

	public void getItemViews(int num, Transform parent, System.Action<GUI_TownB_ItemSimpleView[] > callback)
	{
		// bokkingTotalNum counts views reserved and not yet restored. With poolNum 100 and 120
		// reserved, poolNum becomes 120 and generation tops the pool up to that size.
		itemSimpleView.bokkingTotalNum += num;
		if (itemSimpleView.poolNum < itemSimpleView.bokkingTotalNum)
		{
			itemSimpleView.poolNum = itemSimpleView.bokkingTotalNum;
			// If a generation run is already in progress, this one ends at once because isPooling
			// is true.
			StartCoroutine(genItemSimpleViewCoroutine());
		}

		StartCoroutine(checkItemSimpleViewCoroutine(num, parent, callback));
	}

	public void restoreItemView( GUI_TownB_ItemSimpleView[] views )
	{
		// Releasing the reservation lets later requests compare against fewer outstanding views.
		itemSimpleView.bokkingTotalNum -= views.Length;

		var neutralizer = itemSimpleView.root.transform;
		foreach (var itemView in views)
		{
			itemView.gameObject.SetActive(false);
			itemView.transform.parent = neutralizer;
		}
		itemSimpleView.pool.AddRange(views);
	}

	void Awake()
	{
		s_instance = this;
	}

	void Start()
	{
		StartCoroutine(genItemSimpleViewCoroutine());
	}

	IEnumerator genItemSimpleViewCoroutine()
	{
		if( itemSimpleView.prefab != null && ! itemSimpleView.isPooling ) {
			itemSimpleView.isPooling = true;
			if( itemSimpleView.pool == null )
				itemSimpleView.pool = new List<GUI_TownB_ItemSimpleView>();

			int head_count = itemSimpleView.pool.Count;
			// This creates poolNum minus the current pool size new views.
			for( int i = 0 ; head_count + i < itemSimpleView.poolNum ; ++i )
			{
				GameObject new_obj = NGUITools.AddChild( itemSimpleView.root, itemSimpleView.prefab.gameObject );
				new_obj.SetActive( false );
				new_obj.name = "item" + itemSimpleView.pooledNum;
				++itemSimpleView.pooledNum;

				itemSimpleView.pool.Add( new_obj.GetComponent<GUI_TownB_ItemSimpleView>() );

				// With genNumPerFrame 3, the loop yields after the first view and then after every
				// third one.
				if( (head_count + i) % itemSimpleView.genNumPerFrame == 0 )
					yield return null;
			}
			itemSimpleView.isPooling = false; 
		}
	}

	IEnumerator checkItemSimpleViewCoroutine(int num, Transform parent, System.Action<GUI_TownB_ItemSimpleView[]> callback)
	{
		while (true)
		{
			if (num <= itemSimpleView.pool.Count)
			{
				// Views are taken from the front, and the pool list is rebuilt from the rest.
				var views = itemSimpleView.pool.Take(num).ToArray();
				itemSimpleView.pool = itemSimpleView.pool.Skip(num).ToList();

				GUI_TownB_ItemSimpleView[] itemViews = views;

				foreach( GUI_TownB_ItemSimpleView itemView in itemViews )
					itemView.transform.parent = parent;

				callback(views);
				yield break;
			}
			else
			{
				// With no limit, it waits one frame and checks again until the pool holds num
				// views.
				yield return null;
			}
		}
	}
}
