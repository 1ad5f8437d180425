/*
 * Drives the town menu's main content area, a set of screens such as party editing, shops,
 * rankings and the inbox. `Content` holds one serialized reference per screen, and reflection over
 * its attributed fields lets each screen be found by enum value or by class. `Open` shows a screen
 * behind a short fade and pushes its enum onto a history stack, and `Back` pops that stack.
 * `Close` asks every stacked screen whether it may close, first synchronously and then possibly
 * asynchronously, before hiding everything and deactivating the controller. `Init` must run before
 * use, because it publishes the static instance and lays out each part against the parent panel.
 */
using evrovel.unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using TownB_MainController = GUI_TownB_MainContentController;

public class GUI_TownB_MainContentController : MonoBehaviour
{
	/// <summary>
	/// Tags a `Content` field with the enum value the `Content` indexer uses to find that screen;
	/// fields without it can only be reached by class.
	/// </summary>
	public class ContentTypeAttribute : Attribute
	{
		private GUIEnum.MainContents _type;

		public GUIEnum.MainContents type
		{
			get
			{
				return _type;
			}
			private set
			{
				_type = value;
			}
		}

		public ContentTypeAttribute(GUIEnum.MainContents type)
		{
			this.type = type;
		}
	}

	/// <summary>
	/// Records the prefab file, script label and asset folder for a screen field; nothing in this
	/// class reads these values back.
	/// </summary>
	public class ContentAttribute : Attribute
	{
		private string _prefabName;

		private string _prefabScript;

		private string _prefabFolder;

		public string prefabName
		{
			get
			{
				return _prefabName;
			}
			private set
			{
				_prefabName = value;
			}
		}

		public string prefabScript
		{
			get
			{
				return _prefabScript;
			}
			private set
			{
				_prefabScript = value;
			}
		}

		public string prefabFolder
		{
			get
			{
				return _prefabFolder;
			}
			private set
			{
				_prefabFolder = value;
			}
		}

		public ContentAttribute(string prefabName, string prefabScript = null, string prefabFolder = null)
		{
			this.prefabName = prefabName;
			this.prefabScript = prefabScript;
			// A null folder falls back to the TownB root folder, so a field whose prefab sits
			// there can omit the third argument.
			this.prefabFolder = (prefabFolder ?? "Assets/WorkData/GUI/GUI_TownB");
		}
	}

	/// <summary>
	/// Serialized holder with one field per screen, each assigned in the inspector. Three lookups
	/// are built from these fields by reflection and cached on first use, so they reflect the field
	/// values at that moment.
	/// </summary>
	[Serializable]
	public class Content
	{
		[Content("EditParty.prefab", "0_EditParty", "Assets/WorkData/GUI/GUI_TownB/EditParty")]
		[ContentType(GUIEnum.MainContents.EditParty)]
		public GUI_TownB_EditParty _editParty;

		[Content("TroopsList.prefab", "1_TroopsList", "Assets/WorkData/GUI/GUI_TownB/Troops")]
		[ContentType(GUIEnum.MainContents.TroopsList)]
		public GUI_TownB_TroopsList _troopsList;

		[Content("TroopsStatus.prefab", "2_TroopsStatus", "Assets/WorkData/GUI/GUI_TownB/Troops")]
		[ContentType(GUIEnum.MainContents.TroopsStatus)]
		public GUI_TownB_TroopsStatus _troopsStatus;

		[Content("EditDefense.prefab", "3_EditDefense", "Assets/WorkData/GUI/GUI_TownB/EditDefense")]
		[ContentType(GUIEnum.MainContents.EditDefense)]
		public GUI_TownB_EditDefense _editDefense;

		[Content("GuardianList.prefab", "4_GuardianList", "Assets/WorkData/GUI/GUI_TownB/Guardian")]
		[ContentType(GUIEnum.MainContents.GuardianList)]
		public GUI_TownB_GuardianList _guardianList;

		[Content("GuardianStatus.prefab", "5_GuardianStatus", "Assets/WorkData/GUI/GUI_TownB/Guardian")]
		[ContentType(GUIEnum.MainContents.GuardianStatus)]
		public GUI_TownB_GuardianStatus _guardianStatus;

		[Content("PreviewDefense.prefab", "6_PreviewDefense", "Assets/WorkData/GUI/GUI_TownB/EditDefense")]
		[ContentType(GUIEnum.MainContents.PreviewDefense)]
		public GUI_TownB_PreviewDefense _previewDefense;

