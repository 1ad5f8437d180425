/*
 * Plays the weapon creation effect. Play fades out, resets the stage, places the material icons
 * and the finished weapon view, then tweens a value from 0 to 1 over 1.5 seconds; PlayUpdate uses
 * that value to spiral the icons inward. When the tween ends, or a click skips it, AnimSuccess
 * runs a coroutine that hides the icons, pops in the weapon view and then the grade's texts one by
 * one. CompleteCreate then fades the contents panel in and waits for a click, which fades out,
 * hides the stage and calls the completion callback that restores the saved frame rate.
 */
using UnityEngine;
using System.Collections;
using Share;

/// <summary>
/// 武器生成演出
/// </summary>
public partial class GUI_TownB_WeaponCombineAnimation : MonoBehaviour
{
    #region Serialize Fields
    /// <summary>UI親</summary>
    [SerializeField] UIRoot _uiRoot;
    /// <summary>アニメ表示エリアの親</summary>
    [SerializeField] Transform _animationParent;

    [SerializeField] ParticleSystem[] _normalSuccessTextEffects;
    [SerializeField] Transform[] _normalSuccessTexts;
    [SerializeField] Transform[] _greatSuccessTexts;
    [SerializeField] Transform[] _superSuccessTexts;
    [SerializeField] ParticleSystem _effect1;

    [SerializeField] Transform _itemSimpleViewParent;
    [SerializeField] GameObject _itemSimpleViewPrefab;

    [SerializeField] UIEventTrigger _evtTrigger;
    [SerializeField] GUI_TownB_Fade _fade;
    /// <summary>アニメ内容のパネル</summary>
    [SerializeField] UIPanel _contentsPanel;
    /// <summary>素材アイテムのアイコン</summary>
    [SerializeField] UISprite[] _matItemViews;
    #endregion

    #region Private Fields
    /// <summary>アイテムシンプルビュー</summary>
    GUI_TownB_ItemSimpleView _itemSimpleView;

    /// <summary>合成結果</summary>
    SUCCESS_GRADE _success;

    // 素材アイテム
    ItemMaterialParameterInformation[] _materials;
    // 素材アイテムビュー
    Transform[] _materialViews;

    /// <summary>
    /// Set by the skip click in Play and read by ShowAppearEffect to drop its 0.5 second pause.
    /// </summary>
    bool _skip = false;
    /// <summary>
    /// Built at the end of Play and called from the closing click in CompleteCreate or from
    /// OnClickSkip; it restores the frame rate kept in _saveTargetFrameRate, then calls
    /// showSpeciesComp.
    /// </summary>
    System.Action _animCompleteCallback;

    int _saveTargetFrameRate;

    // 素材アイテム関連
    float _matItemFadeMin = 640;
    /// <summary>
    /// Over the tween the icons turn 720 degrees (two revolutions), their radius shrinks from
    /// _matItemFadeMin to 0, and their scale falls from 1 + 4 = 5 to 1.
    /// </summary>
    float _matItemRotMax = 720;
    float _matItemScaleMax = 4;
    /// <summary> 最終スケール</summary>
    float _matItemScaleFinal = 1;
    #endregion

    #region Private Properties
    /// <summary>UIのスケール</summary>
    float uiScale
    {
        // Multiplies the orbit radius in PlayUpdate so it follows the root's pixel size
        // adjustment.
        get { return _uiRoot.pixelSizeAdjustment; }
    }
    #endregion

