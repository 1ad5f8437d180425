/*
 * Forwards OnPress and OnClick messages as events and adds long-press detection. While the press
 * is held, Update adds frame time until it reaches the registered threshold, then fires the
 * long-press callback with true; the release fires it with false. With isHandle set, the click
 * that follows a long press is dropped.
 */
using System;
using UnityEngine;

/// <summary>
/// タッチイベントの受け取り。押下・クリックに加えて長押しを通知する。
/// </summary>
public class kgUIEventListener : MonoBehaviour
{
    public event Action<GameObject, bool> onPress = (_go, _isPressed) => { };     // 押下と解放
    public event Action<GameObject> onClick = (_go) => { };                       // クリック

    Action<GameObject, bool> _onLongPressed = (_go, _isStart) => { };             // 長押しの開始と終了
    float _longPressTime;       // 長押しと判断するまでの時間
    bool _isHandle;             // 長押しの後のクリックを通知しない
    bool _isPressed;            // 押下中か
    float _pressedTime;         // 押下してからの時間
    bool _isLongPressed;        // 長押しが成立したか

    public static kgUIEventListener Get(GameObject go)
    {
        var listener = go.GetComponent<kgUIEventListener>();
        if (listener == null)
            listener = go.AddComponent<kgUIEventListener>();
        return listener;
    }

    /// <summary>
    /// 長押しイベントを登録する。
    /// </summary>
    public void addLongPressedEvt(float time, Action<GameObject, bool> evt, bool isHandle)
    {
        this._longPressTime = time;
        // Handlers add up with +=, but time and isHandle take the latest call's values.
        this._onLongPressed += evt;
        this._isHandle = isHandle;
    }

    void OnPress(bool isPressed)
    {
        this._isPressed = isPressed;
        this._pressedTime = 0f;
        if (isPressed)
            this._isLongPressed = false;
        else if (this._isLongPressed)
            this._onLongPressed(this.gameObject, false);
        this.onPress(this.gameObject, isPressed);
    }

    void OnClick()
    {
        // _isLongPressed is cleared only on the next press, so it still holds when this touch's
        // click arrives.
        if (this._isLongPressed && this._isHandle)
            return;
        this.onClick(this.gameObject);
    }

    void Update()
    {
        // A threshold of 0 or less turns long press off; with 0.5, it fires once, on the frame
        // pressedTime reaches 0.5.
        if (!this._isPressed || this._isLongPressed || this._longPressTime <= 0f)
            return;
        this._pressedTime += Time.deltaTime;
        if (this._pressedTime >= this._longPressTime)
        {
            this._isLongPressed = true;
            this._onLongPressed(this.gameObject, true);
        }
    }
}