		[Content("ItemList.prefab", "7_ItemList", "Assets/WorkData/GUI/GUI_TownB/Item")]
		[ContentType(GUIEnum.MainContents.ItemList)]
		public GUI_TownB_ItemList _itemList;

		[Content("WeaponCombine.prefab", "8_WeaponCombine", "Assets/WorkData/GUI/GUI_TownB/WeaponCombine")]
		[ContentType(GUIEnum.MainContents.WeaponCombine)]
		public GUI_TownB_WeaponCombine _weaponCombine;

		[Content("EquipmentWeapon.prefab", "9_EquipmentWeapon", "Assets/WorkData/GUI/GUI_TownB/WeaponCombine")]
		[ContentType(GUIEnum.MainContents.EquipmentWeapon)]
		public GUI_TownB_EquipmentWeapon _equipmentWeapon;

		[Content("ProductWeapon.prefab", "10_ProductWeapon", "Assets/WorkData/GUI/GUI_TownB/WeaponCombine")]
		[ContentType(GUIEnum.MainContents.ProductWeapon)]
		public GUI_TownB_ProductWeapon _productWeapon;

		[Content("TroopsCombine.prefab", "11_TroopsCombine", "Assets/WorkData/GUI/GUI_TownB/Troops")]
		[ContentType(GUIEnum.MainContents.TroopsCombine)]
		public GUI_TownB_TroopsCombine _troopsCombine;

		[Content("ConfirmTroopsCombine.prefab", "12_ConfirmTroopsCombine", "Assets/WorkData/GUI/GUI_TownB/Troops")]
		[ContentType(GUIEnum.MainContents.ConfirmTroopsCombine)]
		public GUI_TownB_ConfirmTroopsCombine _confirmTroopsCombine;

		[Content("ConfirmTroopsEvolutionMaterial.prefab", "13_ConfirmTroopsEvolutionMaterial", "Assets/WorkData/GUI/GUI_TownB/Troops")]
		[ContentType(GUIEnum.MainContents.ConfirmTroopsEvolutionMaterial)]
		public GUI_TownB_ConfirmTroopsEvolutionMaterial _confirmTroopsEvolutionMaterial;

		[Content("ProductGuardian.prefab", "15_ProductGuardian", "Assets/WorkData/GUI/GUI_TownB/Plant")]
		[ContentType(GUIEnum.MainContents.ProductGuardian)]
		public GUI_TownB_ProductGuardian _productGuardian;

		[Content("ProductWeaponMaterial.prefab", "16_ProductWeaponMaterial", "Assets/WorkData/GUI/GUI_TownB/Plant")]
		[ContentType(GUIEnum.MainContents.ProductWeaponMaterial)]
		public GUI_TownB_ProductWeaponMaterial _productWeaponMaterial;

		[Content("Versus.prefab", "20_Versus", "Assets/WorkData/GUI/GUI_TownB/Versus")]
		[ContentType(GUIEnum.MainContents.Versus)]
		public GUI_TownB_Versus _versus;

		[Content("VersusHistory.prefab", "21_VersusHistory", "Assets/WorkData/GUI/GUI_TownB/PvP")]
		[ContentType(GUIEnum.MainContents.VersusHistory)]
		public GUI_TownB_Versus_History _versusHistory;

		[Content("VersusHistoryDetail.prefab", "22_VersusHistoryDetail", "Assets/WorkData/GUI/GUI_TownB/PvP")]
		[ContentType(GUIEnum.MainContents.VersusHistoryDetail)]
		public GUI_TownB_VersusHistoryDetail _versusHistoryDetail;

		[Content("Ranking.prefab", "23_Ranking", "Assets/WorkData/GUI/GUI_TownB/PvP")]
		[ContentType(GUIEnum.MainContents.Ranking)]
		public GUI_TownB_Ranking _ranking;

		[Content("Reward.prefab", "24_Reward", "Assets/WorkData/GUI/GUI_TownB/PvP")]
		[ContentType(GUIEnum.MainContents.Reward)]
		public GUI_TownB_Reward _guerdon;

		[Content("Privilege.prefab", "32_Privilege", "Assets/WorkData/GUI/GUI_TownB/Other/2_Privilege")]
		[ContentType(GUIEnum.MainContents.Privilege)]
		public GUI_TownB_Privilege _privilege;