    #region UnityMethods
    void Awake()
    {
        // アイテムシンプルビュー生成
        GameObject child = NGUITools.AddChild(_itemSimpleViewParent.gameObject, _itemSimpleViewPrefab);
        _itemSimpleView = child.GetComponent<GUI_TownB_ItemSimpleView>();
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Runs inside Play's fade-out callback. It shows the stage and makes the contents panel
    /// transparent until CompleteCreate tweens it back to 1. It also hides the weapon view, every
    /// material icon and every grade text, so each play starts from the same state.
    /// </summary>
    void InitWeaponCreate()
    {
        // 無条件アニメアクションの準備。1回目はアニメをくまなく表示したい
        _animationParent.gameObject.SetActive(true);
        _contentsPanel.alpha = 0f;
        _itemSimpleView.gameObject.SetActive(false);
        foreach (UISprite v in _matItemViews){
            v.gameObject.SetActive(false);
        }
        foreach (var t in _normalSuccessTexts) {
            t.gameObject.SetActive(false);
        }
        foreach (var t in _greatSuccessTexts) {
            t.gameObject.SetActive(false);
        }
        foreach (var t in _superSuccessTexts) {
            t.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// 演出表示
    /// </summary>
    public void Play(ItemMaterialParameterInformation[] materials, WeaponParameterInformation weapon, SUCCESS_GRADE success, System.Action showInfo, System.Action showSpeciesComp)
    {
        // フレームレートの保存と変更
        _saveTargetFrameRate = Application.targetFrameRate;
        // The old value is saved first so _animCompleteCallback can restore it; it is restored
        // only when a closing path runs.
        Application.targetFrameRate = 60;

        // 合成結果の保存
        _success = success;

        // Everything inside runs once the screen has faded out, so the reset and layout happen
        // unseen; the optional showInfo runs before the reset.
        _fade.fadeout(0.2f, () => {
            if (showInfo != null) {
                showInfo();
            }

            InitWeaponCreate();

            _fade.fadeIn(0.2f);

            _materials = materials;
            // _matItemViews needs at least as many entries as materials, or this indexing throws;
            // extra icons stay hidden from InitWeaponCreate.
            _materialViews = new Transform[_materials.Length];
            for (int i = 0; i < _materials.Length; ++i){
                _matItemViews[i].gameObject.SetActive(true);
                _matItemViews[i].spriteName = GUI_SpriteName.instance.GetWeaponMaterialIcon(_materials[i].id);
                _matItemViews[i].MakePixelPerfect();
                _materialViews[i] = _matItemViews[i].transform;
            }

            // 完成アイテム
            _itemSimpleView.setWeapon(weapon, success, -1, true);

            // iTween calls PlayUpdate by name each frame with the eased value, and calls
            // AnimSuccess by name when the value reaches 1.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0.0f,
                "to", 1.0f,
                "time", 1.5f,
                "onupdate", "PlayUpdate",
                "oncomplete", "AnimSuccess",
                "easetype", iTween.EaseType.easeOutSine
            ));

            // アニメのスキップ
            EventDelegate.Set(_evtTrigger.onClick, new EventDelegate.Callback(() => {
                // The handler clears itself first so a second click cannot start AnimSuccess
                // again. Stopping the tween keeps its oncomplete from also calling AnimSuccess.
                EventDelegate.Set(_evtTrigger.onClick, (EventDelegate.Callback)null);
                _skip = true;
                iTween.Stop(gameObject);
                AnimSuccess();
            }));
        });

        // Assigned synchronously, outside the fade callback, so it already exists before either
        // closing path can call it.
        _animCompleteCallback = () => {
            Application.targetFrameRate = _saveTargetFrameRate;
            showSpeciesComp();
        };
    }

    ///<summary>
    /// 演出アップデート
    ///</summary>
    ///<param name='percent'>
    ///アップデート率
    ///</param>
    void PlayUpdate(float percent)
    {
        // Example at percent 0.5: r = 640 - 320 = 320, theta = 360 degrees, and the scale s below
        // = 1 + 4 - 2 = 3.
        float r = (_matItemFadeMin - _matItemFadeMin * percent);
        float theta = (_matItemRotMax * percent);
        // シームレスで回転数を合わせる（画像の枚数 * 360）
        int slotCount = _materialViews.Length;

        for (int i = 0; i < _materialViews.Length; ++i){
            Transform view = _materialViews[i];
            float ri = r * uiScale;

            // Each slot's base angle is 360 / slotCount * i, so three icons sit at 0, 120 and 240
            // degrees and stay evenly spaced while turning together. The angle is converted to
            // radians for Cos and Sin.
            float th = ((360f / slotCount * i) + theta) * Mathf.PI / 180f;

            float x = ri * Mathf.Cos(th);
            float y = ri * Mathf.Sin(th);

            // スケール調整
            float s = _matItemScaleFinal + _matItemScaleMax - (_matItemScaleMax * percent);

            view.localScale = new Vector3(s, s, 1.0f);
            view.localPosition = new Vector3(x, y, 0f);

            view.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 共通演出終了
    /// </summary>
    void AnimSuccess()
    {
        StartCoroutine(AnimSuccessCoroutine());
    }

    /// <summary>
    /// 共通演出終了
    /// </summary>
    IEnumerator AnimSuccessCoroutine()
    {
        // ShowAppearEffect returns a WaitForSeconds that the coroutine yields: 0.5 seconds
        // normally, 0 after a skip.
        yield return ShowAppearEffect();
        // _success must be one of the three grades; any other value gives null here.
        var success_texts = GetTextTranforms();

        int i = 0;
        float textSize = 0f;
        // Lower grades start their texts larger, so their elastic growth to 1 covers less range:
        // NORMAL starts at 0.7, GREAT at 0.4 and SUPER at 0. Each grade also reports
        // ACTION.SUCCESS with its own name.
        switch(_success)
        {
        case SUCCESS_GRADE.NORMAL:
            textSize = 0.7f;
            ShareAction.Instance.GameAction(ACTION.SUCCESS, "Normal");
            break;
        case SUCCESS_GRADE.GREAT:
            textSize = 0.4f;
            ShareAction.Instance.GameAction(ACTION.SUCCESS, "Great");
            break;
        case SUCCESS_GRADE.SUPER:
            textSize = 0.0f;
            ShareAction.Instance.GameAction(ACTION.SUCCESS, "Super");
            break;
        }

        foreach (var i_tran in success_texts) {
            i_tran.localScale = new Vector3(textSize, textSize, 1.0f);
        }

        // Texts start 0.05 seconds apart, so each begins its 0.5 second elastic tween while
        // earlier ones are still growing. After the last one, a further 0.5 seconds pass before
        // CompleteCreate.
        while(i < success_texts.Length){
            GameObject text = success_texts[i].gameObject;
            text.SetActive(true);
            iTween.ScaleTo(text,
                iTween.Hash(
                    "x", 1.0f,
                    "y", 1.0f,
                    "time", 0.5f,
                    "islocal", true,
                    "easetype", iTween.EaseType.easeOutElastic
                ));
            ++i;
            yield return new WaitForSeconds(0.05f);
        }
        yield return new WaitForSeconds(0.5f);
        CompleteCreate();
    }

    /// <summary>
    /// 完成時エフェクト表示
    /// </summary>
    /// <returns></returns>
    YieldInstruction ShowAppearEffect()
    {
        // クリックイベントを解除し、表示が終わるのを待つ
        EventDelegate.Set(_evtTrigger.onClick, (EventDelegate.Callback)null);

        // The icons are hidden, and then the effect and the weapon view's pop from scale 0 start
        // together.
        foreach (var t in _materialViews) {
            t.gameObject.SetActive(false);
        }
        _effect1.Play();
        _itemSimpleView.transform.localScale = new Vector3(0f, 0f, 1.0f);
        _itemSimpleView.gameObject.SetActive(true);
        iTween.ScaleTo(_itemSimpleView.gameObject, iTween.Hash(
            "x", 1.0f,
            "y", 1.0f,
            "time", 0.5f,
            "islocal", true,
            "easetype", iTween.EaseType.easeOutElastic
        ));

        float waitSec;
        if (_skip) {
            waitSec = 0f;
        } else {
            waitSec = 0.5f;
        }
        return new WaitForSeconds(waitSec);
    }


    /// <summary>
    /// 合成結果の文章の配列を返す
    /// </summary>
    Transform[] GetTextTranforms()
    {
        switch(_success){
        case SUCCESS_GRADE.NORMAL:
            return _normalSuccessTexts;
        case SUCCESS_GRADE.GREAT:
            return _greatSuccessTexts;
        case SUCCESS_GRADE.SUPER:
            return _superSuccessTexts;
        }
        return null;
    }

    /// <summary>
    /// 作成完了演出
    /// </summary>
    void CompleteCreate()
    {
        // Fades the contents panel over 0.2 seconds from the 0 alpha set in InitWeaponCreate to
        // full opacity. It then arms the click that closes the effect.
        TweenAlpha.Begin (_contentsPanel.gameObject, 0.2f, 1);
        EventDelegate.Set(_evtTrigger.onClick, new EventDelegate.Callback(()=>{
            // Cleared before the fade-out so repeated clicks cannot run the completion callback
            // twice.
            EventDelegate.Set(_evtTrigger.onClick, (EventDelegate.Callback)null);
            _fade.fadeout(0.2f, ()=>{
                _animationParent.gameObject.SetActive(false);
                // Runs while the screen is dark, so the frame rate is restored and showSpeciesComp
                // is called before the fade back in.
                _animCompleteCallback();
                _fade.fadeIn(0.2f);
            });
        }));
    }

    /// <summary>
    /// スキップ
    /// </summary>
    void OnClickSkip()
    {
        // Takes the same closing path as the click armed in CompleteCreate, without waiting for
        // the result texts.
        EventDelegate.Set(_evtTrigger.onClick, (EventDelegate.Callback)null);
        _fade.fadeout (0.2f, () => {
            _animationParent.gameObject.SetActive (false);
            _animCompleteCallback ();
            _fade.fadeIn (0.2f);
        });
    }
    #endregion
}
