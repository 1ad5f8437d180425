/*
 * Runs the versus (PvP) hub: opening it, starting a search, and a carousel of event banners. The
 * search button checks the player's VS medals and either offers the medal shop or runs the
 * battle-start delegates. When the screen shows, banners load asynchronously; two sprites with
 * their own material copies take turns as the visible banner and the one sliding in, animated by
 * iTween. Automatic rotation is a kgCoroutineDelay that Update steps each frame; it is restarted
 * after every slide. disposeBanner frees the banner data and is registered as the city exit event
 * while banners are loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Share;
using System.Linq;
using System;
using evrovel.unity;

/// <summary>
/// Gui town b_ versus.
/// </summary>
public partial class GUI_TownB_Versus : GUI_TownB_Contents {
	public enum Direction {
		left,right,
	}

	#region serialize
	/// <summary>
	/// What about popularity ranking button.
	/// </summary>
	[SerializeField]
	GUI_BasicButtonAnimation		人気度ボタン;

	/// <summary>
	/// What about ranking button.
	/// </summary>
	[SerializeField]
	GUI_BasicButtonAnimation		ランキングボタン;

    /// <summary>
    /// What about VS medal button.
    /// </summary>
    [SerializeField]
    GUI_BasicButtonAnimation		ボタン;
	#endregion
	#region serialize hide

	/// <summary>
	/// The ボタン.
	/// </summary>
	[SerializeField]
	UIButton								実行ボタン;

	bool vsChallengeClosed = false;
	/// <summary>
	/// The reward button's enable state follows this flag.
	/// </summary>
	public bool isVsChallengeClosed {
		get { return vsChallengeClosed; }
		set {
			vsChallengeClosed = value;
			ボタン.enable = vsChallengeClosed;
		}
	}


	/// <summary>
	/// what about banner gameobject.
	/// </summary>
	[SerializeField]
	GameObject						banerRoot;

	/// <summary>
	/// The left.ボタン.
	/// </summary>
	[SerializeField]
	UIButton								左ボタン;

	/// <summary>
	/// The right.ボタン.
	/// </summary>
	[SerializeField]
	UIButton								右ボタン;

	/// <summary>
	/// The prefab of search waiting　window.
	/// </summary>
	[SerializeField]
	GUI_TownB_SearchWaitWindow		prefab_searchWaitWindow;

	/// <summary>
	/// The banner sprites: shown one and the one sliding in.
	/// </summary>
	[SerializeField]
	UISprite						irp;
	[SerializeField]
	UISprite						ࠑ;

	Share.BannerData[] banners;
	int					currentBanner;
	kgCoroutineDelay	changeBannerCor;
	bool				bannerTweening;

	GUI_TownB_SearchWaitWindow searchWindow;

	/// <summary>
	/// The interval of automatic banner change.
	/// </summary>
	[SerializeField]
	float							autoChangeInterval = 5f;
	#endregion

	/// <summary>
	/// The search-wait window is created from its prefab as a child on first access and reused
	/// afterwards.
	/// </summary>
	GUI_TownB_SearchWaitWindow 探し中ウインドウ {
		get {
			if (searchWindow == null){
				searchWindow = NGUITools.AddChild(gameObject, prefab_searchWaitWindow.gameObject).GetComponent<GUI_TownB_SearchWaitWindow>();
			}
			return searchWindow;
		}
	}

    #region callback

    /// <summary>
    /// Raises the search button event.
    /// </summary>
    public void OnClickSearchButton()
    {
        var medal = SharePlayerDB.instance.GetPlayerData();
        // Zero or fewer medals opens a confirm dialog instead of starting a search.
        if (medal.vs_medal <= 0) {
			var confirm = GUI_TownB_AlertWindowEx.Instance.contents.alertConfirmBasic;
			// One below the fade's depth, so the fade layer draws above the dialog.
			confirm.thisWindow.panelDepth = controller.fade.depth - 1;
			confirm.hideAlert = false;
			confirm.show("VSメダルが足りません","対戦相手を探すにはVSメダルが必要です。\nVSメダルを購入しますか？"
				,"ショップで購入","やめる"
				,new Action(()=>{
					controller.getContents<GUI_TownB_ShopList>().showList(SHOP_TYPE.VS_MEDAL);
					// Choosing the shop opens it first and hides the dialog only when the fade-out
					// event fires.
					controller.fade.fadeoutEvtAtOnce += ()=>{
						confirm.hide();
					};
				}),
				()=>{confirm.hide();}
			);
        } else {
            // With medals left, runs whatever delegates are attached to the shared battle-start
            // button.
            EventDelegate.Execute(SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.VsBattleStartButton);
        }
    }
    #endregion

	/// <summary>
	/// Setups the layout.
	/// </summary>
	/// <param name="layout">Layout.</param>
	/// <param name="panel">Panel.</param>
	public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel panel) {
		var widget = GetComponent<UIWidget>();
		// Top and bottom follow the layout's middle transform; left and right follow the panel, so
		// the content spans the panel's width.
		widget.topAnchor.target		= layout.middleTransform;
		widget.bottomAnchor.target	= layout.middleTransform;

		widget.leftAnchor.target	= panel.transform;
		widget.rightAnchor.target 	= panel.transform;
	}

	/// <summary>
	/// バトルコロシアムを表示する
	/// </summary>
	public void showVs()
	{
		var readeds = ShareTutorial.NowInstance.GetPvpTutorialData();
		// While the PvP tutorial is started but not finished, the tutorial's action delegate runs
		// instead of the screen opening.
		if (readeds.IsStarted && !readeds.IsFinished) {
			EventDelegate.Execute(controller.properties.VsActionStartButton);
		}else{
			controller.Open(GUIEnum.MainContents.Versus);
		}
	}

	/// <summary>
	/// バトルコロシアムを表示する、受付が閉まっていた場合は終了画面を表示する。
	/// </summary>
	/// <param name="closed"><c>true</c> if closed; otherwise, <c>false</c>.</param>
	public void showVs(bool closed) {
		isVsChallengeClosed = closed;
		controller.Open(GUIEnum.MainContents.Versus);
	}

    /// <summary>
    /// Disposes the banner.
    /// </summary>
    public void disposeBanner() {
		if(banners != null)
		{
			// Null entries are skipped, and the array is cleared afterwards, so a second call does
			// nothing to the banners.
			foreach (var item in banners) {
				if (item != null) {
					item.Dispose();
				}
			}
			banners = null;
		}

        Resources.UnloadUnusedAssets();
		// Clears the exit event that showing registered once banners loaded.
		CityMain.setExitEvent(null);
    }

    /// <summary>
    /// PVP検索ウィンドウ開閉
    /// </summary>
    /// <param name="visible"></param>
    public void showSearchWaitWindow(bool visible = true) {
        if (visible) {
            // Two below the fade's depth, so the fade layer draws above the window.
            探し中ウインドウ.searchWaitWindowDepth = controller.fade.depth - 2;
            探し中ウインドウ.Show();
        } else {
            探し中ウインドウ.Hide();
        }
    }

	void Awake() {
		// Each banner sprite gets its own atlas with a copied material; changing mainTexture on a
		// shared material would change both sprites at once.
		initBannerSprite(irp);
		initBannerSprite(ࠑ);
		observeEvt();
	}

	void Update() {
		if (changeBannerCor != null) {
			// Steps the auto-change coroutine manually once per frame and drops it when next()
			// returns false.
			if (!changeBannerCor.next()) {
				changeBannerCor = null;
			}
		}
	}

	protected override void showing() {
		// Banner parts stay hidden until the request returns; an empty result leaves them hidden
		// and registers no exit event.
		banerRoot.gameObject.SetActive(false);
		irp.gameObject.SetActive(false);
		ࠑ.gameObject.SetActive(false);

		IEnumerator enumerator = SharePvp.Instance.GetBannerAsync(delegate(Share.BannerData[] result) {
			banners = result;
			if (banners.Length == 0) {
				return;
			}

			CityMain.setExitEvent(disposeBanner);

			banerRoot.gameObject.SetActive(true);
			irp.gameObject.SetActive(true);
			ࠑ.gameObject.SetActive(true);
			irp.transform.localPosition = Vector3.zero;
			ࠑ.transform.localPosition = Vector3.zero;
			// The incoming sprite starts fully transparent on top of the visible one, and arrows
			// appear only when there is more than one banner to cycle.
			ࠑ.alpha = 0;
			左ボタン.gameObject.SetActive(1 < banners.Length);
			右ボタン.gameObject.SetActive(1 < banners.Length);

			currentBanner = 0;
			//BannerSprite写し
			if (0 < banners.Length) {
				irp.atlas.spriteMaterial.mainTexture = banners[0].texture;
			}
			if (1 < banners.Length) {
				// Auto-rotation is set up only when there is something to rotate to.
				changeBannerCor = new kgCoroutineDelay(autoCahgeBannerCoroutine, false);
			}
		}
		);

		StartCoroutine(enumerator);
	}

	protected override void weakDispose() {
		disposeBanner();
	}

	IEnumerator autoCahgeBannerCoroutine() {
		// Yields the interval (5 by default) to the kgCoroutineDelay that Update steps, then
		// slides to the next banner.
		yield return autoChangeInterval;
		changeBanner(Direction.left, 0.4f);
	}

	protected override void reset() {
		// Dropping the delay object stops automatic rotation until a new one is created.
		changeBannerCor = null;
	}

	void initBannerSprite(UISprite banner) {
		var bannerGo = banner.gameObject;
		var atlas = bannerGo.AddComponent<UIAtlas>();
		// Keeps the original sprite list but gives this atlas its own material instance.
		atlas.spriteList = banner.atlas.spriteList;
		atlas.spriteMaterial = Instantiate(banner.atlas.spriteMaterial) as UnityEngine.Material;
		banner.atlas = atlas;
	}

	void observeEvt() {
		// The closures capture this local copy of controller.
		var mainController = controller;
		UIEventListener.Get(人気度ボタン.gameObject).onClick += (go)=>{
			mainController.getContents<GUI_TownB_Versus_History>().showHistory();
		};
		
		UIEventListener.Get(ランキングボタン.gameObject).onClick += (go)=>{
			mainController.getContents<GUI_TownB_Ranking>().showRanking();
		};
		
		UIEventListener.Get(ボタン.gameObject).onClick += (go)=>{
			mainController.getContents<GUI_TownB_Reward>().showReward(GUI_TownB_Reward.RewardType.vsPoint);
		};

		UIEventListener.Get(実行ボタン.gameObject).onClick += (go)=>{
			mainController.getContents<GUI_TownB_ShopList>().showList(SHOP_TYPE.VS_MEDAL);
		};
		
		// The left arrow goes to the previous banner (Direction.right) and the right arrow to the
		// next (Direction.left), matching the swipe mapping below.
		UIEventListener.Get(左ボタン.gameObject).onClick += (go)=>{
			changeBanner(Direction.right,0.15f);
		};
		
		UIEventListener.Get(右ボタン.gameObject).onClick += (go)=>{
			changeBanner(Direction.left,0.15f);
		};
		
		UIEventListener.Get(irp.gameObject).onClick += (go)=>{
			var banner = banners[currentBanner];
			// The visible banner opens its page only when it has a non-empty URL, and logs the tap
			// only in that case.
			if (banner.url != null && banner.url != string.Empty) {
				ShareAction.Instance.GameAction(ACTION.TAP, null);
				openInfo( banner.url) ;
			}
		};
		
		// The incoming sprite always logs the tap; openInfo then ignores an empty URL.
		UIEventListener.Get(ࠑ.gameObject).onClick += (go)=>{
			ShareAction.Instance.GameAction(ACTION.TAP, null);
			var banner = banners[this.currentBanner];
			openInfo( banner.url) ;
		};

		GetComponent<kgGesture>().swipeEvt += (kgGesture.Direction dir)=>{
			// With no banners or a single banner, swipes are ignored.
			if (banners == null || banners.Length <= 1) {
				return;
			}
			if (dir == kgGesture.Direction.left) {
				ShareAction.Instance.GameAction(ACTION.TAP, null);
				changeBanner(Direction.left, 0.15f);
			}else{
				ShareAction.Instance.GameAction(ACTION.TAP, null);
				changeBanner(Direction.right, 0.15f);
			}
		};
	}

	void openInfo(string url) {
		if (string.IsNullOrEmpty(url)) {
			return;
		}
		SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.showFullHtmlWindow("イベント情報",url,null);
	}

	void changeBanner(Direction dir, float time = 0.15f) {
		// Input during a slide is dropped rather than queued.
		if (bannerTweening) {
			return;
		}
		float initValue = dir == Direction.left ? -1f : 1f;
		// left moves to the next index and right to the previous, wrapping: with 3 banners, 2→left
		// gives 3, wrapped to 0; 0→right gives -1, wrapped to 2.
		int targetIndex = currentBanner + (dir == Direction.left ? 1 : -1);
		if (targetIndex < 0) {
			targetIndex = banners.Length - 1;
		}
		if (banners.Length <= targetIndex) {
			targetIndex = 0;
		}
		currentBanner = targetIndex;
		// The new texture goes onto the incoming sprite, so the visible one keeps its image during
		// the slide.
		ࠑ.atlas.spriteMaterial.mainTexture = banners[currentBanner].texture;

		// Cancels any pending auto change; completeTween starts a fresh one.
		changeBannerCor = null;
		bannerTweening = true;
		// Tweens from 0 to -1 for left or +1 for right, calling updateTween each step and
		// completeTween at the end.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", initValue, "time", time, 
		                                       "onupdate", "updateTween", "oncomplete", "completeTween", "easeType", iTween.EaseType.easeOutQuad));
	}

	void updateTween(float value) {
		float abs = Mathf.Abs(value);
		var cont = Vector3.right * 80f;
		// Example for left at value -0.5: the outgoing sprite sits at x = -40 with alpha 0.5; the
		// incoming one at -40 + 80 = 40 with alpha 0.5. At -1 they reach -80 and 0.
		irp.alpha = 1f - abs;
		irp.transform.localPosition = cont * value;
		var direc = (value < 0 ? 1 : -1);
		Vector3 目的位置 = cont * direc;
		ࠑ.alpha = abs;
		ࠑ.transform.localPosition = irp.transform.localPosition + 目的位置;
	}

	void completeTween() {
		var tmp = irp;
		// Swapping references keeps irp as the visible banner, which the click handlers and the
		// next slide rely on.
		irp = ࠑ;
		ࠑ = tmp;
		bannerTweening = false;

		// Restarts the timer after every slide, manual ones included, so rotation resumes after
		// the full interval.
		changeBannerCor = new kgCoroutineDelay(autoCahgeBannerCoroutine, false);
	}

	void 処理完了(Share.BannerData[] result) {
		// Applies a loaded banner array with the same steps as the callback in showing.
		banners = result;
		if (banners.Length == 0) {
			return;
		}

		CityMain.setExitEvent(disposeBanner);

		banerRoot.gameObject.SetActive(true);
		irp.gameObject.SetActive(true);
		ࠑ.gameObject.SetActive(true);
		irp.transform.localPosition = Vector3.zero;
		ࠑ.transform.localPosition = Vector3.zero;
		ࠑ.alpha = 0;
		左ボタン.gameObject.SetActive(1 < banners.Length);
		右ボタン.gameObject.SetActive(1 < banners.Length);
		
		currentBanner = 0;
		//BannerSprite写し
		if (0 < banners.Length) {
			irp.atlas.spriteMaterial.mainTexture = banners[0].texture;
		}
		if (1 < banners.Length) {
			changeBannerCor = new kgCoroutineDelay(autoCahgeBannerCoroutine, false);
		}
	}
}