		[Content("JewelCheck.prefab", "34_JewelCheck", "Assets/WorkData/GUI/GUI_TownB/Other/4_JewelCheck")]
		[ContentType(GUIEnum.MainContents.JewelCheck)]
		public GUI_TownB_JewelCheck _jewel;

		[Content("Inbox.prefab", "35_Inbox", "Assets/WorkData/GUI/GUI_TownB/Other/5_Inbox")]
		[ContentType(GUIEnum.MainContents.Inbox)]
		public GUI_TownB_Inbox _inbox;

		[Content("Infomation.prefab", "36_infomation", "Assets/WorkData/GUI/GUI_TownB/Other/6_Infomation")]
		[ContentType(GUIEnum.MainContents.Infomation)]
		public GUI_TownB_Infomation _infomation;

		[Content("Option.prefab", "37_Option", "Assets/WorkData/GUI/GUI_TownB/Other/7_Option")]
		[ContentType(GUIEnum.MainContents.Option)]
		public GUI_TownB_Option _option;

		[Content("Shop.prefab", "40_Shop", "Assets/WorkData/GUI/GUI_TownB/Shop")]
		[ContentType(GUIEnum.MainContents.Shop)]
		public GUI_TownB_Shop _shop;

		[Content("ShopList.prefab", "41_ShopList", "Assets/WorkData/GUI/GUI_TownB/Shop")]
		[ContentType(GUIEnum.MainContents.ShopList)]
		public GUI_TownB_ShopList _shopList;

		[Content("CashOut.prefab", "50_CashOut", "Assets/WorkData/GUI/GUI_TownB/Shop")]
		[ContentType(GUIEnum.MainContents.CashOut)]
		public GUI_TownB_CashOut _cashOut;

		[Content("Friend.prefab", "51_Friend", "Assets/WorkData/GUI/GUI_TownB/Friend")]
		[ContentType(GUIEnum.MainContents.Friend)]
		public GUI_TownB_Friend _friend;

		[Content("KingdomInfo.prefab", "52_KingdomInfo", "Assets/WorkData/GUI/GUI_TownB/Factory")]
		[ContentType(GUIEnum.MainContents.KingdomInfo)]
		public GUI_TownB_KingdomInfo _kingdomInfo;

		[Content("FactoryLevelUp.prefab", "53_FactoryLevelUp", "Assets/WorkData/GUI/GUI_TownB/Factory")]
		[ContentType(GUIEnum.MainContents.FactoryLevelUp)]
		public GUI_TownB_FactoryLevelUp _factoryLevelUp;

		[Content("Gacha.prefab", "54_Gacha", "Assets/WorkData/GUI/GUI_TownB/Gacha")]
		[ContentType(GUIEnum.MainContents.Gacha)]
		public GUI_TownB_Gacha _gacha;

		/// <summary>
		/// Every screen field's value in reflection order, possibly containing nulls; built once by
		/// `getAllContents`.
		/// </summary>
		private GUI_TownB_Contents[] _allContents;

		/// <summary>
		/// Enum-to-screen map filled lazily by the indexer from `ContentTypeAttribute`.
		/// </summary>
		private Dictionary<GUIEnum.MainContents, GUI_TownB_Contents> _contentsByType;

		/// <summary>
		/// Exact-field-type-to-screen map filled lazily by `getContents&lt;T&gt;`.
		/// </summary>
		private Dictionary<Type, GUI_TownB_Contents> _contentsByClass;

		public GUI_TownB_Contents[] getAllContents()
		{
			if (_allContents != null)
			{
				return _allContents;
			}
			// Selects instance fields of any visibility whose type derives from
			// `GUI_TownB_Contents`; the same filter appears in `getContentFields`.
			BindingFlags bindingAttr = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.GetField;
			FieldInfo[] source = base.GetType().GetFields(bindingAttr);
			_allContents = source.Where((FieldInfo field) => field.FieldType.IsSubclassOf(typeof(GUI_TownB_Contents)))
				.Select((FieldInfo a) => a.GetValue(this) as GUI_TownB_Contents)
				.ToArray();
			return _allContents;
		}

		/// <summary>
		/// Applies `act` to each assigned screen, skipping fields left empty in the inspector,
		/// which keep a null slot in the cached array.
		/// </summary>
		public void execContent(Action<GUI_TownB_Contents> act)
		{
			foreach (GUI_TownB_Contents contents in getAllContents())
			{
				if (!(contents == null))
				{
					act(contents);
				}
			}
		}

