/*
 * Runs a two-character dialogue scene. It loads character textures through an asset-bundle
 * coroutine onto left and right sprites, slides those sprites in and out with iTween moves, and
 * highlights or dims each one together with its name label. It types message text one character at
 * a time and fades a full-screen sprite over the scene. A background click has two roles: while
 * text is still typing it sets a flag that makes the typing coroutine jump to the full text, and
 * once the start box is shown it runs and clears the one-shot action passed to PlayText. Loaded
 * textures stay in a list until Dispose destroys them, and FadeIn animates the same sprite that
 * FadeOut activates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GUI_Novel_Properties : SingletonMonoBehaviour<GUI_Novel_Properties>
{
    //-----------------------------------------------
    // Value.
    //-----------------------------------------------
    public enum NOVEL_BACKGROUND
    {
        /// <summary>
        /// NONE matches none of the checks in the background setter, so setting it hides all five
        /// background sprites.
        /// </summary>
        NONE,
        COLOR_BG,
        WORLD_MAP,
        GACHA_HOLE,
        GACHA_FISH_FRIEND,
        GACHA_FISH_EVENT
    }

    [SerializeField] private UIRoot UIRoot;
    [SerializeField] private UIPanel _panel;

    /// <summary>
    /// Positioned by leftCharacterPos and rightCharacterPos; the character sprites that frame in
    /// and out are separate objects moved by iTween.
    /// </summary>
    [SerializeField] private Transform _leftBoxSprite;
    [SerializeField] private Transform _rightBoxSprite;
    [SerializeField] private UIButton _skipButton;
    /// <summary>
    /// Tint given to a character that ActiveCharacterCoroutine dims, in place of white for the
    /// highlighted one.
    /// </summary>
    [SerializeField] private Color _nameSpriteColor;

    /// <summary>
    /// ChildAwake routes every trigger in this array to OnClickBackground.
    /// </summary>
    [SerializeField] private UIEventTrigger[] _backgroundButton;
    [SerializeField] private UISprite _leftCharacterSprite;
    [SerializeField] private UISprite _rightCharacterSprite;
    [SerializeField] private UILabel _leftCharacterNameLabel;
    [SerializeField] private UILabel _rightCharacterNameLabel;
    [SerializeField] private UIWidget _messageWindow;
    [SerializeField] private UILabel _textLabel;
    /// <summary>
    /// Its active state is the "typing finished" flag: OnClickBackground checks activeSelf to
    /// choose between skipping the typing and firing the stored action.
    /// </summary>
    [SerializeField] private UISprite _textStartBox;
    /// <summary>
    /// Shared by FadeOut and FadeIn, which both drive its alpha.
    /// </summary>
    [SerializeField] private UISprite _fadeOutSprite;
    [SerializeField] private UISprite _backgroundColorSprite;
    [SerializeField] private UISprite _backgroundWorldMapSprite;
    [SerializeField] private UISprite _backgroundGachaHoleSprite;
    [SerializeField] private UISprite _backgroundGachaFishFriendSprite;
    [SerializeField] private UISprite _backgroundGachaFishEventSprite;

    /// <summary>
    /// Used as the WaitForSeconds delay after each character, so a larger value types more slowly;
    /// for example, 0.05 gives about 20 characters per second.
    /// </summary>
    public float textSpeed;	// 1文字が現れるスピード.

    /// <summary>
    /// Re-read on every frame-in and frame-out call, so a change after ChildAwake still takes
    /// effect.
    /// </summary>
    public float frameInTime;		// フレームイン時間.
    public float frameOutTime;	// フレームアウト時間.

    /// <summary>
    /// Holds every texture that SetCharacterImage loads, two per successful load, until Dispose
    /// destroys them.
    /// </summary>
    private List<Texture2D> _texture2DList;

    /// <summary>
    /// Move tables built once in ChildAwake and reused; each FrameIn or FrameOut call overwrites
    /// their time and oncomplete entries before it starts a move.
    /// </summary>
    private Hashtable _frameInLeftHash;
    private Hashtable _frameInRightHash;
    private Hashtable _frameOutLeftHash;
    private Hashtable _frameOutRightHash;

    /// <summary>
    /// One-shot action: PlayText stores it and OnClickBackground clears it just before running it,
    /// so later clicks do nothing until PlayText stores another.
    /// </summary>
    private System.Action _onClickBackgroundAction = null;

    public System.Action onClickSkipButton;

    private System.Action _onFadeOutComplete;
    private System.Action _onFadeInComplete;

    /// <summary>
    /// Set by a background click while text is typing; PlayTextCoroutine checks it before each
    /// character and then jumps to the full text.
    /// </summary>
    private bool _goNextTextWaiting = false;

    #region Setter.
    //-----------------------------------------------
    // Setter.
    //-----------------------------------------------
    public Color backgroundColor
    {
        set
        {
            // Only tints the sprite; whether the colour background shows is decided by the
            // background setter.
            _backgroundColorSprite.color = value;
        }
    }
    #endregion

    protected override void ChildAwake()
    {
        _texture2DList = new List<Texture2D>();
        // Swaps each atlas material for a runtime copy, so the textures set in SetCharacterImage
        // change the copy rather than the material it was made from.
        _leftCharacterSprite.atlas.spriteMaterial = new Material(_leftCharacterSprite.atlas.spriteMaterial);
        _rightCharacterSprite.atlas.spriteMaterial = new Material(_rightCharacterSprite.atlas.spriteMaterial);
        // The window starts inactive and at alpha 0, so the first ShowMessageWindow(true) fades it
        // in from fully transparent.
        _messageWindow.gameObject.SetActive(false);
        _messageWindow.alpha = 0;
        // SetName relies on this inactive state to fade a label in the first time it receives a
        // name.
        _leftCharacterNameLabel.gameObject.SetActive(false);
        _rightCharacterNameLabel.gameObject.SetActive(false);

        // Frame-in moves to local x ±360 with ease-out, and frame-out moves to ±1600 with ease-in;
        // the time and oncomplete values here are placeholders that each call replaces.
        _frameInLeftHash = iTween.Hash(
    		"x", -360,
            "time", this.frameInTime,
    		"easetype", iTween.EaseType.easeOutCubic,
            "islocal", true,
    		"oncomplete", null,
    		"oncompletetarget", this.gameObject
    	);

        _frameInRightHash = iTween.Hash(
        	"x", 360,
        	"time", this.frameInTime,
        	"easetype", iTween.EaseType.easeOutCubic,
        	"islocal", true,
        	"oncomplete", null,
        	"oncompletetarget", this.gameObject
        );

        _frameOutLeftHash = iTween.Hash(
    		"x", -1600,
            "time", this.frameOutTime,
    		"easetype", iTween.EaseType.easeInCubic,
            "islocal", true,
    		"oncomplete", null,
    		"oncompletetarget", this.gameObject
    	);

        _frameOutRightHash = iTween.Hash(
    		"x", 1600,
    		"time", this.frameOutTime,
    		"easetype", iTween.EaseType.easeInCubic,
            "islocal", true,
    		"oncomplete", null,
    		"oncompletetarget", this.gameObject
    	);

        // UIEventTriggerにリスナー登録.
        foreach (UIEventTrigger trigger in _backgroundButton)
        {
            // EventDelegate.Set replaces any delegates already on the trigger, so repeated setup
            // does not stack handlers.
            EventDelegate.Set(trigger.onClick, () => this.OnClickBackground());
        }

        EventDelegate.Set(_skipButton.onClick, () => this.OnClickSkipButton());

        // Stays hidden until the first PlayText finishes typing.
        _textStartBox.gameObject.SetActive(false);
    }


    /// <summary>
    /// 左側のキャラクターを呼び出します.
    /// </summary>
    public void SetLeftCharacterImage(int troops, System.Action onComplete = null, System.Action onFailed = null)
    {
        SetCharacterImage(_leftCharacterSprite, troops, onComplete, onFailed);
    }

    /// <summary>
    /// 右側のキャラを呼び出します..
    /// </summary>
    /// <param name="troops">Troop.</param>
    public void SetRightCharacterImage(int troops, System.Action onComplete = null, System.Action onFailed = null)
    {
        SetCharacterImage(_rightCharacterSprite, troops, onComplete, onFailed);
    }

    /// <summary>
    /// キャラクターをセットしてくれるぞ.
    /// </summary>
    private void SetCharacterImage(UISprite character, int troop, System.Action onComplete, System.Action onFailed = null)
    {
        // GetTroopsImg runs as a coroutine and returns two textures: c goes to _MainTex and a goes
        // to _AlphaTex. On error only onFailed runs and nothing is stored.
        StartCoroutine(
            GUI_AssetBundle.instance.GetTroopsImg(troop,
                (c, a) =>
                {
                    // Each load adds two entries and never removes earlier ones, so every texture
                    // loaded for either slot is destroyed together in Dispose.
                    _texture2DList.Add(c);
                    _texture2DList.Add(a);

                    character.material.SetTexture("_MainTex", c);
                    character.material.SetTexture("_AlphaTex", a);

                    // Deactivating and then reactivating the object makes Unity run its disable
                    // and enable handling again after the textures change.
                    character.gameObject.SetActive(false);
                    character.gameObject.SetActive(true);

                    // コールバック.
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                },
                (error) =>
                {
                    // コールバック.
                    if (onFailed != null)
                    {
                        onFailed();
                    }
                }
            )
        );
    }

    /// <summary>
    /// Destroys every tracked texture, including ones still set on the sprite materials, then
    /// empties the list and asks Unity to unload unreferenced assets. The true argument allows
    /// asset-backed objects to be destroyed.
    /// </summary>
    public void Dispose()
    {
        foreach (Texture2D texture2D in _texture2DList)
        {
            DestroyImmediate(texture2D, true);
        }
        _texture2DList.Clear();
        Resources.UnloadUnusedAssets();
    }

    public void SetLeftCharacterName(string name)
    {
        SetName(_leftCharacterNameLabel, name);
    }

    public void SetRightCharacterName(string name)
    {
        SetName(_rightCharacterNameLabel, name);
    }

    /// <summary>
    /// Only a label that is inactive fades in, from alpha 0 to 1 over 0.3 s. Later names on an
    /// active label just replace the text with no fade.
    /// </summary>
    private void SetName(UILabel nameLabel, string name)
    {
        nameLabel.text = name;
        if (nameLabel.gameObject.activeSelf == false)
        {
            nameLabel.alpha = 0;
            nameLabel.gameObject.SetActive(true);
            TweenAlpha.Begin(nameLabel.gameObject, 0.3f, 1);
        }
    }

    public Vector3 leftCharacterPos
    {
        set
        {
            _leftBoxSprite.localPosition = value;
        }
    }

    public Vector3 rightCharacterPos
    {
        set
        {
            _rightBoxSprite.localPosition = value;
        }
    }

    public bool skipButton
    {
        set
        {
            _skipButton.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// スキップ有効ボタンが押されるとコールされます.
    /// </summary>
    private void OnClickSkipButton()
    {
        if (onClickSkipButton != null)
        {
            onClickSkipButton();
        }
    }

    /// <summary>
    /// メッセージウィンドウの表示/非表示切り替え用.
    /// </summary>
    public void ShowMessageWindow(bool show, System.Action callBackAction = null)
    {
        bool tmpShow = show;
        System.Action tmpCallBack = callBackAction;

        if (tmpShow == true)
        {
            // Showing activates the window before the 0.2 s alpha tween so the fade is visible.
            // Hiding leaves it active until the 0.2 s Wait ends, then deactivates it; the callback
            // runs after the wait in both cases.
            _messageWindow.gameObject.SetActive(true);
        }

        TweenAlpha.Begin(_messageWindow.gameObject, 0.2f, tmpShow ? 1 : 0);

        StartCoroutine(Wait(() =>
        {
            if (tmpShow == false)
            {
                _messageWindow.gameObject.SetActive(false);
            }

            if (tmpCallBack != null)
            {
                tmpCallBack();
            }
        }, 0.2f));
    }

    public NOVEL_BACKGROUND background
    {
        set
        {
            // Exactly one sprite stays active for the matching value, and none does for NONE.
            _backgroundColorSprite.gameObject.SetActive(value == NOVEL_BACKGROUND.COLOR_BG);
            _backgroundWorldMapSprite.gameObject.SetActive(value == NOVEL_BACKGROUND.WORLD_MAP);
            _backgroundGachaHoleSprite.gameObject.SetActive(value == NOVEL_BACKGROUND.GACHA_HOLE);
            _backgroundGachaFishFriendSprite.gameObject.SetActive(value == NOVEL_BACKGROUND.GACHA_FISH_FRIEND);
            _backgroundGachaFishEventSprite.gameObject.SetActive(value == NOVEL_BACKGROUND.GACHA_FISH_EVENT);
        }
    }

    //-----------------------------------------------
    // Frame In / Out.
    //-----------------------------------------------
    /// <summary>
    /// 左キャラをフレームインさせる.
    /// </summary>
    public void FrameInLeftCharacter(System.Action completeFunc = null)
    {
        // _frameInLeftHashに受け取った引数を設定する.
        _frameInLeftHash["oncomplete"] = completeFunc;
        // Time is refreshed from frameInTime on each call, so the current value is used rather
        // than the one captured in ChildAwake.
        _frameInLeftHash["time"] = frameInTime;

        // With no callback the key is removed, so the shared table carries no oncomplete entry
        // into this move.
        if (completeFunc == null)
        {
            _frameInLeftHash.Remove("oncomplete");
        }

        // Moves the character sprite, not _leftBoxSprite, to local x -360.
        iTween.MoveTo(_leftCharacterSprite.gameObject, _frameInLeftHash);
    }

    /// <summary>
    /// 右キャラをフレームインさせる.
    /// </summary>
    public void FrameInRightCharacter(System.Action completeFunc = null)
    {
        _frameInRightHash["oncomplete"] = completeFunc;
        _frameInRightHash["time"] = this.frameInTime;

        if (completeFunc == null)
        {
            _frameInRightHash.Remove("oncomplete");
        }

        iTween.MoveTo(_rightCharacterSprite.gameObject, _frameInRightHash);
    }

    /// <summary>
    /// 左キャラをフレームアウトさせる
    /// </summary>
    public void FrameOutLeftCharacter(System.Action completeFunc = null)
    {
        _frameOutLeftHash["oncomplete"] = completeFunc;
        _frameOutLeftHash["time"] = this.frameOutTime;

        if (completeFunc == null)
        {
            _frameOutLeftHash.Remove("oncomplete");
        }

        // Moves the left character sprite to local x -1600 over frameOutTime.
        iTween.MoveTo(_leftCharacterSprite.gameObject, _frameOutLeftHash);
    }

    /// <summary>
    /// 右キャラをフレームアウトさせる
    /// </summary>
    public void FrameOutRightCharacter(System.Action completeFunc = null)
    {
        _frameOutRightHash["oncomplete"] = completeFunc;
        _frameOutRightHash["time"] = this.frameOutTime;

        if (completeFunc == null)
        {
            _frameOutRightHash.Remove("oncomplete");
        }

        iTween.MoveTo(_rightCharacterSprite.gameObject, _frameOutRightHash);
    }

    //-----------------------------------------------
    // 左キャラのActiveを変更する.
    //-----------------------------------------------
    /// <summary>
    /// 左キャラのActiveを変更する.
    /// </summary>
    public void ActiveLeftCharacter(bool trueOrFalse, System.Action callBack = null)
    {
        // True highlights the character and fades its name in; false dims it and fades the name
        // out. The callback runs after 0.3 s.
        StartCoroutine(ActiveCharacterCoroutine(_leftCharacterSprite, _leftCharacterNameLabel, trueOrFalse, callBack));
    }

    public void ActiveRightCharacter(bool trueOrFalse, System.Action callBack = null)
    {
        StartCoroutine(ActiveCharacterCoroutine(_rightCharacterSprite, _rightCharacterNameLabel, trueOrFalse, callBack));
    }

    /// <summary>
    /// 左右の見た目の上下関係を切り替えます.
    /// </summary>
    public void SwitchCharacterDepth()
    {
        // Swapping twice restores the original order; for example, left 10 and right 5 become left
        // 5 and right 10.
        int depthTmp = _leftCharacterSprite.depth;
        _leftCharacterSprite.depth = _rightCharacterSprite.depth;
        _rightCharacterSprite.depth = depthTmp;
    }

    /// メッセージを再生する.
    public void PlayText(string text = null, System.Action onClickBackgroundAction = null)
    {
        // Empty or null text clears the label and hides the start box but leaves
        // _onClickBackgroundAction as it was, so an earlier action stays pending.
        if (text == string.Empty || text == null)
        {
            _textStartBox.gameObject.SetActive(false);
            _textLabel.text = string.Empty;
        }
        else
        {
            // The start box stays hidden while typing and only the coroutine's completion callback
            // shows it, which is what makes background clicks skip during typing.
            _textStartBox.gameObject.SetActive(false);
            StartCoroutine(PlayTextCoroutine(text, () =>
            {
                _textStartBox.gameObject.SetActive(true);
            }));
            // The action can fire only after typing ends and the start box appears.
            _onClickBackgroundAction = onClickBackgroundAction;
        }
    }

    /// <summary>
    /// 背景部分がクリックされ.
    /// </summary>
    private void OnClickBackground()
    {
        if (_textStartBox.gameObject.activeSelf)
        {
            if (_onClickBackgroundAction != null)
            {
                // The action is cleared before it is invoked, so it can call PlayText and store a
                // new action without that action being wiped afterwards.
                var tmp = _onClickBackgroundAction;
                _onClickBackgroundAction = null;
                tmp();
            }
        }
        else
        {
            // Text is still typing, so this asks PlayTextCoroutine to jump to the full text.
            if (_goNextTextWaiting == false)
            {
                _goNextTextWaiting = true;
            }
        }
    }

    #region FadeOut
    /// <summary>
    /// 黒でフェードアウトする.
    /// </summary>
    public void FadeOut(float time, System.Action complete = null)
    {
        this.FadeOut(time, Color.black, complete);
    }

    /// <summary>
    /// finalColorでフェードアウトする.
    /// </summary>
    public void FadeOut(float time, Color finalColor, System.Action complete = null)
    {
        // User actions are switched off for the fade and switched back on in FadeOutComplete.
        GUI_UserActionEventSetting.SetUseAction(false, null);

        this._onFadeOutComplete = complete;
        // Setting the colour also sets an alpha, for example 1 for Color.black, so alpha is reset
        // to 0 afterwards to keep the sprite from appearing at full opacity at once.
        _fadeOutSprite.color = finalColor;
        _fadeOutSprite.alpha = 0;
        _fadeOutSprite.gameObject.SetActive(true);

        // iTween calls FadeOutUpdate by name with values rising linearly from 0 to 1, then calls
        // FadeOutComplete on this GameObject.
        Hashtable hashtable	= iTween.Hash(
            "from", 0f,
            "to", 1f,
            "time",	time,
            "easetype",	iTween.EaseType.linear,
            "onupdate", "FadeOutUpdate",
            "oncomplete", "FadeOutComplete"
        );
        iTween.ValueTo(gameObject, hashtable);
    }

    private void FadeOutUpdate(float value)
    {
        _fadeOutSprite.alpha = value;
    }

    private void FadeOutComplete()
    {
        GUI_UserActionEventSetting.SetUseAction(true, null);
        if (_onFadeOutComplete != null)
        {
            _onFadeOutComplete();
        }
    }

    #endregion

    #region FadeIn

    public void FadeIn(float time, System.Action complete = null)
    {
        // Animates alpha from 1 to 0 without activating the sprite or locking user actions, so it
        // relies on FadeOut having shown the sprite first.
        _onFadeInComplete = complete;

        Hashtable hashtable	= iTween.Hash(
            "from", 1.0f, 
            "to", 0.0f, 
            "time",	time, 
            "easetype",	iTween.EaseType.linear,
            "onupdate", "FadeInUpdate",
            "oncomplete", "FadeInComplete"
        );	
        iTween.ValueTo(this.gameObject, hashtable);
    }

    private void FadeInUpdate(float value)
    {
        _fadeOutSprite.alpha = value;
    }

    private void FadeInComplete()
    {
        // The sprite is deactivated once it is fully transparent.
        _fadeOutSprite.gameObject.SetActive(false);
        if (_onFadeInComplete != null)
        {
            _onFadeInComplete();
        }
    }
    #endregion		// FadeIn

    //-----------------------------------------------
    // Coroutine.
    //-----------------------------------------------
    /// <summary>
    /// キャラクターの出現を表現する.引数trueならFadeIn falseならFadeOut.
    /// 左右両方のキャラに対応.
    /// </summary>
    private IEnumerator ActiveCharacterCoroutine(UISprite character, UILabel label, bool selectFade, System.Action callBackMethod)
    {
        // The tint, the name fade and the wait all use this one duration, so callBackMethod runs
        // when both tweens should have finished.
        float hashTime = 0.3f;

        // 見た目を変更する.
        TweenColor.Begin(character.gameObject, hashTime, selectFade ? Color.white : _nameSpriteColor);

        // 名前の透明度を変更する.
        TweenAlpha.Begin(label.gameObject, hashTime, selectFade ? 1 : 0);

        yield return new WaitForSeconds(hashTime);

        if (callBackMethod != null)
        {
            callBackMethod();
        }
    }

    /// <summary>
    /// 表示テキストレクチャを更新する.
    /// </summary>
    private IEnumerator PlayTextCoroutine(string text, System.Action callBackAction)
    {
        // Reset so that a click made before this text started does not skip it.
        _goNextTextWaiting = false;
        for (int i = 0; i < text.Length; ++i)
        {
            // A skip breaks out before the next step, and the full text is set just after the
            // loop.
            if (_goNextTextWaiting == true) break;

            // Shows the first i+1 characters at each step; for example, "Hello" at textSpeed 0.1
            // shows "H", "He" and so on, reaching the full text after about 0.5 s.
            _textLabel.text = text.Substring(0, i + 1);
            yield return new WaitForSeconds(textSpeed);
        }
        _textLabel.text = text;

        if (callBackAction != null)
        {
            callBackAction();
        }
    }

    /// <summary>
    /// onWaitComplete is called without a null check, so callers must pass an action that is not
    /// null.
    /// </summary>
    private IEnumerator Wait(System.Action onWaitComplete, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        onWaitComplete();
    }
}
