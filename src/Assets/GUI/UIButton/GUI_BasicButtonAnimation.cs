/*
 * Animates an NGUI button: shrinks and dims it while pressed, pops it back on click and tints it
 * for disabled or grayed-out states. CacheColor records the button's colors, its scale and the
 * colors of selected child widgets, and every later tint is computed from those cached values, so
 * repeated changes never compound. NGUI sends OnPress, OnClick, OnDragOver and OnDragOut to this
 * component, and a click can also play a shared game action.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
[RequireComponent(typeof(BoxCollider))]
public partial class GUI_BasicButtonAnimation : MonoBehaviour
{
	private Transform					_transformCache;

	private Transform _transform { 
		get { 
			if(_transformCache == null){
				_transformCache = base.transform;
			}
			return _transformCache;
		} 
	}

	private UIButton 					_uiButton;

	private UIButton uiButton
	{
		get
		{
			if(_uiButton == null)
			{
				_uiButton = GetComponent<UIButton>();
			}
			return _uiButton;
		}
	}

	[SerializeField]
	private Vector3 					pressScaleOffcet;

	[SerializeField]
	private bool						enableScaleAnimation		= true;

	[SerializeField]
	private bool						includeLabel				= true;

	[SerializeField]
	private bool						includeImageColor			= true;

	[SerializeField]
	private bool						enableActionRun				= true;

	[SerializeField]
	private bool						enableClickAnimation		= true;

	[SerializeField]
	private Share.ACTION				action						= Share.ACTION.TAP;

	/// <summary>
	/// The grayoutLevel setter clamps values into this range.
	/// </summary>
	public int 							_grayoutLevel; // 0: normal, 1: gray, 2: dark;

	private bool 						_isPress = false;

	private Vector3 					_defaultScale;

	private Color						_defaultBtnTextColor;

	private Color						_defaultImageColor;

	private Color						_defaultPressedImageToneColor;

	private Color						_defaultPressedImageColor;

	private List<UIWidget>				_cacheWidgets;

	private Dictionary<UIWidget, Color>	_cacheTextColors;


	#region PUBLIC PROPERTIES



	public bool enable
	{
		get
		{
			return uiButton.isEnabled;
		}
		set
		{
			uiButton.isEnabled = value;
			foreach(KeyValuePair<UIWidget, Color> cachedColor in _textColors)
			{
				// Disabling halves RGB but keeps alpha: (1, 0.8, 0.6, 1) becomes (0.5, 0.4, 0.3,
				// 1).
				var _color = cachedColor.Value * (value ? 1 : 0.5f);
				_color.a = cachedColor.Value.a;
				cachedColor.Key.color = _color;
			}
		}
	}

	public int grayoutLevel
	{
		get
		{
			return _grayoutLevel;
		}
		set
		{
			// Rates are 1, 0.5 and 0.3; a level of 5 clamps to 2 and tints at 0.3.
			value = Mathf.Clamp( value, 0, 2 );
			_grayoutLevel = value;

			float rate = 1;
			if( grayoutLevel == 1 ){
				rate = 0.5f;
			}else if( grayoutLevel == 2 ){
				rate = 0.3f;
			}

			//NGUI
			var _color = _defaultBtnTextColor * rate;
			_color.a = _defaultBtnTextColor.a;
			uiButton.defaultColor = _color;

			UISprite _sprite = GetComponent<UISprite>();
			if(_sprite != null )
			{
				_sprite.color = _color;
			}

			_color = _defaultImageColor * rate;
			_color.a = _defaultImageColor.a;
			uiButton.hover = _color;

			_color = _defaultPressedImageToneColor * rate;
			_color.a = _defaultPressedImageToneColor.a;
			uiButton.pressedTone = _color;

			_color = _defaultPressedImageColor * rate;
			_color.a = _defaultPressedImageColor.a;
			uiButton.pressed = _color;

			foreach(KeyValuePair<UIWidget, Color> cachedColor in _textColors)
			{
				_color = cachedColor.Value * rate;
				_color.a = cachedColor.Value.a;
				cachedColor.Key.color = _color;
			}

		}
	}

	private Dictionary<UIWidget, Color> _textColors
	{
		get
		{
			// Covers reads that happen before Awake has cached the colors.
			if(_cacheTextColors == null)
			{
				CacheColor();
			}
			return _cacheTextColors;
		}
	}

	#endregion

    private void Awake()
	{
		CacheColor();
	}

	private void OnEnable()
	{
		// Removes an iTween left by a click animation cut short by disabling, then restores the
		// resting scale.
		iTween iTween = GetComponent<iTween>();
		if(iTween)
		{
			Destroy(iTween);
		}
		if(enableScaleAnimation)
		{
			_transform.localScale = _defaultScale;
		}
	}

	public void CacheColor()
	{
		_defaultBtnTextColor		= uiButton.defaultColor;
		_defaultImageColor			= uiButton.hover;
		_defaultPressedImageToneColor = uiButton.pressedTone;
		_defaultPressedImageColor 	= uiButton.pressed;
		_cacheWidgets				= new List<UIWidget>();

		// The current scale becomes the rest scale for press and click, so CacheColor should run
		// while the button is at rest.
		_defaultScale				= _transform.localScale;
		// Both flags pick every widget under the button, including inactive ones; a single flag
		// picks only labels or only sprites; neither leaves the list empty.
		if(includeLabel && includeImageColor)
		{
			_cacheWidgets = GetComponentsInChildren<UIWidget>(true).Where(b => this != b.gameObject).ToList();
		} else if(includeLabel)
		{
			_cacheWidgets = GetComponentsInChildren<UILabel>(true).ToList<UIWidget>();

		} else if(includeImageColor)
        {
			_cacheWidgets = GetComponentsInChildren<UISprite>(true).ToList<UIWidget>();
		}

		// The button's own widget is left out, since its tint goes through UIButton and the
		// grayout sprite.
		_cacheWidgets.Remove(GetComponent<UIWidget>());

		_cacheTextColors = new Dictionary<UIWidget, Color>();
		foreach(UIWidget cachedColor in _cacheWidgets)
		{
			_textColors.Add(cachedColor, cachedColor.color);
		}
	}

	private void OnClick()
	{
		if(enableClickAnimation)
		{
			// Pops to 1.1 times the rest scale and eases back over 0.15 s.
			_transform.localScale = _defaultScale * 1.1f;
			iTween.ScaleTo(
						   gameObject,
						   iTween.Hash("scale", _defaultScale, "time", 0.15f, "easetype", iTween.EaseType.easeOutBack)
						   );
		}
		if(enableActionRun)
		{
			ShareAction.Instance.GameAction(action);
		}
	}

	private void OnPress(bool pressState)
	{
		_isPress = pressState;
		if(_isPress)
		{
			foreach(KeyValuePair<UIWidget, Color> _cachedColor in _textColors)
			{
				_cachedColor.Key.color = _cachedColor.Value * 0.5f;
				_cachedColor.Key.pivotOffset = 1f;
			}
			if(enableScaleAnimation)
			{
				// With rest scale 1 and a zero offset this gives 0.9.
				_transform.localScale = _defaultScale * 0.9f + pressScaleOffcet;;
			}

		} else 
		{
			foreach(KeyValuePair<UIWidget, Color> _cachedColor in _textColors)
			{
				_cachedColor.Key.color = _cachedColor.Value;
			}
			if(enableScaleAnimation)
			{
				_transform.localScale = _defaultScale;
			}
			// Reapplies the grayout tint, since the loop above restored the full cached colors.
			grayoutLevel = grayoutLevel;
		}
	}

	private void OnDragOver()
	{
		if(_isPress)
		{
			foreach(var _cachedWidget in _cacheWidgets)
			{
				// Drag-over tints only while pressed; drag-out always sets the default color,
				// which already reflects any grayout.
				_cachedWidget.color = uiButton.pressedTone;
			}
		}
	}

	private void OnDragOut()
	{
		foreach(var _cachedWidget in _cacheWidgets)
		{
			_cachedWidget.color = uiButton.defaultColor;
		}
	}

	private bool filterSelf(UIWidget widget)
	{
		return this != widget.gameObject;
	}
}