		/// <summary>
		/// Returns the screen tagged with `content`, or null when no field carries that enum value.
		/// If two fields carried the same value, the later one in reflection order would win.
		/// </summary>
		public GUI_TownB_Contents this[GUIEnum.MainContents content]
		{
			get
			{
				if (_contentsByType == null)
				{
					_contentsByType = new Dictionary<GUIEnum.MainContents, GUI_TownB_Contents>();
					foreach (FieldInfo contentField in getContentFields())
					{
						ContentTypeAttribute contentTypeAttribute = Attribute.GetCustomAttribute(contentField, typeof(ContentTypeAttribute)) as ContentTypeAttribute;
						if (!(contentTypeAttribute == null))
						{
							_contentsByType[contentTypeAttribute.type] = (contentField.GetValue(this) as GUI_TownB_Contents);
						}
					}
				}
				GUI_TownB_Contents result = null;
				// `TryGetValue` leaves `result` null on a miss, so an unknown enum returns null
				// rather than throwing.
				_contentsByType.TryGetValue(content, out result);
				return result;
			}
		}

		/// <summary>
		/// Looks a screen up by its exact field type. A base class or subclass of a field's type is
		/// not a key, and a type with no matching field throws a key-not-found exception from the
		/// dictionary.
		/// </summary>
		public T getContents<T>() where T : GUI_TownB_Contents
		{
			if (_contentsByClass == null)
			{
				// `ToDictionary` throws if two fields share a type; at present every field type is
				// distinct.
				_contentsByClass = getContentFields().ToDictionary((FieldInfo a) => a.FieldType, (FieldInfo a) => a.GetValue(this) as GUI_TownB_Contents);
			}
			return _contentsByClass[typeof(T)] as T;
		}

		/// <summary>
		/// Lazily filters this holder's fields to those typed as a screen; callers above
		/// re-enumerate it only while building their caches.
		/// </summary>
		public IEnumerable<FieldInfo> getContentFields()
		{
			BindingFlags bindingAttr = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.GetField | BindingFlags.SetField;
			return from a in base.GetType().GetFields(bindingAttr)
				where a.FieldType.IsSubclassOf(typeof(GUI_TownB_Contents))
				select a;
		}
	}

	[Serializable]
	private class Buttons
	{
		public UIButton back;

		public UIButton town;
	}

	/// <summary>
	/// Seconds each fade-out and fade-in lasts, so a screen switch takes about 0.2 s in total.
	/// </summary>
	private const float FADE_TIME = 0.1f;

	/// <summary>
	/// Set by `Init`, not `Awake`, so `instance` stays null until `Init` has been called.
	/// </summary>
	private static TownB_MainController _instance;

	private bool _isOpenEnabled = true;

	[SerializeField]
	private GUI_TownB_Properties _properties;

	[SerializeField]
	private GUI_TownB_ContentsLayout _contentsLayout;

	[SerializeField]
	private Content _contents;

	[SerializeField]
	private GUI_TownB_MainContentSide _side;

	[SerializeField]
	private GUI_TownB_Info _info;

	[SerializeField]
	private GUI_TownB_Navigate _navigate;

	[SerializeField]
	private GUI_TownB_Fade _fade;

	[SerializeField]
	private Buttons _buttons;

	public GUI_TownB_CreateAnimation createAnimation;

	/// <summary>
	/// Screen history; the top is the screen on display. `Back` pops it, and `Close` clears it.
	/// </summary>
	private Stack<GUIEnum.MainContents> _contentsStack = new Stack<GUIEnum.MainContents>();

	private GUI_TownB_Contents _currentContents;

	private bool _isOpening;

	/// <summary>
	/// Starts as an empty delegate, so `OnEnable` and `OnDisable` can invoke it without a null
	/// check.
	/// </summary>
	private Action _onEnableAction = delegate
	{
	};

	/// <summary>
	/// One-shot handlers: `OnDisable` runs them and then discards them, unlike `_onDisableAction`.
	/// </summary>
	private Action _onDisableAtOnceAction;

	private Action _onDisableAction = delegate
	{
	};

	public event Action onDisableAtOnce
	{
		add
		{
			_onDisableAtOnceAction = (Action)Delegate.Combine(_onDisableAtOnceAction, value);
		}
		remove
		{
			_onDisableAtOnceAction = (Action)Delegate.Remove(_onDisableAtOnceAction, value);
		}
	}

	public event Action onEnableEvt
	{
		add
		{
			_onEnableAction = (Action)Delegate.Combine(_onEnableAction, value);
		}
		remove
		{
			_onEnableAction = (Action)Delegate.Remove(_onEnableAction, value);
		}
	}

	public event Action onDisableEvt
	{
		add
		{
			_onDisableAction = (Action)Delegate.Combine(_onDisableAction, value);
		}
		remove
		{
			_onDisableAction = (Action)Delegate.Remove(_onDisableAction, value);
		}
	}

	public static TownB_MainController instance
	{
		get
		{
			return _instance;
		}
	}

	/// <summary>
	/// Searched on every access, starting at this GameObject and walking up its parents.
	/// </summary>
	public UIPanel panel
	{
		get
		{
			return GetComponentInParent<UIPanel>();
		}
	}

	public GUI_TownB_Properties properties
	{
		get
		{
			return _properties;
		}
	}

	public GUI_TownB_ContentsLayout layout
	{
		get
		{
			return _contentsLayout;
		}
	}

	public GUI_TownB_MainContentSide side
	{
		get
		{
			return _side;
		}
	}

	public GUI_TownB_Info info
	{
		get
		{
			return _info;
		}
	}

	public GUI_TownB_Fade fade
	{
		get
		{
			return _fade;
		}
	}

	public Content contents
	{
		get
		{
			return _contents;
		}
	}

	public GUI_TownB_Navigate navigate
	{
		get
		{
			return _navigate;
		}
	}

	/// <summary>
	/// Reports `None` while no screen has been shown or after `Close` has cleared the stack.
	/// </summary>
	public GUIEnum.MainContents currentContentType
	{
		get
		{
			if (_contentsStack.Count == 0)
			{
				return GUIEnum.MainContents.None;
			}
			return _contentsStack.Peek();
		}
	}

	public bool isOpening
	{
		get
		{
			return _isOpening;
		}
		private set
		{
			_isOpening = value;
		}
	}

	public bool isOpenEnabled
	{
		get
		{
			return _isOpenEnabled;
		}
		set
		{
			_isOpenEnabled = value;
		}
	}

	public bool isTownButtonEnabled
	{
		get
		{
			// Reads enabled state from the button's collider, so a missing town button reads as
			// disabled.
			return _buttons.town != null && _buttons.town.GetComponent<Collider>().enabled;
		}
		set
		{
			if (!(_buttons.town == null))
			{
				_buttons.town.GetComponent<Collider>().enabled = value;
				// Disabled draws gray, enabled draws white; the sprite and its child label are
				// tinted together.
				Color c = (!value) ? Color.gray : Color.white;
				_buttons.town.GetComponent<UISprite>().color = c;
				_buttons.town.findComponentInChildren<UILabel>().color = c;
			}
		}
	}

	/// <summary>
	/// Marks every assigned screen disposable at startup; `CloseComplete` does the same each time
	/// the menu closes.
	/// </summary>
	private void Awake()
	{
		_contents.execContent(delegate(GUI_TownB_Contents a)
		{
			a.isDisposable = true;
		});
	}

	private void Start()
	{
		if (_properties == null)
		{
			// Falls back to a scene search when no properties object was assigned in the
			// inspector.
			_properties = UnityEngine.Object.FindObjectOfType<GUI_TownB_Properties>();
		}
		if (_buttons.back != null)
		{
			_buttons.back.onClick.Add(new EventDelegate(delegate
			{
				Back();
			}));
		}
		if (_buttons.town != null)
		{
			_buttons.town.onClick.Add(new EventDelegate(delegate
			{
				// The town button leaves the world map and returns to town, then closes the menu
				// with the fade.
				_properties.HideWorldMap();
				_properties.OnBackTown();
				Close();
			}));
		}
	}

	private void OnEnable()
	{
		_onEnableAction();
	}

	/// <summary>
	/// Runs one-shot handlers first and clears them, then persistent handlers; finally hands
	/// display updates back to `properties`, undoing what `ShowContents` sets.
	/// </summary>
	private void OnDisable()
	{
		if (_onDisableAtOnceAction != null)
		{
			_onDisableAtOnceAction();
			_onDisableAtOnceAction = null;
		}
		_onDisableAction();
		properties.IsUpdateDisplay = true;
	}

	/// <summary>
	/// Order matters: the layout and navigate parts are sized from the panel first, because side,
	/// info and every screen are then laid out against `layout`.
	/// </summary>
	public void Init()
	{
		_instance = this;
		_contentsLayout.setupLayout(panel);
		_navigate.setupLayout(panel);
		side.setupLayout(layout);
		info.setupLayout(layout);
		contents.execContent(delegate(GUI_TownB_Contents a)
		{
			a.setupLayout(layout, panel);
		});
	}

	/// <summary>
	/// Ignored while a switch is in progress or opening is disabled. `isOpening` stays true until
	/// the fade callback in `ShowContents` finishes, which blocks double opens during the fade.
	/// </summary>
	public void Open(GUIEnum.MainContents content)
	{
		if (!isOpening && isOpenEnabled)
		{
			isOpening = true;
			if (isOpenEnabled)
			{
				base.gameObject.SetActive(true);
				ShowContents(content);
			}
		}
	}

	/// <summary>
	/// Checks every stacked screen before closing. `Stack.ToArray` yields the top screen first.
	/// </summary>
	public void Close(bool playEffect = true)
	{
		GUIEnum.MainContents[] array = _contentsStack.ToArray();
		string title;
		string msg;
		foreach (GUIEnum.MainContents contents in array)
		{
			// A synchronous refusal shows its title and message in the shared alert, raised to
			// depth 1000 to sit above the menu, and aborts the close.
			if (!getContents(contents).checkClose(out title, out msg))
			{
				GUI_TownB_AlertBasic basic = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
				basic.thisWindow.panelDepth = 1000;
				basic.show(title, msg, null);
				return;
			}
		}
		GUIEnum.MainContents[] array2 = _contentsStack.ToArray();
		foreach (GUIEnum.MainContents key in array2)
		{
			// `checkCloseAsync` returning true means that screen will decide later. Closing then
			// happens only if its callback reports closable, and the remaining screens are not
			// consulted.
			if (getContents(key).checkCloseAsync(delegate(bool closable)
			{
				if (closable)
				{
					CloseComplete(playEffect);
				}
			}))
			{
				return;
			}
		}
		// Reached only when no screen deferred the decision.
		CloseComplete(playEffect);
	}

	/// <summary>
	/// With the effect, teardown happens while the screen is faded out and is followed by a fade
	/// back in; without it, teardown is immediate.
	/// </summary>
	private void CloseComplete(bool playEffect)
	{
		if (playEffect)
		{
			_fade.fadeout(FADE_TIME, delegate
			{
				CloseComplete();
				_fade.fadeIn(FADE_TIME);
			});
		}
		else
		{
			CloseComplete();
		}
	}

	/// <summary>
	/// Resets everything `ShowContents` turned on: hides the current screen, empties both the
	/// history and the navigation trail, flags all screens disposable and deactivates the
	/// controller.
	/// </summary>
	private void CloseComplete()
	{
		info.gameObject.SetActive(false);
		_navigate.gameObject.SetActive(false);
		_contentsLayout.gameObject.SetActive(false);
		if (_currentContents != null)
		{
			_currentContents.hide();
		}
		_currentContents = null;
		_contentsStack.Clear();
		_navigate.Clear();
		_contents.execContent(delegate(GUI_TownB_Contents a)
		{
			a.isDisposable = true;
		});
		base.gameObject.SetActive(false);
	}

	public void OnClickBackButton()
	{
		Back();
	}

	/// <summary>
	/// Gold and shield shop types do nothing here; any other type asks the shop list screen to show
	/// that list, without opening it.
	/// </summary>
	public void OpenShop(Share.SHOP_TYPE shopType)
	{
		if (shopType != Share.SHOP_TYPE.GOLD && shopType != Share.SHOP_TYPE.SHIELD)
		{
			getContents<GUI_TownB_ShopList>().showList(shopType);
		}
	}

	/// <summary>
	/// The type must be stored on the screen before `Open`, because the screen is prepared and
	/// shown with it in the fade callback.
	/// </summary>
	public void OpenFactoryLevelUp(Share.FACTORY_TYPE type)
	{
		_contents._factoryLevelUp.Type = type;
		Open(GUIEnum.MainContents.FactoryLevelUp);
	}

	/// <summary>
	/// With one screen or none stacked, going back means closing the menu; otherwise the top screen
	/// is popped and the one beneath is shown again.
	/// </summary>
	public void Back(bool playSE = true)
	{
		if (_contentsStack.Count <= 1)
		{
			if (playSE)
			{
				ShareAction.Instance.GameAction(Share.ACTION.CLOSE);
			}
			Close();
		}
		else
		{
			if (playSE)
			{
				ShareAction.Instance.GameAction(Share.ACTION.BACK);
			}
			// Only the top screen is asked for permission, with the same
			// synchronous-then-asynchronous check that `Close` uses.
			GUIEnum.MainContents mainContents = _contentsStack.Peek();
			string title;
			string msg;
			if (!getContents(mainContents).checkClose(out title, out msg))
			{
				GUI_TownB_AlertBasic basic = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
				basic.thisWindow.panelDepth = 1000;
				basic.show(title, msg, null);
				return;
			}
			// When the screen defers, the pop and re-show happen in its callback, and only if it
			// allows closing.
			if (getContents(mainContents).checkCloseAsync(delegate(bool closable)
			{
				if (closable)
				{
					_contentsStack.Pop();
					ShowContents(_contentsStack.Peek(), playEffect: true);
				}
			}))
			{
				return;
			}
			// After the pop the stack holds at least one entry, because this branch required two
			// or more, so `Peek` is safe.
			_contentsStack.Pop();
			ShowContents(_contentsStack.Peek(), playEffect: true);
		}
	}

	public GUI_TownB_Contents getContents(GUIEnum.MainContents content)
	{
		return _contents[content];
	}

	public T getContents<T>() where T : GUI_TownB_Contents
	{
		return _contents.getContents<T>();
	}

	/// <summary>
	/// Throws for an enum with no assigned screen, first clearing `isOpening` so later opens are
	/// not blocked. The switch itself runs only after the fade-out completes.
	/// </summary>
	private void ShowContents(GUIEnum.MainContents content, bool playEffect = false)
	{
		GUI_TownB_Contents c = getContents(content);
		if (c == null)
		{
			isOpening = false;
			throw new Exception("存在しないコンテンツが指定されました。");
		}
		_fade.fadeout(FADE_TIME, delegate
		{
			gameObject.SetActive(true);
			properties.IsUpdateDisplay = false;
			_contentsLayout.gameObject.SetActive(true);
			_navigate.gameObject.SetActive(true);
			_info.gameObject.SetActive(true);
			if (_currentContents != null)
			{
				_currentContents.hide();
			}
			_currentContents = c;
			// A screen is pushed only when it differs from the current top, so reopening the
			// on-top screen or returning via `Back` adds no duplicate history or trail entry.
			if (_contentsStack.Count == 0 || content != _contentsStack.Peek())
			{
				_contentsStack.Push(content);
				_navigate.Push(_currentContents.title);
			}
			_currentContents.prepare(playEffect);
			_currentContents.show(true);
			// `playEffect` is true only on the `Back` path. Such a return skips `preShow` and
			// drops the popped screen's title from the navigation trail instead.
			if (!playEffect)
			{
				_currentContents.preShow();
			}
			else
			{
				_navigate.Pop();
			}
			_currentContents.onShow();
			// The info bar text comes from the shared text set, keyed by the shown screen's
			// `currentType`.
			_info.texts = ShareInfoTextSet.Instance[_currentContents.currentType];
			_fade.fadeIn(FADE_TIME);
			// Cleared last, so a new `Open` is accepted only after the switch has fully finished.
			isOpening = false;
		});
	}

	/// <summary>
	/// True when `content` sits directly below the top of the history, which is the screen `Back`
	/// would return to.
	/// </summary>
	private bool isBeforeContent(GUIEnum.MainContents content)
	{
		GUIEnum.MainContents[] array = _contentsStack.ToArray();
		if (array.Length < 2)
		{
			return false;
		}
		return array[1] == content;
	}

	/// <summary>
	/// True when `content` appears anywhere in the history, not just at the top.
	/// </summary>
	private bool hasContentsStack(GUIEnum.MainContents content)
	{
		return _contentsStack.ToArray().Any((GUIEnum.MainContents h) => h == content);
	}

	/// <summary>
	/// Changes the title in the navigation bar only; the history stack is untouched.
	/// </summary>
	public void setNaviTitle(string title)
	{
		_navigate.SetTitle(title);
	}
}
